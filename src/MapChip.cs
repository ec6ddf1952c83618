using UnityEngine;

namespace LanreBex {
/// <summary>
/// One map cell in Main.mapChips: the object covering it and the cell's offset inside that
/// object.
/// </summary>
public sealed class MapChip {
    public MapObject mo;
    public GameObject go;
    //--オブジェクト内の位置
    public int cx;
    public int cy;
    public int cz;
    /// <summary>PutBuilding index; 0 = none, 1 = shrine.</summary>
    public int pbi;

    public MapChip(MapObject mo = null, GameObject go = null, int cx = 0, int cy = 0, int cz = 0, int pbi = 0) {
        this.mo = mo;
        this.go = go;
        this.cx = cx;
        this.cy = cy;
        this.cz = cz;
        this.pbi = pbi;
    }

    /// <summary>段 (type 2)</summary>
    public bool isStep() {
        return (this.mo != null && this.mo.type == 2)? true: false;
    }

    /// <summary>地面 (type 1) か段 (type 2): a walker inside such a cell climbs onto it.</summary>
    public bool isGroundStep() {
        return (this.mo != null && (this.mo.type == 1 || this.mo.type == 2))? true: false;
    }
}
}
