/*
 * Holds one input event: an integer type, a float time and a Vector2 position that defaults to
 * zero when omitted.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AbstractSceneEvent = com.norriria.gameworks.SceneWindows.AbstractShowSceneEvent<LanreBex.Main>;
using KanKikuchi.AudioManager;

namespace LanreBex
{
	public sealed class InputData
	{
		public int type;

		public float time;
		
		public Vector2 mPos;
		
		public InputData( int type, float time, Vector2 mPos=default(Vector2) )
		{
			this.type = type;
			this.time = time;
			this.mPos = mPos;
		}
	}
}
