/*
 * Stores a purchase record (item number, total and daily counts, last time) in a fixed 29-byte
 * little-endian layout and reads it back, guarded by a weighted-sum checksum. Serialize recomputes
 * the checksum before writing it. Deserialize fills an existing instance and then calls CheckSum,
 * which throws unless the stored checksum equals one recomputed from the fields just read. The
 * layout is a version byte, the checksum double, three ints and the time as a long.
 */
using System;
using System.Linq;


namespace LanreBex {
	public sealed class ShopItemPurchase {
		public const byte VERSION = 1;
		/// <summary>
		/// 1 + 8 + 4 + 4 + 4 + 8 = 29 bytes.
		/// </summary>
		public const int TMP_DATA_LEN = sizeof(byte) + sizeof(double) + sizeof(int) + sizeof(int) + sizeof(int) + sizeof(long);
		public static byte[] tmpData = new byte[TMP_DATA_LEN];

		public byte version;
		public double checksum;

		public int itemNumber;
		public int totalCount;
		public int todayCount;
		public DateTime lastTime;

		public ShopItemPurchase(int itemNumber, DateTime lastTime, int totalCount = 0, int todayCount = 0, byte version = VERSION) {
			this.version = version;
			this.itemNumber = itemNumber;
			this.totalCount = totalCount;
			this.todayCount = todayCount;
			this.lastTime = lastTime;
			checksum = CreateCheckSum(this);
		}

		public static double CreateCheckSum(ShopItemPurchase sip) {
			// For example, itemNumber 1 with zero counts and a zero binary time gives 13 * 0.7f.
			// The float constant is widened to double, so the result is close to 9.1 but not
			// exactly 9.1. ToBinary encodes the DateTime Kind as well as its ticks, so both affect
			// the sum.
			return ((sip.itemNumber * 13d) + (sip.totalCount * 14d) + (sip.todayCount * 15d) + (sip.lastTime.ToBinary() * 16d)) * 0.7f;
		}

		public static void Deserialize(byte[] data, ShopItemPurchase sip) {
			if (data == null) {
				throw new Exception("sip data is null.");
			}
			// Only an exact 29-byte buffer is accepted.
			if (data.Length != TMP_DATA_LEN) {
				throw new Exception("sip data.Length is invalid.");
			}
			var offset = 0;
			var version = data[offset];
			int intByte = sizeof(int);
			// This buffer is reused for all three ints.
			var itemNumber_Byte = new byte[intByte];
			
			int doubleByte = sizeof(double);
			var checksum_Byte = new byte[doubleByte];
			
			int longByte = sizeof(long);
			var lastTime_Byte = new byte[longByte];

			offset = sizeof(byte);
			Buffer.BlockCopy(data, offset, checksum_Byte, 0, doubleByte);
			// Bytes are stored little-endian, so they are reversed on big-endian hosts before
			// BitConverter reads them.
			if (!BitConverter.IsLittleEndian) { Array.Reverse(checksum_Byte); }
			sip.checksum = BitConverter.ToDouble(checksum_Byte, 0);
			
			offset += doubleByte;
			
			Buffer.BlockCopy(data, offset, itemNumber_Byte, 0, intByte);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(itemNumber_Byte); }
			sip.itemNumber = BitConverter.ToInt32(itemNumber_Byte, 0);
			offset += intByte;
			Buffer.BlockCopy(data, offset, itemNumber_Byte, 0, intByte);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(itemNumber_Byte); }
			sip.totalCount = BitConverter.ToInt32(itemNumber_Byte, 0);
			offset += intByte;
			Buffer.BlockCopy(data, offset, itemNumber_Byte, 0, intByte);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(itemNumber_Byte); }
			sip.todayCount = BitConverter.ToInt32(itemNumber_Byte, 0);
			offset += intByte;
			Buffer.BlockCopy(data, offset, lastTime_Byte, 0, longByte);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(lastTime_Byte); }
			sip.lastTime = DateTime.FromBinary(BitConverter.ToInt64(lastTime_Byte, 0)).ToUniversalTime();
			offset += longByte;

			// The fields are already overwritten when this check throws.
			CheckSum(sip);
		}

		public static void CheckSum(ShopItemPurchase sip) {
			if (sip.checksum != CreateCheckSum(sip)) {
				throw new Exception("sip is invalid.");
			}
		}
		
		/// <summary>
		/// data must hold at least 29 bytes. The method writes the VERSION constant rather than
		/// sip.version and returns 29.
		/// </summary>
		public static int Serialize(ShopItemPurchase sip, byte[] data) {
			data[0] = VERSION;
			byte[] bs;
			var offset = sizeof(byte);

			sip.checksum = CreateCheckSum(sip);
			bs = BitConverter.GetBytes(sip.checksum);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(bs); }
			Buffer.BlockCopy(bs, 0, data, offset, sizeof(double));
			offset += sizeof(double);

			bs = BitConverter.GetBytes(sip.itemNumber);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(bs); }
			Buffer.BlockCopy(bs, 0, data, offset, sizeof(int));
			offset += sizeof(int);

			bs = BitConverter.GetBytes(sip.totalCount);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(bs); }
			Buffer.BlockCopy(bs, 0, data, offset, sizeof(int));
			offset += sizeof(int);

			bs = BitConverter.GetBytes(sip.todayCount);
			if (!BitConverter.IsLittleEndian) { Array.Reverse(bs); }
			Buffer.BlockCopy(bs, 0, data, offset, sizeof(int));
			offset += sizeof(int);

			bs = BitConverter.GetBytes(sip.lastTime.ToBinary());
			if (!BitConverter.IsLittleEndian) { Array.Reverse(bs); }
			Buffer.BlockCopy(bs, 0, data, offset, sizeof(long));
			offset += sizeof(long);

			return offset;
		}

		/// <summary>
		/// itemNumber and checksum are left unchanged, so CheckSum throws after this until
		/// Serialize recomputes the checksum.
		/// </summary>
		public void Clear() {
			totalCount = 0;
			todayCount = 0;
			lastTime = DateTime.MinValue.ToUniversalTime();
		}
	}
}
