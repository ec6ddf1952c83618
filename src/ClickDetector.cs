/*
 * An invisible UI Graphic: it builds no mesh but still takes pointer raycasts, so it can catch
 * clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LanreBex
{
    public sealed class ClickDetector : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // UIMeshを表示しない
            vh.Clear();
        }
    }
}
