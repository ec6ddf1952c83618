/*
 * Describes the data shared by every direction of one map object kind and ranks it by its amounts.
 * The constructor sizes mos so that MapObject constructors can fill one slot per direction, and
 * registers the group with Grade under its grade.
 */
using UnityEngine;

namespace LanreBex{
public sealed class MapObjectGroup{
    public byte type;
    public byte number;
    public byte grade;
    public bool isCatch;
    public byte areaType;
    public byte eventRouteType;
    public int nameIndex;
    public int noteIndex;
    public byte directionNum;
    public MapObject[] mos;
    public double power;      //パワー
    public double addCoin;      //加算コイン
    public double addPrayer;    //加算祈願
    public MapObjectGroup(byte type=0, byte number=0, int nameIndex=23, int noteIndex=88, byte directionNum=1, byte grade=0, bool isCatch=false, byte areaType=0, byte eventRouteType=255, double power=0, double addCoin=0, double addPrayer=0){
        this.type = type;
        this.number = number;
        this.grade = grade;
        this.isCatch = isCatch;
        this.areaType = areaType;
        this.eventRouteType = eventRouteType;
        this.nameIndex = nameIndex;
        this.noteIndex = noteIndex;
        this.directionNum = directionNum;
        this.mos = new MapObject[directionNum];
        this.power = power;
        this.addCoin = addCoin;
        this.addPrayer = addPrayer;

        Grade.SetList(grade, this);
    }

    /// <summary>
    /// Returns 0 only when addCoin is strictly greater than addPrayer; ties, including groups with
    /// both at 0, give 1.
    /// </summary>
    public int GetMaterialType(){
        if(this.addCoin > this.addPrayer){
            return 0;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// Returns 1 only when power is strictly above both other amounts: with power 1 and addPrayer
    /// 0.1 the result is 1, and with power 0.25 and addPrayer 1 it is 0.
    /// </summary>
    public int GetPowerType(){
        if(this.power > this.addPrayer && this.power > this.addCoin){
            return 1;
        } else {
            return 0;
        }
    }
}
}
