/*
 * Sorts map object groups into pick lists indexed by power type and grade. Init must run first to
 * wire the twelve static lists into mogLists; SetList then files each group it accepts, and
 * GetGrade reads a group's grade directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RectTransform = UnityEngine.RectTransform;
using UniRx.Async;
using KanKikuchi.AudioManager;

namespace LanreBex
{
	public sealed class Grade
	{
		public const byte NONE = 0;
		public const byte N = 1;
		public const byte R = 2;
		public const byte SR = 3;
		public const byte SSR = 4;

		/// <summary>
		/// Evaluates to 5, giving slots 0 to 4 for NONE through SSR.
		/// </summary>
		public const int GREDE_NUM = R + 3;

		public const byte DEFAULT_MAX_LEVEL = 15;

		/// <summary>
		/// Indexed as mogLists[powerType][grade]; power types 0 to 2 each get one list per grade.
		/// </summary>
		public static List<MapObjectGroup>[][] mogLists = new List<MapObjectGroup>[3][];
		public static List<MapObjectGroup> nList0 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> rList0 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> srList0 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> ssrList0 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> nList1 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> rList1 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> srList1 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> ssrList1 = new List<MapObjectGroup>();	
		public static List<MapObjectGroup> nList2 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> rList2 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> srList2 = new List<MapObjectGroup>();
		public static List<MapObjectGroup> ssrList2 = new List<MapObjectGroup>();
		
		public const byte POWER_TYPE_0 = 0;
		public const byte POWER_TYPE_1 = 1;
		public const byte POWER_TYPE_2 = 2;
		
		public const int GRADE_ICON_INDEX = 70;
		
		public static void Init()
		{
			mogLists[0] = new List<MapObjectGroup>[GREDE_NUM];
			// The NONE slot stays null, so SetList drops grade-0 groups.
			mogLists[0][NONE] = null;
			mogLists[0][N] = nList0;
			mogLists[0][R] = rList0;
			mogLists[0][SR] = srList0;
			mogLists[0][SSR] = ssrList0;
			mogLists[1] = new List<MapObjectGroup>[GREDE_NUM];
			mogLists[1][NONE] = null;
			mogLists[1][N] = nList1;
			mogLists[1][R] = rList1;
			mogLists[1][SR] = srList1;
			mogLists[1][SSR] = ssrList1;
			mogLists[2] = new List<MapObjectGroup>[GREDE_NUM];
			mogLists[2][NONE] = null;
			mogLists[2][N] = nList2;
			mogLists[2][R] = rList2;
			mogLists[2][SR] = srList2;
			mogLists[2][SSR] = ssrList2;
		}

		/// <summary>
		/// Skips type 3 numbers 2 and 37 and any group without a name; a group is filed under its
		/// own power type, and power type 2's list for that grade then receives it as well.
		/// </summary>
		public static void SetList(byte grade, MapObjectGroup mog)
		{
			if( mog.type == 3 )
			{
				if( mog.number == 2 || mog.number == 37 )
				{
					return;
				}
			}
			if( mog.nameIndex == TextManager.INDEX_NAME_NONE )
			{
				return;
			}

			var powerType = mog.GetPowerType();
			var list = mogLists[powerType][grade];
			if( list == null )
			{
				return;
			}
			list.Add(mog);
			mogLists[POWER_TYPE_2][grade].Add(mog);
		}
		
		public static byte GetGrade(int type, int number)
		{
			return MapObjectGroups.Get(type, number).grade;
		}
	}
}
