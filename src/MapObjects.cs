using UnityEngine;
using System.Collections.Generic;

namespace LanreBex{
/// <summary>
/// Static catalogue of every placed variant, keyed by "type_number_direction" strings: one
/// MapObject per direction of every MapObjectGroup.
/// </summary>
public sealed class MapObjects{
    //--------変数
    public static Dictionary<string, MapObject> mapObjects;
    //--------メソッド
    static MapObjects(){
        // Built once by the static constructor on first use. Touching it builds MapObjectGroups
        // first, which needs Grade.Init; each MapObject also fills its group's mos slot.
        //
        // Footprints fixed by the code: the shrine (type 3, numbers 4 to 9) is 4x4x10
        // (ShrineManager.WIDTH, WIDTH_Z), the water mirror (type 3, numbers 38 to 41) 1x1x4
        // (SuijinkyoManager.WIDTH, WIDTH_Z). A building of AREA_INSIDE is walked through (its event
        // fires on the walker's own cell, Action.Creep/Walk), so its cells are not solid. Everything
        // else is a plain default: 1x1x1, one animation frame, solid in every cell (collisions all
        // true) and tappable in every cell.
        mapObjects = new Dictionary<string, MapObject>();

        foreach(var mog in MapObjectGroups.mapObjectGroups.Values){
            byte wx = 1;
            byte wy = 1;
            byte wz = 1;
            if(mog.type == 3 && 4 <= mog.number && mog.number <= 9){    //社
                wx = ShrineManager.WIDTH;
                wy = ShrineManager.WIDTH;
                wz = ShrineManager.WIDTH_Z;
            } else if(mog.type == 3 && 38 <= mog.number && mog.number <= 41){    //水神鏡
                wx = SuijinkyoManager.WIDTH;
                wy = SuijinkyoManager.WIDTH;
                wz = SuijinkyoManager.WIDTH_Z;
            }
            for(int dir = 0; dir < mog.directionNum; dir++){
                var collisions = AllTrue(wx * wy * wz);
                if(mog.type == 3 && mog.areaType == MapObjectGroups.AREA_INSIDE){
                    collisions = new bool[wx * wy * wz];
                }
                var mo = new MapObject(mog.type, mog.number, (byte)dir, wx, wy, wz, 1, collisions, AllTrue(wx * wy * wz));
                mapObjects.Add(mog.type + "_" + mog.number + "_" + dir, mo);
            }
        }
    }

    private static bool[] AllTrue(int n){
        var flags = new bool[n];
        for(int i = 0; i < n; i++){
            flags[i] = true;
        }
        return flags;
    }
}
}
