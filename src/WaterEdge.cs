/*
 * Plain data record of three int links (pre, index, next), a water index, a position index and two
 * direction values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



namespace LanreBex {
public sealed class WaterEdge {
    public int pre;
    public int index;
    public int next;
    public int waterIndex;
    public short posIndex;
    public sbyte direction;
    public sbyte checkDirection;

    /// <summary>
    /// Only the three links are required; the others default to 0, with checkDirection -1.
    /// </summary>
    public WaterEdge(int pre, int index, int next, int wi = 0, short pi = 0, sbyte direction = 0, sbyte checkDirection = -1) {
        this.pre = pre;
        this.index = index;
        this.next = next;
        this.waterIndex = wi;
        this.posIndex = pi;
        this.direction = direction;
        this.checkDirection = checkDirection;
    }
}

}
