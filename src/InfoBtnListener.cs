/*
 * Opens a detail window for whatever main.tapObjectInfo describes when the info button is clicked.
 * Init must set the static main first; the click sound plays even when nothing is tapped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RectTransform = UnityEngine.RectTransform;
using KanKikuchi.AudioManager;
using Random = UnityEngine.Random;

namespace LanreBex
{
	public sealed class InfoBtnListener : MonoBehaviour, IPointerClickHandler
	{
		public static Main main;

		public static void Init(Main main){
			InfoBtnListener.main = main;
		}
		
		public void OnPointerClick(PointerEventData eventData){
			Debug.Log( "情報ボタン押下" );

			SEManager.Instance.Play(Main.seKeys[1], delay:0f);

			var tapObjectInfo = main.tapObjectInfo;
			if( tapObjectInfo == null )
			{
				return;
			}

			// A tapped character takes precedence over a map chip, and a chip over the enter and
			// walk flags.
			if( tapObjectInfo.chara != null)
			{
				if(tapObjectInfo.chara.charaType == CharacterManager.TYPE_STAFF )
				{
					StaffWindow.Disp(StaffManager.staffs[tapObjectInfo.chara.detailNo]);
				}
				else if(tapObjectInfo.chara.charaType == CharacterManager.TYPE_WORSHIPER )
				{
					EtcWindow.Disp( MapObjectGroups.Get(5, tapObjectInfo.chara.number ) );
				}
				else if(tapObjectInfo.chara.charaType == CharacterManager.TYPE_ENEMY )
				{
					EtcWindow.Disp( MapObjectGroups.Get(5, tapObjectInfo.chara.number ) );
				}
			}
			else if(tapObjectInfo.mc != null && tapObjectInfo.mc.mo != null )
			{
				// A water source index other than -1 goes to EtcWindow with that index; buildings
				// pass their placed record through pbi.
				if(tapObjectInfo.waterSrcIndex != -1 )
				{
					EtcWindow.Disp( tapObjectInfo.mc.mo.mog, tapObjectInfo.waterSrcIndex );
				}
				else if(tapObjectInfo.mc.mo.isTree() || tapObjectInfo.mc.mo.isEtc() || tapObjectInfo.mc.mo.isSuijinkyo() )
				{
					EtcWindow.Disp( tapObjectInfo.mc.mo.mog );
				}
				else if(tapObjectInfo.mc.mo.isBuilding() )
				{
					BuildingWindow.Disp( PutBuildingManager.putBuildings[tapObjectInfo.mc.pbi], tapObjectInfo.mc.mo.mog );
				}
			}
			else
			{
				if(tapObjectInfo.isEnter )
				{
					EtcWindow.Disp( MapObjectGroups.Get(6, 1) );
				}
				else if(tapObjectInfo.isSanpo )
				{
					EtcWindow.Disp( MapObjectGroups.Get(6, 6 ) );
				}
			}
		}
	}
}
