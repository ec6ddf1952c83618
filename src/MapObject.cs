/*
 * Holds one placed map object: its type, number, direction and the other byte and flag values
 * passed in. The constructor ties each instance to the shared MapObjectGroup for its type and
 * number and stores it in that group's slot for its direction. The predicates classify it by type
 * and number codes.
 */
using UnityEngine;

namespace LanreBex{
public sealed class MapObject{
    public byte type;
    public byte number;
    public byte direction;
    public byte wx;
    public byte wy;
    public byte wz;
    public byte animationNum;
    public bool[] collisions;
    public bool[] isTappables;
    public MapObjectGroup mog;

    public MapObject(byte type=0, byte number=0, byte direction=0, byte wx=1, byte wy=1, byte wz=1, byte animationNum=1, bool[] collisions=null, bool[] isTappables=null, MapObjectGroup mog=null){
        this.type = type;
        this.number = number;
        this.direction = direction;
        this.wx = wx;
        this.wy = wy;
        this.wz = wz;
        this.animationNum = animationNum;
        this.collisions = collisions;
        this.isTappables = isTappables;

        // The group comes from the table in MapObjectGroups, so the type and number pair must be
        // registered there or the lookup throws.
        this.mog = MapObjectGroups.Get(type, number);

        // Direction indexes the group's mos array, which is sized by the group's direction count,
        // so it must be below that count; for a building with two directions it must be 0 or 1. A
        // later object with the same type, number and direction replaces this one.
        this.mog.mos[direction] = this;
    }

    public bool isBuilding(){
        return (this.type == 3? true: false);
    }
    public bool isSuijinkyo() {
        return (this.type == 3 
                && 38 <= this.number 
                && this.number <= 41)? true: false;
    }
    public bool isTree(){
        return (this.type == 4? true: false);
    }

    public bool isBuildingTree(){
        return ((this.type == 3 || this.type == 4)? true: false);
    }
    public bool isEtc(){
        return (this.type == 6? true: false);
    }
    public bool isChara(){
        return (this.type == 5? true: false);
    }
    public bool isWaterSrc(){
        return (this.type == 6 && this.number == 2)? true: false;
    }
    public bool isSanpo(){
        return (this.type == 6 && this.number  == 6)? true: false;
    }
    public bool isEnter(){
        return (this.type == 6 && this.number == 1)? true: false;
    }
    public bool isShrine(){
        return (this.type == 3 
                && 4<=this.number 
                && this.number<=9)? true: false;
    }
}
}
