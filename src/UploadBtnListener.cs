/*
 * On a click, passes its seven byte fields to the func callback; the fields and func must be set
 * before the first click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using KanKikuchi.AudioManager;

namespace LanreBex {
public sealed class UploadBtnListener : MonoBehaviour,  IPointerClickHandler {

    public System.Action<byte, byte, byte, byte, byte, byte, byte> func;
    public byte type;
    public byte number;
    public byte direction;
    public byte anim;
    public byte wx;
    public byte wy;
    public byte wz;

	public void OnPointerClick (PointerEventData eventData)
	{
        // The fields are passed in declaration order: type, number, direction, anim, wx, wy, wz.
        func(type, number, direction, anim, wx, wy, wz);
	}

}

}
