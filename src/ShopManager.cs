/*
 * Holds the in-app shop as one static class: it loads and saves per-item purchase counts, builds
 * the scrolling row of item plates, and sends taps to the purchase, restore and odds handlers.
 * Init must run first: it stores the shared Main, loads the counts and then builds the UI, which
 * uses both. The counts sit in shopItemPurchases, which is indexed by item number like
 * shopItemMasters, and they go to disk through the shared tmpData buffer as a main file and a
 * backup copy. Disp opens the shop, Update animates its scale through the STATE_ values, and
 * BuyItem and SetTrText keep the counts and the remaining-count labels current.
 */
using KanKikuchi.AudioManager;
using System;
using System.IO;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

namespace LanreBex
{
	/// <summary>
	/// Every member is static, so the class keeps a single shop state for the whole program.
	/// </summary>
	public sealed class ShopManager
	{
		/// <summary>
		/// Order matters here: the records are loaded before InitShopView, because that method
		/// reads totalCount to decide which plates to build.
		/// </summary>
		public static async UniTask Init(Main main)
		{
			// Every UI method below reads this field, so nothing else here may run before Init.
			ShopManager.main = main;

			ShopManager.state = STATE_DELETED;
			ShopManager.isBtnPushed = false;

			// Each slot gets a fresh record with zero counts before the load, so any slot the file
			// doesn't cover keeps a defined value.
			for(int i = 0; i < SHOP_ITEMS_NUM; i++) {
				shopItemPurchases[i] = new ShopItemPurchase(i, DateTime.MinValue.ToUniversalTime(), 0, 0, ShopItemPurchase.VERSION);
			}
			// This is awaited before any UI is built, so the plates see loaded counts and never
			// the defaults.
			await LoadFromLocal();
			InitShopParts();
			InitShopViewBack();
			InitShopView();
			InitRestoreBtn();
			InitOddsBtn();
			ShopBlockPlateListener.Init(main);
		}
		/// <summary>
		/// This resets every record in place and keeps the array objects, so earlier references to
		/// the records stay valid.
		/// </summary>
		public static void Clear()
		{
			for(int i = 0; i < SHOP_ITEMS_NUM; i++) {
				shopItemPurchases[i].Clear();
			}
		}
		/// <summary>
		/// Loading falls through three levels: the main file, then the "_" backup, and if both
		/// fail, defaults are written to disk. If the main file exists but is empty, the backup is
		/// read directly. A missing or unreadable main file raises an exception, and the catch then
		/// tries the backup. Only a file that loads goes on to Deserialize.
		/// </summary>
		public static async UniTask LoadFromLocal()
		{
			// This base name gives "sip.bytes" as the main file and "sip_.bytes" as the backup,
			// matching the two paths SaveToLocal writes.
			string fname = Path.Combine(Application.persistentDataPath, "sip");
			string filePath = fname + ".bytes";
			long fileDataLen = 0;

			try {
				using(FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					// A zero-length main file is treated as damaged, since a finished save writes
					// a full set of records.
					if (fs.Length > 0) {
						fileDataLen = fs.Length;
						await fs.ReadAsync(tmpData, 0, (int)fs.Length);
					} else {
						// ファイル破損ならバックアップをロード
						Debug.Log("ファイル破損 : " + filePath);
						filePath = fname + "_.bytes";
						using(FileStream fs2 = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
							fileDataLen = fs2.Length;
							await fs2.ReadAsync(tmpData, 0, (int)fs2.Length);
						}
					}
				}
            }
            catch (Exception ex) {
				// Errors are only logged, so a missing file on first run just leads into the
				// backup and default path.
				Debug.Log(ex);
				// ファイル読み込み失敗ならバックアップから読み込む
				try {
					filePath = fname + "_.bytes";
					using(FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
						fileDataLen = fs.Length;
						await fs.ReadAsync(tmpData, 0, (int)fs.Length);
					}
                } catch(Exception ex2) {
					Debug.Log(ex2);
					// それでも読み込み失敗なら初期化
					fileDataLen = SHOP_ITEMS_NUM * ShopItemPurchase.TMP_DATA_LEN;
					Clear();
					await SaveToLocal();
					return;
				}
			}
			// fileDataLen tells Deserialize how many leading records came from the file. The
			// records after it are reset.
			Deserialize(tmpData, fileDataLen);
		}
		/// <summary>
		/// Rebuilds each record from consecutive TMP_DATA_LEN blocks of data. Block i goes to item
		/// i, so the file layout must match the one Serialize writes.
		/// </summary>
		public static void Deserialize(byte[] data, long fileDataLen)
		{
			if (data == null)
				throw new Exception("sip data is null.");

			// A single scratch record is reused for every item. ShopItemPurchase.Deserialize reads
			// from it into the live record.
			byte[] buf = new byte[ShopItemPurchase.TMP_DATA_LEN];
			int cnt = 0;
			for(int i = 0; i < SHOP_ITEMS_NUM; i++) {
				ShopItemPurchase sp = shopItemPurchases[i];
				// Example with a record length of L and fileDataLen of 2.5L: records 0, 1 and 2
				// start at 0, L and 2L, all below 2.5L, so they are read. Record 3 starts at 3L,
				// which is not below 2.5L, so it is cleared.
				if(cnt < fileDataLen) {
					// Each copy takes a whole TMP_DATA_LEN block starting at cnt. tmpData is sized
					// for exactly SHOP_ITEMS_NUM records, so the copy stays in bounds even when
					// the file ends partway through a record.
					Buffer.BlockCopy(data, cnt, buf, 0, ShopItemPurchase.TMP_DATA_LEN);
					ShopItemPurchase.Deserialize(buf, sp);
				} else {
					// Records past the end of the data get cleared. An older, shorter file
					// therefore leaves the newer items at zero counts rather than at stale values.
					shopItemPurchases[i].Clear();
				}
				// cnt moves by a full record on each pass, including the cleared ones, so it
				// always equals i times TMP_DATA_LEN at the check.
				cnt += ShopItemPurchase.TMP_DATA_LEN;
			}
		}
		/// <summary>
		/// Writes the backup name first and copies it over the main name afterwards. At every point
		/// at least one of the two files holds a full save, and LoadFromLocal reads whichever one
		/// is usable. Exceptions are not caught here and reach the caller.
		/// </summary>
		public static async UniTask SaveToLocal()
		{
			// Serialize fills tmpData, and its result is the number of bytes written to the file.
			int dataLen = Serialize();

			string fname = Path.Combine(Application.persistentDataPath, "sip");

			// 書き込み中に落ちた場合に対応する為、後のファイルは常に前のファイルのバックアップになっているようになっています
			// 書き込み中に落ちた場合、次にロードされるのは前のファイル

			// 書き込み先
			string filePath = fname + "_.bytes";
			// 書き込み完了後のコピー先
			string dstPath = fname + ".bytes";
			// FileMode.Create truncates an existing backup, so no bytes from an older, longer save
			// remain after the new data.
			using(FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
				await fs.WriteAsync(tmpData, 0, dataLen);
			}
			// The copy begins only after the using block has closed the stream, so the main file
			// gets the complete backup.
			await Util.FileCopyAsync(filePath, dstPath);

			Debug.Log("save path = " + dstPath);
		}
		/// <summary>
		/// Same two-file steps as SaveToLocal, done without awaiting. Disp calls this because it is
		/// not async.
		/// </summary>
		public static void SaveToLocalSync()
		{
			int dataLen = Serialize();

			string fname = Path.Combine(Application.persistentDataPath, "sip");

			// 書き込み中に落ちた場合に対応する為、後のファイルは常に前のファイルのバックアップになっているようになっています
			// 書き込み中に落ちた場合、次にロードされるのは前のファイル

			string filePath = fname + "_.bytes";	// 書き込み先
			string dstPath = fname + ".bytes";		// 書き込み完了後のコピー先
			using(FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
				fs.Write(tmpData, 0, dataLen);
			}
			Util.FileCopy(filePath, dstPath);

			Debug.Log("save path = " + dstPath);
		}
		/// <summary>
		/// Packs every record into tmpData and returns the sum of the byte counts that
		/// ShopItemPurchase.Serialize reports. The save methods write that many bytes from the
		/// start of tmpData.
		/// </summary>
		public static int Serialize()
		{
			int dataLen = 0;
			byte[] buf = new byte[ShopItemPurchase.TMP_DATA_LEN];
			for (int i = 0; i < SHOP_ITEMS_NUM; i++) {
				ShopItemPurchase sp = shopItemPurchases[i];
				// Every call reuses buf, so the copy into tmpData must happen before the next
				// record overwrites it.
				dataLen += ShopItemPurchase.Serialize(sp, buf);
				// Each record goes at offset TMP_DATA_LEN times i, no matter what Serialize
				// returned. Record i in the file therefore always belongs to item number i, and a
				// file written here matches the layout Deserialize reads.
				Buffer.BlockCopy(buf, 0, tmpData, ShopItemPurchase.TMP_DATA_LEN * i, ShopItemPurchase.TMP_DATA_LEN);
			}
			return dataLen;
		}
		/// <summary>
		/// Scale is set to zero so the panel stays invisible until SetState(STATE_START) and Update
		/// grow it.
		/// </summary>
		public static void InitShopParts()
		{
			RectTransform rt = main.shopParts.GetComponent<RectTransform>();
			rt.localScale = Vector3.zero;
			// Width is the screen width in UI units, truncated to an integer, minus the side
			// margins. For example, a 1080 pixel screen with scaleUI 2 and margins of 10 and 10
			// gives 540 minus 20, which is 520.
			rt.sizeDelta = new Vector2((int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR), PARTS_HEIGHT);
			rt.localPosition = Vector3.zero;
		}
		/// <summary>
		/// This uses the same width and height as the shop panel but keeps full scale.
		/// </summary>
		public static void InitShopViewBack()
		{
			RectTransform rt = main.shopViewBack.GetComponent<RectTransform>();
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2((int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR), PARTS_HEIGHT);
			rt.localPosition = Vector3.zero;
		}
		/// <summary>
		/// The restore button appears only on iPhone and macOS players, and only while
		/// BaseInfoManager.isRestore() is false. On every other platform it is hidden.
		/// </summary>
		public static void InitRestoreBtn()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
                if (BaseInfoManager.isRestore()) {
					main.restoreBtn.SetActive(false);
				} else {
					main.restoreBtn.SetActive(true);
					main.restoreBtnText.GetComponent<Text>().text = TextManager.Get(TextManager.INDEX_RESTORE_BTN);
					// The text index is passed as 0. OnClickRestoreBtn only logs it.
					SetRestoreBtnEvent(main.restoreBtn, OnClickRestoreBtn, 0);
				}
            } else {
				main.restoreBtn.SetActive(false);
			}
		}
		/// <summary>
		/// Unlike the restore button, the odds button is shown on every platform.
		/// </summary>
		public static void InitOddsBtn()
		{
			main.oddsBtn.SetActive(true);
			main.oddsBtnText.GetComponent<Text>().text = TextManager.Get(TextManager.INDEX_ODDS_BTN);
			SetRestoreBtnEvent(main.oddsBtn, OnClickOddsBtn, 0);
		}
		/// <summary>
		/// Builds one plate per item that is on sale and still purchasable, from left to right in
		/// item-number order. It then sizes the scroll content to the total width so the row can
		/// scroll.
		/// </summary>
		public static void InitShopView()
		{
			GameObject shopView = main.shopView;
			RectTransform rt = shopView.GetComponent<RectTransform>();
			rt.localScale = Vector3.one;
			// The view is narrower than the panel by VIEW_MARGIN_L plus VIEW_MARGIN_R, which is 24
			// units.
			rt.sizeDelta = new Vector2((int)(Screen.width / UiManager.scaleUI) - (UiManager.marginL + UiManager.marginR) - (VIEW_MARGIN_L + VIEW_MARGIN_R), VIEW_HEIGHT);
			rt.localPosition = Vector3.zero;

			// Plates are parented under the ScrollRect content found by this path. If the prefab
			// changes this hierarchy, Find returns null and the next line throws.
			Transform content = shopView.transform.Find("Viewport/Content");
			RectTransform rt2 = content.GetComponent<RectTransform>();
			rt2.localScale = Vector3.one;
			rt2.localPosition = new Vector3(0, 0, 0);

			float x = 0;
			float y = 0;
			float xMax = 0;
			// The loop index is used for both arrays, so shopItemMasters must list items in
			// item-number order.
			for(int i = 0; i < SHOP_ITEMS_NUM; i++) {
				ShopItemMaster sim = shopItemMasters[i];
				ShopItemPurchase sip = shopItemPurchases[i];

				// 販売中なら
				if (sim.isSale && (sim.totalLimit == -1 || (sim.totalLimit - sip.totalCount) != 0)) {
					// 雇用MAX
					if (sim.itemNumber == ShopManager.ITEM_NUMBER_3PACK) {
						// The combined staff pack is hidden once at least two of its three single
						// items have been bought. Each single item is hidden once the pack has
						// been bought, so a player never sees both offers. If the limit is 1 and
						// totalCount is 1, the remainder is 0 and the item is not shown; only an
						// exact zero hides it.
						if (FlagManager.GetWorker4() + FlagManager.GetGeneUp() + FlagManager.GetHoohUp() >= 2) {
							continue;
						}
					} else if (sim.itemNumber == ShopManager.ITEM_NUMBER_WORKER | sim.itemNumber == ShopManager.ITEM_NUMBER_GENEUP | sim.itemNumber == ShopManager.ITEM_NUMBER_HOOHUP) {
						if (FlagManager.is3Pack()) {
							continue;
						}
					}
					// 効率MAX
					if (sim.itemNumber == ShopManager.ITEM_NUMBER_3PACK_2) {
						// The second pack follows the same rule with its own three single items
						// and its own flag.
						if (FlagManager.GetSpeed10() + FlagManager.GetCoinUp() + FlagManager.GetPrayerUp() >= 2) {
							continue;
						}
					} else if (sim.itemNumber == ShopManager.ITEM_NUMBER_SPEED_10 | sim.itemNumber == ShopManager.ITEM_NUMBER_COINUP | sim.itemNumber == ShopManager.ITEM_NUMBER_PRAYERUP) {
						if (FlagManager.is3Pack2()) {
							continue;
						}
					}

					// CreatePlate returns the plate width. Each plate is placed at the running x,
					// so a plate begins 12 units after the one before it.
					float width = CreatePlate(sim, x, y, content);
					// x and xMax grow by the same amounts because y never changes. All plates sit
					// in one row.
					x += width + VIEW_MARGIN_L;
					xMax += width + VIEW_MARGIN_L;
				}
			}
			// This removes the gap after the last plate. For example, plates of 156 and 108 give
			// xMax 168 plus 120, which is 288, and after the subtraction 276, which equals 156
			// plus 12 plus 108.
			if(xMax >= VIEW_MARGIN_R) xMax -= VIEW_MARGIN_R;
			RectTransform rt3 = content.GetComponent<RectTransform>();
			rt3.localScale = Vector3.one;
			// The content height is PARTS_HEIGHT, not VIEW_HEIGHT, so the content is 24 units
			// taller than the view.
			rt3.sizeDelta = new Vector2(xMax, PARTS_HEIGHT);
			rt3.localPosition = new Vector3(0, 0, 0);

			shopView.SetActive(true);
		}
		/// <summary>
		/// Instantiates one plate and its child texts, images and buy button from Main's prefabs,
		/// and lays them out with fixed local offsets. It returns the plate width so InitShopView
		/// can advance its x position.
		/// </summary>
		public static float CreatePlate(ShopItemMaster sim, float x, float y, Transform content)
		{
			// The purchase record is found by sim.itemNumber, so each master's item number must be
			// a valid index below SHOP_ITEMS_NUM.
			ShopItemPurchase sip = shopItemPurchases[sim.itemNumber];

			GameObject[] plates = new GameObject[2]{ main.shopPlate1Prefab, main.shopPlate2Prefab };
			// plateType chooses the prefab: 0 selects the first and 1 the second. Any other value
			// is out of range for this two-element array and throws.
			GameObject plate = UnityEngine.Object.Instantiate(plates[sim.plateType]);
			RectTransform rt = plate.GetComponent<RectTransform>();
			// SetParent here keeps the world position, so localScale and localPosition are set
			// after it. Setting them before would let the parent change them.
			rt.SetParent(content);
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2(sim.plateWidth, PLATE_HEIGHT);
			// The plate is raised by PLATE_POS_Y, which is 38. Its height of 182 plus 38 is 220,
			// which equals VIEW_HEIGHT.
			rt.localPosition = new Vector3(x, y + PLATE_POS_Y, 0);

			// 取り消し線
			if (sim.itemNumber == ITEM_NUMBER_GOSHINBOKU || sim.itemNumber == ITEM_NUMBER_OMIKUJIYA) {
				// strikethroughImg is overwritten each time a plate is built for this master. The
				// field keeps only the most recent image.
				sim.strikethroughImg = UnityEngine.Object.Instantiate(main.uioPrefab);
				Image strikethroughImage = sim.strikethroughImg.GetComponent<Image>();
				// These two items use their own named sprite and offset, unlike the three items
				// further down that share one strikethrough sprite.
				string rn = sim.itemNumber == ITEM_NUMBER_GOSHINBOKU ? "goshinbokuShop" : "omikujiyaShop";
				strikethroughImage.sprite = main.rscSprites[rn];
				rt = strikethroughImage.GetComponent<RectTransform>();
				rt.SetParent(plate.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(strikethroughImage.sprite.rect.width, strikethroughImage.sprite.rect.height);
				rt.pivot = new Vector2(0, 0);
				if (sim.itemNumber == ITEM_NUMBER_GOSHINBOKU) {
					rt.localPosition = new Vector3(6, 19, 0);
                } else {
					rt.localPosition = new Vector3(30, 24, 0);
				}
			}

			// TopLeftText
			GameObject topLeftTextGo = UnityEngine.Object.Instantiate(main.plateTextPrefab);
			Text topLeftText = topLeftTextGo.GetComponent<Text>();
			topLeftText.text = TextManager.Get(sim.topLeftTextIndex);
			rt = topLeftTextGo.GetComponent<RectTransform>();
			rt.SetParent(plate.transform);
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2(TL_TEXT_WIDTH, TL_TEXT_HEIGHT);
			rt.localPosition = new Vector3(12 + 4, PLATE_HEIGHT - TL_TEXT_HEIGHT - 16, 0);

			// TopRightText
			GameObject topRightTextGo = UnityEngine.Object.Instantiate(main.plateTextPrefab);
			Text topRightText = topRightTextGo.GetComponent<Text>();
			topRightText.alignment = TextAnchor.MiddleRight;
			// A daily limit takes precedence over a total limit, and the text is shown only when
			// isDispLimit is true. For example, a todayLimit of 3 with a todayCount of 1 shows the
			// first text, then 2, then the second text. A limit of -1 means there is no limit.
			if (sim.todayLimit != -1 && sim.isDispLimit) {
				topRightText.text = TextManager.Get(sim.topRightTextIndex1) + (sim.todayLimit - sip.todayCount) + TextManager.Get(sim.topRightTextIndex2);
			} else if (sim.totalLimit != -1 && sim.isDispLimit) {
				topRightText.text = TextManager.Get(sim.topRightTextIndex1) + (sim.totalLimit - sip.totalCount) + TextManager.Get(sim.topRightTextIndex2);
			} else {
				topRightText.text = "";
			}
			if (sim.itemNumber == ITEM_NUMBER_ORB_5) {
				// Only these four items keep a reference to their text, so SetTrText can refresh
				// the remaining count after a purchase or a daily reset.
				trOrb5Text = topRightText;
			} else if (sim.itemNumber == ITEM_NUMBER_BUILDINGPACK) {
				trBuildingPackText = topRightText;
			} else if (sim.itemNumber == ITEM_NUMBER_GOSHINBOKU) {
				trGoshinbokuText = topRightText;
			} else if (sim.itemNumber == ITEM_NUMBER_OMIKUJIYA) {
				trOmikujiyaText = topRightText;
			}
			rt = topRightTextGo.GetComponent<RectTransform>();
			rt.SetParent(plate.transform);
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2(TR_TEXT_WIDTH, TR_TEXT_HEIGHT);
			// With the pivot on the right edge, x 136 is where the text ends, so right-aligned
			// counts of any length end at the same place.
			rt.pivot = new Vector2(1, 0);
			rt.localPosition = new Vector3(136, PLATE_HEIGHT - TR_TEXT_HEIGHT - 16, 0);

			// TitleText
			GameObject titleTextGo = UnityEngine.Object.Instantiate(main.plateTextPrefab);
			Text titleText = titleTextGo.GetComponent<Text>();
			titleText.lineSpacing = 0.80f;
			titleText.text = TextManager.Get(sim.titleTextIndex);
			rt = titleTextGo.GetComponent<RectTransform>();
			rt.SetParent(plate.transform);
			rt.localScale = Vector3.one;     
			rt.sizeDelta = new Vector2(sim.plateWidth - 24f, 26f);      // 24fは、プレートのx軸2つ分の余白（12f + 12f）
			rt.pivot = new Vector2(0, 0.5f);
			// Narrow plates of width 108 or less put the title at 136 instead of 132.
			int posY = 132;
			if (sim.plateWidth <= SHOP_ITEM_PLATE_WIDTH_2) posY = 136;
			rt.localPosition = new Vector3(12f, posY, 0);

			// PriceText
			GameObject priceTextGo = UnityEngine.Object.Instantiate(main.plateTextPrefab);
			Text priceText = priceTextGo.GetComponent<Text>();
			priceText.text = TextManager.Get(sim.priceTextIndex);
			rt = priceTextGo.GetComponent<RectTransform>();
			rt.SetParent(plate.transform);
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2(sim.plateWidth - 24f, 26f);      // 24fは、プレートのx軸2つ分の余白（12f + 12f）
			rt.pivot = new Vector2(0, 0.5f);
			// These two items move the price up to 110 to leave room for their strikethrough image
			// at the lower offset.
			if (sim.itemNumber == ITEM_NUMBER_GOSHINBOKU || sim.itemNumber == ITEM_NUMBER_OMIKUJIYA) {
				rt.localPosition = new Vector3(12, 110, 0);
            } else {
				rt.localPosition = new Vector3(12, 100, 0);
			}

			// 取り消し線
			if (sim.itemNumber == ITEM_NUMBER_3PACK || sim.itemNumber == ITEM_NUMBER_BUILDINGPACK || sim.itemNumber == ITEM_NUMBER_3PACK_2) {
				sim.strikethroughImg = UnityEngine.Object.Instantiate(main.uioPrefab);
				Image strikethroughImage = sim.strikethroughImg.GetComponent<Image>();
				// The sprite key is "mainicon" with IMG_INDEX_STRIKETHROUGH appended. The z of
				// -0.01 places the image slightly in front of the price text.
				strikethroughImage.sprite = main.rscSprites["mainicon" + ShopManager.IMG_INDEX_STRIKETHROUGH];
				rt = strikethroughImage.GetComponent<RectTransform>();
				rt.SetParent(plate.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(strikethroughImage.sprite.rect.width, strikethroughImage.sprite.rect.height);
				rt.pivot = new Vector2(0, 0);
				rt.localPosition = new Vector3(23, 98, -0.01f);
			}

			// SubText
			if (sim.subTextIndex != TextManager.INDEX_SHOP_SUB_NONE) {		// 装備：が空の時は無生成
				GameObject titleTextGo1 = UnityEngine.Object.Instantiate(main.plateTextPrefab);
				Text titleText1 = titleTextGo1.GetComponent<Text>();
				// The border text has two variants chosen by plate width, so narrow plates get the
				// version that fits them.
				int index = sim.plateWidth <= SHOP_ITEM_PLATE_WIDTH_2 ? TextManager.INDEX_SHOP_BORDER_2 : TextManager.INDEX_SHOP_BORDER_1;
				titleText1.text = TextManager.Get(index);
				rt = titleTextGo1.GetComponent<RectTransform>();
				rt.SetParent(plate.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(sim.plateWidth - 24f, 26f);      // 24fは、プレートのx軸2つ分の余白（12f + 12f）
				rt.pivot = new Vector2(0, 0.5f);
				rt.localPosition = new Vector3(12f, 76, 0);

				GameObject titleTextGo2 = UnityEngine.Object.Instantiate(main.plateTextPrefab);
				Text titleText2 = titleTextGo2.GetComponent<Text>();
				titleText2.lineSpacing = 0.80f;
				titleText2.text = TextManager.Get(sim.subTextIndex);
				rt = titleTextGo2.GetComponent<RectTransform>();
				rt.SetParent(plate.transform);
				rt.localScale = Vector3.one;
				rt.sizeDelta = new Vector2(sim.plateWidth - 24f, 26f);      // 24fは、プレートのx軸2つ分の余白（12f + 12f）
				rt.pivot = new Vector2(0, 1);
				rt.localPosition = new Vector3(12f, 50, 0);
			}

			// btn
			GameObject btnGo = UnityEngine.Object.Instantiate(main.shopBtnPrefab);
			rt = btnGo.GetComponent<RectTransform>();
			rt.SetParent(plate.transform);
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2(sim.plateWidth, 30);
			// The button's local y of -38 cancels the plate's +38 offset, so the button's bottom
			// lines up with the row baseline at content y 0.
			rt.localPosition = new Vector3(0, -PLATE_POS_Y, 0);

			// The item number, not the row position, is attached to the button, so OnClickShopBtn
			// still gets the right item when other plates are skipped.
			SetPlateEvent(btnGo, OnClickShopBtn, sim.itemNumber);


			GameObject btnTGo = UnityEngine.Object.Instantiate(main.plateTextPrefab);
			Text btnText = btnTGo.GetComponent<Text>();
			btnText.text = TextManager.Get(TextManager.INDEX_SHOP_BTN);    // 購入する
			btnText.fontSize = 15;
			rt = btnTGo.GetComponent<RectTransform>();
			rt.SetParent(btnGo.transform);
			rt.localScale = Vector3.one;
			rt.sizeDelta = new Vector2(sim.plateWidth, 30);
			rt.localPosition = new Vector3(0, 0, 0);

			// This width drives the running x position in InitShopView.
			return sim.plateWidth;
		}
		/// <summary>
		/// The item number is stored as a double because the listener's func takes a double.
		/// OnClickShopBtn casts it back to int for the purchase.
		/// </summary>
		static void SetPlateEvent(GameObject go, Func<double, UniTask> func, double itemNumber)
		{
			CmnAsyncListener cl = go.GetComponent<CmnAsyncListener>();
			cl.func = func;
			cl.num = itemNumber;
		}
		static void SetRestoreBtnEvent(GameObject go, Action<int> func, int textIndex)
		{
			CmnListener cl = go.GetComponent<CmnListener>();
			cl.func = func;
			cl.textIndex = textIndex;
		}
		/// <summary>
		/// Runs the checks for each item before buying. An item already owned, or a pack whose
		/// single items are mostly owned, shows a message and stops. Otherwise the request goes on
		/// to PurchaseManager. The four diamond items have no check, and any item number not listed
		/// also reaches Purchase.
		/// </summary>
		public static async UniTask OnClickShopBtn(double itemNumber)
		{
			Debug.Log("OnClickShopBtn() itemNumber:" + itemNumber);
			// The sound plays before any check, so a refused tap also plays it.
			SEManager.Instance.Play(Main.seKeys[1]);		// 確定音SE
			// Comparing the double to the int constants is exact, because small whole numbers are
			// represented exactly as doubles.
			if (itemNumber == ITEM_NUMBER_3PACK) {
				if (FlagManager.is3Pack()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_ALREADY_BUY), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);		// SoldOutしています
					return;
				} else if (FlagManager.GetWorker4() + FlagManager.GetGeneUp() + FlagManager.GetHoohUp() >= 2) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_CANNOT_BUY_3PACK), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);		// スタッフ雇用がMAXです
					return;
                }
            } else if (itemNumber == ITEM_NUMBER_WORKER) {
				if (FlagManager.isWorker4()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);		// 1回のみ購入可能です
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_GENEUP) {
				if (FlagManager.isGeneUp()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_HOOHUP) {
				if (FlagManager.isHoohUp()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_ORB_5) {
				if (FlagManager.isOrb()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_DIAMOND_10) {
			} else if (itemNumber == ITEM_NUMBER_DIAMOND_50) {
			} else if (itemNumber == ITEM_NUMBER_DIAMOND_110) {
			} else if (itemNumber == ITEM_NUMBER_DIAMOND_250) {
			} else if (itemNumber == ITEM_NUMBER_BUILDINGPACK) {
				if (FlagManager.isBuildingPack()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_GOSHINBOKU) {
				if (FlagManager.isGoshinboku()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_OMIKUJIYA) {
				if (FlagManager.isOmikujiya()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_3PACK_2) {
				if (FlagManager.is3Pack2()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_ALREADY_BUY), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				} else if (FlagManager.GetSpeed10() + FlagManager.GetCoinUp() + FlagManager.GetPrayerUp() >= 2) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_CANNOT_BUY_3PACK_2), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);	// 効率MAXです
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_SPEED_10) {
				if (FlagManager.isSpeed10()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_COINUP) {
				if (FlagManager.isCoinUp()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_PRAYERUP) {
				if (FlagManager.isPrayerUp()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			} else if (itemNumber == ITEM_NUMBER_TICKET_12) {
				if(FlagManager.isTicket12()) {
					MessageWindow.Disp(TextManager.Get(TextManager.INDEX_SOLD_OUT), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
					return;
				}
			}
			// The double is cast back to int. Values from SetPlateEvent are always whole item
			// numbers.
			PurchaseManager.Purchase((int)itemNumber);
		}
		/// <summary>
		/// isBtnPushed is set and cleared within this one synchronous call. The guard therefore
		/// blocks only a call made while Restore and Disp are running.
		/// </summary>
		public static void OnClickRestoreBtn(int textIndex)
		{
			Debug.Log("OnClickRestoreBtn() textIndex:" + textIndex);
			if (isBtnPushed) return;
			isBtnPushed = true;

			// The completion message is shown as soon as Restore returns.
			PurchaseManager.Restore();
			MessageWindow.Disp(TextManager.Get(TextManager.INDEX_RESTORE_FINISH), TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);

			isBtnPushed = false;
		}
		/// <summary>
		/// The odds page address is taken from the localized text table, so each language can point
		/// to its own page.
		/// </summary>
		public static void OnClickOddsBtn(int textIndex)
		{
			Debug.Log("OnClickOddsBtn() textIndex:" + textIndex);
			if (isBtnPushed) return;
			isBtnPushed = true;

			Application.OpenURL(TextManager.Get(TextManager.INDEX_URL_ODDS));
			Debug.Log("5555");

			isBtnPushed = false;
		}
		/// <summary>
		/// LabelManager is updated on every call, even while the shop is stopped or removed. Only
		/// the scale animation depends on state.
		/// </summary>
		public static void Update(float dTime)
		{
			LabelManager.Update(dTime, main);

			if (state == STATE_STOP || state == STATE_DELETED)
				return;

			GameObject parts = main.shopParts;
			RectTransform rt = parts.GetComponent<RectTransform>();

			if(state == STATE_START) {
				// The step is fixed per call, not scaled by dTime, so opening takes about ten
				// updates whatever the frame rate.
				rt.localScale += new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				// The clamp sets the scale to exactly 1 whenever float steps pass it, so the
				// equality test below is always reached.
				if (parts.transform.localScale.x > 1.0f) rt.localScale = Vector3.one;
				if (rt.localScale.x == 1) {
					SetState(STATE_STOP);
				}
			} else if(state == STATE_END) {
				// Closing shrinks by the same step, and the clamp to zero makes the zero test
				// below reachable.
				rt.localScale -= new Vector3(SCALE_SPEED, SCALE_SPEED, SCALE_SPEED);
				if (parts.transform.localScale.x < 0f) rt.localScale = Vector3.zero;
				// Only when fully shrunk are the panel and the block plate hidden and the state
				// set to DELETED.
				if (rt.localScale.x == 0) {
					SetState(STATE_DELETED);
					parts.SetActive(false);
					main.shopBlockPlate.SetActive(false);
				}
			}
		}
		/// <summary>
		/// Only STATE_START has side effects: scale is reset to zero and the panel and block plate
		/// are shown, so every opening grows from nothing. The other states just set the field that
		/// Update reads.
		/// </summary>
		public static void SetState(int s)
		{
			ShopManager.state = s;
			if(ShopManager.state == STATE_START) {
				main.shopParts.GetComponent<RectTransform>().localScale = Vector3.zero;
				main.shopParts.SetActive(true);
				main.shopBlockPlate.SetActive(true);
			}
		}
		/// <summary>
		/// Opens the shop. Before the opening animation starts it resets the button guard,
		/// initializes PurchaseManager and runs the daily reset for the orb item.
		/// </summary>
		public static void Disp()
		{
			main.shopParts.SetActive(true);
			isBtnPushed = false;
            PurchaseManager.Init(main);

			// Only the day of the month is compared. For example, a lastTime on the 5th and a
			// current time on the 6th differ, so the daily count goes back to zero. The check uses
			// UTC.
			if(shopItemPurchases[ShopManager.ITEM_NUMBER_ORB_5].lastTime.Day != DateTime.UtcNow.Day) {
				shopItemPurchases[ShopManager.ITEM_NUMBER_ORB_5].lastTime = DateTime.UtcNow;
				shopItemPurchases[ShopManager.ITEM_NUMBER_ORB_5].todayCount = 0;
				// The reset count is saved before the flag change, and both use synchronous saves,
				// so both are on disk before the animation starts.
				ShopManager.SaveToLocalSync();

				FlagManager.SetOrb(0);
				FlagManager.CheckAndSaveSync();
				// This updates the orb plate's remaining-count text. It does nothing if that plate
				// was never built.
				ShopManager.SetTrText(ITEM_NUMBER_ORB_5);
			}

			// SetState resets the scale to zero, and Update then grows the panel.
			ShopManager.SetState(ShopManager.STATE_START);
		}
		/// <summary>
		/// Counts one purchase: it resets the daily count on a new UTC day, then increments both
		/// counters and stamps the time. Nothing is written to disk here, so a save must follow for
		/// the count to persist.
		/// </summary>
		public static void BuyItem(int itemNumber)
		{
			ShopItemPurchase sip = shopItemPurchases[itemNumber];
			// The day is checked before the increment, so the first purchase on a new day leaves
			// todayCount at 1.
			if(shopItemPurchases[itemNumber].lastTime.Day != DateTime.UtcNow.Day) {
				sip.todayCount = 0;
			}
			sip.todayCount++;
			sip.totalCount++;
			sip.lastTime = DateTime.UtcNow;
		}
		/// <summary>
		/// Recomputes the remaining-count text using the same rules as CreatePlate. It does this
		/// only for the four items whose Text objects CreatePlate kept.
		/// </summary>
		public static void SetTrText(int itemNumber)
		{
			ShopItemMaster sim = shopItemMasters[itemNumber];
			ShopItemPurchase sip = shopItemPurchases[itemNumber];
			Text trText = null;
			if (sim.itemNumber == ITEM_NUMBER_ORB_5) {
				trText = trOrb5Text;
			} else if (sim.itemNumber == ITEM_NUMBER_BUILDINGPACK) {
				trText = trBuildingPackText;
			} else if (sim.itemNumber == ITEM_NUMBER_GOSHINBOKU) {
				trText = trGoshinbokuText;
			} else if (sim.itemNumber == ITEM_NUMBER_OMIKUJIYA) {
				trText = trOmikujiyaText;
			}
			// Other items, or items whose plate was never built, have no stored Text, and the
			// method returns without changing anything.
			if (trText == null) {
				return;
			}
			if (sim.todayLimit != -1 && sim.isDispLimit) {
				trText.text = TextManager.Get(sim.topRightTextIndex1) + (sim.todayLimit - sip.todayCount) + TextManager.Get(sim.topRightTextIndex2);
			} else if (sim.totalLimit != -1 && sim.isDispLimit) {
				trText.text = TextManager.Get(sim.topRightTextIndex1) + (sim.totalLimit - sip.totalCount) + TextManager.Get(sim.topRightTextIndex2);
			} else {
				trText.text = "";
			}
		}


		/// <summary>
		/// The fixed item catalogue. Entry i describes item number i, and its first argument
		/// repeats that number. InitShopView walks it by index and CreatePlate looks up purchases
		/// by its item number, so the two must stay equal.
		/// </summary>
		public static ShopItemMaster[] shopItemMasters = new ShopItemMaster[SHOP_ITEMS_NUM] {
			new ShopItemMaster( ITEM_NUMBER_3PACK,		// 雇用3パック
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								204,
								196,
								232,
								232,
								205,
								206,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_WORKER,		// 作業員プレゼント
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_2,
								207,
								231,
								232,
								232,
								208,
								209,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_GENEUP,		// 現調班プレゼント
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_2,
								210,
								231,
								232,
								232,
								211,
								212,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_HOOHUP,		// 宮大工プレゼント
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_2,
								213,
								231,
								232,
								232,
								214,
								215,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_ORB_5,		// 珠
								true,
								UnityEngine.Purchasing.ProductType.Consumable,
								-1,
								1,
								true,
								true,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								216,
								231,
								198,
								199,
								217,
								218,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_DIAMOND_10,		// プリズム黒曜石10個パック
								true,
								UnityEngine.Purchasing.ProductType.Consumable,
								-1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								219,
								231,
								232,
								232,
								220,
								221,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_DIAMOND_50,		// プリズム黒曜石50個パック
								true,
								UnityEngine.Purchasing.ProductType.Consumable,
								-1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								222,
								231,
								232,
								232,
								223,
								224,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_DIAMOND_110,		// プリズム黒曜石110個パック
								false,
								UnityEngine.Purchasing.ProductType.Consumable,
								-1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								225,
								231,
								232,
								232,
								226,
								227,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_DIAMOND_250,		// プリズム黒曜石250個パック
								true,
								UnityEngine.Purchasing.ProductType.Consumable,
								-1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								228,
								196,
								232,
								232,
								229,
								230,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_BUILDINGPACK,		// 装飾3種パック
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								true,
								false,
								1,
								SHOP_ITEM_PLATE_WIDTH_1,
								234,
								197,
								200,
								201,
								235,
								236,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_GOSHINBOKU,			// 御神木
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								true,
								false,
								1,
								SHOP_ITEM_PLATE_WIDTH_1,
								237,
								231,
								200,
								201,
								238,
								233,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_OMIKUJIYA,			// おみくじやさん
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								true,
								false,
								1,
								SHOP_ITEM_PLATE_WIDTH_1,
								239,
								231,
								200,
								201,
								240,
								233,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_3PACK_2,		// 効率3パック
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								321,
								196,
								232,
								232,
								322,
								323,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_SPEED_10,		// お稲荷様・夜明プレゼント
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_2,
								324,
								231,
								232,
								232,
								325,
								326,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_COINUP,		// 会計担当プレゼント
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_2,
								327,
								231,
								232,
								232,
								328,
								329,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_PRAYERUP,		// 祈祷師プレゼント
								true,
								UnityEngine.Purchasing.ProductType.NonConsumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_2,
								330,
								231,
								232,
								232,
								331,
								332,
								null,
								null),
			new ShopItemMaster( ITEM_NUMBER_TICKET_12,		// 御神鯉認定書
								true,
								UnityEngine.Purchasing.ProductType.Consumable,
								1,
								-1,
								false,
								false,
								0,
								SHOP_ITEM_PLATE_WIDTH_1,
								337,
								231,
								232,
								232,
								338,
								339,
								null,
								null),
		};
		/// <summary>
		/// These four fields are null until CreatePlate builds the matching plate. SetTrText checks
		/// for null before writing.
		/// </summary>
		public static Text trOrb5Text = null;
		public static Text trBuildingPackText = null;
		public static Text trGoshinbokuText = null;
		public static Text trOmikujiyaText = null;

		/// <summary>
		/// The slots are null until Init fills them. Clear, Serialize and the UI code index into
		/// them without checking.
		/// </summary>
		public static ShopItemPurchase[] shopItemPurchases = new ShopItemPurchase[SHOP_ITEMS_NUM];

		/// <summary>
		/// This is a buffer shared by load and save. It holds 17 records of TMP_DATA_LEN each.
		/// LoadFromLocal reads the whole file into it, so a file larger than this would not fit.
		/// </summary>
		public static byte[] tmpData = new byte[SHOP_ITEMS_NUM * ShopItemPurchase.TMP_DATA_LEN];

		/// <summary>
		/// Set only by Init, and read by every method that touches the UI.
		/// </summary>
		private static Main main = null;

		// 商品項目数
		public const int SHOP_ITEMS_NUM = 17;

		/// <summary>
		/// This has the same value as SHOP_ITEMS_NUM, and nothing reads it.
		/// </summary>
		public const int SHOP_ITEMS_LEN = 17;

		/// <summary>
		/// This equals the length of tmpData: one fixed-size record for each of the 17 items.
		/// </summary>
		public const int TMP_DATA_LEN = SHOP_ITEMS_NUM * ShopItemPurchase.TMP_DATA_LEN;		// 493
		public const int TIME_PLATE_OFFSET = 60;
		public const float TIME_PLATE_Z = 0.01f;
		/// <summary>
		/// Scale step for each Update call. Ten steps go from 0 to 1.
		/// </summary>
		public const float SCALE_SPEED = 0.1f;
		/// <summary>
		/// Update moves DELETED through START to STOP while opening, and END to DELETED while
		/// closing. SetState changes the state directly.
		/// </summary>
		public const int STATE_STOP = 0;
		public const int STATE_DELETED = 1;
		public const int STATE_START = 2;
		public const int STATE_END = 3;
		/// <summary>
		/// Starts as DELETED, so Update only refreshes labels until Disp sets STATE_START.
		/// </summary>
		public static int state = STATE_DELETED;
		/// <summary>
		/// Shared by the restore and odds handlers to ignore a press that comes while one of them
		/// is running.
		/// </summary>
		public static bool isBtnPushed = false;


		private const int PARTS_HEIGHT = 244;
		private const int VIEW_HEIGHT = 220;
		private const int VIEW_MARGIN_L = 12;
		private const int VIEW_MARGIN_R = 12;
		private const int PLATE_MARGIN = 12;	// 内部余白(plateHeightの為
		/// <summary>
		/// 182 units. Together with the 38-unit raise from PLATE_POS_Y it fills the 220-unit view
		/// height.
		/// </summary>
		private const int PLATE_HEIGHT = 220-38;		// 単数ページ用PlateHeight
		private const int PLATE_POS_Y = 38;	// 単数ページ用ポジション
		private const int TL_TEXT_WIDTH = 48;
		private const int TL_TEXT_HEIGHT = 16;
		private const int TR_TEXT_WIDTH = 70;
		private const int TR_TEXT_HEIGHT = 16;

		// プレートのタイプ
		public const int SHOP_ITEM_PLATE_TYPE_1 = 0;
		/// <summary>
		/// These values index the two-prefab array in CreatePlate, so only 0 and 1 are valid.
		/// </summary>
		public const int SHOP_ITEM_PLATE_TYPE_2 = 1;

		// プレートの横幅
		public const int SHOP_ITEM_PLATE_WIDTH_1 = 156;
		/// <summary>
		/// CreatePlate compares against this width to choose the higher title position and the
		/// narrow border text.
		/// </summary>
		public const int SHOP_ITEM_PLATE_WIDTH_2 = 108;

		// 画像番号
		public const int IMG_INDEX_STRIKETHROUGH = 76;

		public const int IMG_INDEX_GOSHINBOKU = 76;

		public const int IMG_INDEX_OMIKUJIYA = 76;

		// 商品番号
		public const int ITEM_NUMBER_3PACK = 0;
		/// <summary>
		/// The item numbers run from 0 to 16 without gaps. Both catalogue arrays and the saved
		/// record order use them as indexes, so each must stay below SHOP_ITEMS_NUM.
		/// </summary>
		public const int ITEM_NUMBER_WORKER = 1;
		public const int ITEM_NUMBER_GENEUP = 2;
		public const int ITEM_NUMBER_HOOHUP = 3;
		public const int ITEM_NUMBER_ORB_5 = 4;
		public const int ITEM_NUMBER_DIAMOND_10 = 5;
		public const int ITEM_NUMBER_DIAMOND_50 = 6;
		public const int ITEM_NUMBER_DIAMOND_110 = 7;
		public const int ITEM_NUMBER_DIAMOND_250 = 8;
		public const int ITEM_NUMBER_BUILDINGPACK = 9;
		public const int ITEM_NUMBER_GOSHINBOKU = 10;
		public const int ITEM_NUMBER_OMIKUJIYA = 11;
		public const int ITEM_NUMBER_3PACK_2 = 12;
		public const int ITEM_NUMBER_SPEED_10 = 13;
		public const int ITEM_NUMBER_COINUP = 14;
		public const int ITEM_NUMBER_PRAYERUP = 15;
		public const int ITEM_NUMBER_TICKET_12 = 16;
	}
}
