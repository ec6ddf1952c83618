/*
 * Builds, once, the static table of every MapObjectGroup, keyed by strings of the form
 * type_number, and looks groups up by that key. The static constructor runs before the class is
 * first used, so the first Get, such as the one in each MapObject constructor, fills the
 * dictionary with groups for types 1 to 6. Each group's constructor also hands it to
 * Grade.SetList. Each type has its own loop running from 1 up to its *_NUM constant; every entry
 * starts from shared defaults, which are overridden for chosen numbers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LanreBex{
public sealed class MapObjectGroups{
    //--------定数
    //----配置番号のindexnumber
    //---type
    //--地面
    public const int GROUND_NUM = 16;
    /// <summary>
    /// Each count here is an exclusive bound: the matching loop registers numbers 1 up to one less
    /// than it. STEP_NUM 12 therefore gives stair groups 1 to 11, and a lookup for number 12 fails.
    /// </summary>
    public const int STEP_NUM = 12;
    //--建造物
    public const int BUILDING_NUM = 46;
    //--木
    public const int TREE_NUM = 35;
    //--人
    public const int CHARA_NUM = 20;
    //--その他
    public const int ETC_NUM = 11;
    //--特殊
    //--碑
    public const int RAER_SHRINE = 100;
    //--エリア
    public const int AREA_ELSE = 120;
    /// <summary>
    /// Area codes are stored in each group's byte areaType. Buildings 4 to 9 and 38 to 41 take
    /// AREA_ELSE, 120, while every other group uses one of these codes from 0 to 4. Ground, stairs,
    /// trees, people and the other objects all take 0, the same as AREA_INSIDE.
    /// </summary>
    public const int AREA_INSIDE = 0;
    public const int AREA_FRONT = 1;
    public const int AREA_CENTERFRONT = 2;
    public const int AREA_AROUND = 3;
    public const int AREA_FRONT2 = 4;

    //--------変数
    //----publicはInspectorで表示
    //----型
    //----リスト型
    public static Dictionary<string, MapObjectGroup> mapObjectGroups;
    //--------メソッド
    static MapObjectGroups(){
        // The key is the decimal type and number joined by an underscore, such as 3_2 for building
        // 2, and Get must build it the same way. Dictionary.Add throws on a repeated key, which
        // cannot happen here because each loop uses its own type and distinct numbers. An
        // exception in this static constructor would make the class unusable.
        mapObjectGroups = new Dictionary<string, MapObjectGroup>();
        
        //--地面
        int type = 1;   //type
        // Ground groups pass exactly the MapObjectGroup parameter defaults: one direction, name
        // 23, note 88, grade 0, not catchable, area 0, event route 255 and no power, coin or
        // prayer. With GROUND_NUM 16 this adds groups 1_1 to 1_15.
        for(int i=1; i<GROUND_NUM; i++){
            mapObjectGroups.Add(type+"_"+i, new MapObjectGroup((byte)type, (byte)i, 23, 88, 1, 0, false, 0, 255, 0, 0, 0));
        }
        //--階段
        type = 2;
        // Stairs differ from ground only in having four directions. Each stair group's mos array
        // therefore has slots 0 to 3, and a MapObject of type 2 may use those directions.
        for(int i=1; i<STEP_NUM; i++){
            byte dn = 4;
            mapObjectGroups.Add(type+"_"+i, new MapObjectGroup((byte)type, (byte)i, 23, 88, dn, 0, false, 0, 255, 0, 0, 0));
        }
        //--建物
        type = 3;
        // Every building number restarts from the locals below, and the else-if chain then
        // overrides them for listed numbers. Numbers with no branch (1, 10 to 12, 26, 30, 32, 33,
        // 42, 43 and 45) keep grade 2, two directions, no catch, AREA_INSIDE, event route 255,
        // zero power, coin and prayer, name 23 and note 88.
        for(int i=1; i<BUILDING_NUM; i++){
            byte dn = 2;
            // Four directions go to 15, 16, 18, 19 and 38 to 41, and all other buildings get two.
            // Building 1, for example, accepts MapObject directions 0 and 1 only.
            if(i == 15 || i == 16 
                || i == 18 || i == 19
                || (38<=i && i<=41)){
                dn = 4;
            }
            byte grade = 2;
            // Grade 0 for 4 to 9 matches what their branch below sets again. For any branched
            // number, the branch's grade, not this one, is the value stored.
            if(4<=i && i<=9){
                grade = 0;
            }

            bool isCatch = false;
            byte areaType = MapObjectGroups.AREA_INSIDE;
            byte eventRouteType = 255;
            double power = 0;
            double addCoin = 0;
            double addPrayer = 0;
            int nameIndex = 23; //名前indexnumber
            int noteIndex = 88;
            // Branch values decide the group's derived types. GetMaterialType returns 0 only for 4
            // to 9, 22, 31 and 37, the numbers whose addCoin of 1 beats addPrayer. GetPowerType
            // returns 1 only for 13, 14, 18 to 21, 27 to 29 and 36, where power exceeds both other
            // amounts. For building 2, power 0.25 is below addPrayer 1, so its power type is 0 and
            // its material type is 1.
            if(i == 2){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT2;
                eventRouteType = 0;
                grade = 4;
                power = 0.25;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 68;
            } else if(i == 3){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                grade = 4;
                power = 0.25;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 69;
            } else if(4<=i && i<=9){
                isCatch = true;
                areaType = MapObjectGroups.AREA_ELSE;
                eventRouteType = 0;
                
                grade = 0;
                power = 0.25;
                addCoin = 1;
                addPrayer = 0;
                nameIndex = 24;
            } else if(i == 13){
                isCatch = false;
                areaType = MapObjectGroups.AREA_INSIDE;
                eventRouteType = 255;
                
                grade = 3;
                power = 1;
                addCoin = 0;
                addPrayer = 0.1;
                nameIndex = 33;
            } else if(i == 14){
                isCatch = false;
                areaType = MapObjectGroups.AREA_INSIDE;
                eventRouteType = 255;
                
                grade = 4;
                power = 1;
                addCoin = 0;
                addPrayer = 0.25;
                nameIndex = 34;
            } else if(i == 15){
                isCatch = true;
                areaType = MapObjectGroups.AREA_AROUND;
                eventRouteType = 0;
                
                grade = 2;
                power = 0;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 70;
            } else if(i == 16){
                isCatch = true;
                areaType = MapObjectGroups.AREA_AROUND;
                eventRouteType = 0;
                
                grade = 2;
                power = 0;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 71;
            } else if(i == 17){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                
                grade = 3;
                power = 0.15;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 72;
            } else if(i == 18){
                isCatch = false;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 255;
                
                grade = 2;
                power = 1;
                addCoin = 0;
                addPrayer = 0.1;
                nameIndex = 95;
            } else if(i == 19){
                isCatch = false;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 255;
                
                grade = 2;
                power = 1;
                addCoin = 0;
                addPrayer = 0.1;
                nameIndex = 96;
            } else if(i == 20){
                isCatch = false;
                areaType = MapObjectGroups.AREA_AROUND;
                eventRouteType = 255;
                
                grade = 2;
                power = 1;
                addCoin = 0;
                addPrayer = 0.1;
                nameIndex = 97;
            } else if(i == 21){
                isCatch = false;
                areaType = MapObjectGroups.AREA_AROUND;
                eventRouteType = 255;
                
                grade = 2;
                power = 1;
                addCoin = 0;
                addPrayer = 0.1;
                nameIndex = 98;
            } else if(i == 22){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT2;
                eventRouteType = 0;
                
                grade = 4;
                power = 0;
                addCoin = 1;
                addPrayer = 0;
                nameIndex = 74;
            } else if(i == 23){
                isCatch = true;
                areaType = MapObjectGroups.AREA_AROUND;
                eventRouteType = 0;
                
                grade = 2;
                power = 0;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 99;
            } else if(i == 24){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                
                grade = 2;
                power = 0;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 100;
            } else if(i == 25){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 1;
                
                grade = 2;
                power = 0;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 75;
            } else if(i == 27){
                isCatch = false;
                areaType = MapObjectGroups.AREA_INSIDE;
                eventRouteType = 255;
                
                grade = 3;
                power = 1.5;
                addCoin = 0;
                addPrayer = 0.15000000000000002;
                nameIndex = 76;
            } else if(i == 28){
                isCatch = false;
                areaType = MapObjectGroups.AREA_INSIDE;
                eventRouteType = 255;
                
                grade = 4;
                power = 1.5;
                addCoin = 0;
                addPrayer = 0.375;
                nameIndex = 84;
            } else if(i == 29){
                isCatch = true;
                areaType = MapObjectGroups.AREA_AROUND;
                eventRouteType = 0;
                
                grade = 4;
                power = 1;
                addCoin = 0;
                addPrayer = 0.25;
                nameIndex = 78;
            } else if(i == 31){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                
                grade = 3;
                power = 0;
                addCoin = 1;
                addPrayer = 0;
                nameIndex = 79;
            } else if(i == 34){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                
                grade = 2;
                power = 0.1;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 80;
            } else if(i == 35){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                
                grade = 3;
                power = 0.15;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 81;
            } else if(i == 36){
                isCatch = false;
                areaType = MapObjectGroups.AREA_INSIDE;
                eventRouteType = 255;
                
                grade = 3;
                power = 1.5;
                addCoin = 0;
                addPrayer = 0.15000000000000002;
                nameIndex = 77;
            } else if(i == 37){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 1;
                
                grade = 3;
                power = 0;
                addCoin = 1;
                addPrayer = 0;
                nameIndex = 83;
            } else if(i == 38){
                isCatch = false;
                areaType = MapObjectGroups.AREA_ELSE;
                eventRouteType = 0;
                
                grade = 0;
                power = 0;
                addCoin = 0;
                addPrayer = 0;
                nameIndex = 283;
                noteIndex = 288;
            } else if(i == 39){
                isCatch = false;
                areaType = MapObjectGroups.AREA_ELSE;
                eventRouteType = 0;
                
                grade = 0;
                power = 0;
                addCoin = 0;
                addPrayer = 0;
                nameIndex = 284;
                noteIndex = 288;
            } else if(i == 40){
                isCatch = false;
                areaType = MapObjectGroups.AREA_ELSE;
                eventRouteType = 0;
                
                grade = 0;
                power = 0;
                addCoin = 0;
                addPrayer = 0;
                nameIndex = 285;
                noteIndex = 288;
            } else if(i == 41){
                isCatch = false;
                areaType = MapObjectGroups.AREA_ELSE;
                eventRouteType = 0;
                
                grade = 0;
                power = 0;
                addCoin = 0;
                addPrayer = 0;
                nameIndex = 286;
                noteIndex = 288;
            } else if(i == 44){
                isCatch = true;
                areaType = MapObjectGroups.AREA_FRONT;
                eventRouteType = 0;
                
                grade = 3;
                power = 0.15;
                addCoin = 0;
                addPrayer = 1;
                nameIndex = 73;
            }
            // Every building is added through this one call after its values are settled, so a
            // number with no branch still gets an entry.
            mapObjectGroups.Add(type+"_"+i ,new MapObjectGroup((byte)type, (byte)i, nameIndex, noteIndex, dn, grade, isCatch, areaType, eventRouteType, power, addCoin, addPrayer));
        }
        //--木
        type = 4;
        // Trees all use one direction and grade 1, and they are the only groups built with that
        // grade. Listed numbers change only the name index and share note 101; the rest keep name
        // 23 and note 88. The local named direction is passed as the direction count.
        for(int i=1; i<TREE_NUM; i++){
            int nameIndex = 23; //名前indexnumber
            int noteIndex = 88;
            byte direction = 1;
            byte grade = 1;
            if(i == 1){    //梅
                nameIndex = 103;
                noteIndex = 101;
            } else if(i == 2){     //榊
                nameIndex = 106;
                noteIndex = 101;
            } else if(i == 5){     //昆布
                nameIndex = 107;
                noteIndex = 101;
            } else if(i == 6){     //竹
                nameIndex = 108;
                noteIndex = 101;
            } else if(i == 7){     //笹
                nameIndex = 109;
                noteIndex = 101;
            } else if(i == 17){     //ブルーベリー
                nameIndex = 114;
                noteIndex = 101;
            } else if(i == 18){     //ラベンダー
                nameIndex = 115;
                noteIndex = 101;
            } else if(i == 19){     //リスラダム
                nameIndex = 116;
                noteIndex = 101;
            } else if(i == 20){     //わらちゃ
                nameIndex = 117;
                noteIndex = 101;
            } else if(i == 21){     //百合
                nameIndex = 118;
                noteIndex = 101;
            } else if(i == 27){     //蓮
                nameIndex = 110;
                noteIndex = 101;
            } else if(i == 28){     //葵
                nameIndex = 102;
                noteIndex = 101;
            } else if(i == 29){     //蘭
                nameIndex = 111;
                noteIndex = 101;
            } else if(i == 31){     //椿
                nameIndex = 104;
                noteIndex = 101;
            } else if(i == 32){     //桜
                nameIndex = 105;
                noteIndex = 101;
            } else if(i == 33){     //牡丹
                nameIndex = 112;
                noteIndex = 101;
            } else if(i == 34){     //菊
                nameIndex = 113;
                noteIndex = 101;
            }
            mapObjectGroups.Add(type+"_"+i, new MapObjectGroup((byte)type, (byte)i, nameIndex, noteIndex, direction, grade, false, 0, 255, 0, 0, 0));
        }
        //--人
        type = 5;
        // People get four directions and grade 0, except number 6, which has one. Numbers 1 to 8
        // set only a name, while 13 to 19 also carry their own note index; 9 to 12 keep name 23
        // and note 88.
        for(int i=1; i<CHARA_NUM; i++){
            int nameIndex = 23; //名前indexnumber
            int noteIndex = 88;
            byte direction = 4;
            if(i == 1){    //かたり
                nameIndex = 25;
            } else if(i == 2){     //星得
                nameIndex = 26;
            } else if(i == 3){     //桐理
                nameIndex = 27;
            } else if(i == 4){     //切和
                nameIndex = 32;
            } else if(i == 5){     //胡涅綺
                nameIndex = 136;
            } else if(i == 6){     //磨織
                nameIndex = 137;
                direction = 1;
            }  else if(i == 7){     //呼鐘
                nameIndex = 138;
            } else if(i == 8){     //鳴風
                nameIndex = 292;
            } else if(i == 13){     //手鞠
                nameIndex = 28;
                noteIndex = 89;
            } else if(i == 14){     //鈴緒
                nameIndex = 29;
                noteIndex = 90;
            } else if(i == 15){     //穂菜
                nameIndex = 31;
                noteIndex = 91;
            } else if(i == 16){     //実麻
                nameIndex = 30;
                noteIndex = 92;
            } else if(i == 17){     //万代
                nameIndex = 35;
                noteIndex = 93;
            } else if(i == 18){     //梓
                nameIndex = 36;
                noteIndex = 94;
            } else if(i == 19){     //ぶーしー
                nameIndex = 317;
                noteIndex = 318;
            }
            mapObjectGroups.Add(type+"_"+i, new MapObjectGroup((byte)type, (byte)i, nameIndex, noteIndex, direction, 0, false, 0, 255, 0, 0, 0));
        }
        //--その他
        type = 6;
        // Other objects default to four directions, which numbers 1 and 2 set again. Numbers 3 and
        // 4 get 40 and 32 slots in mos, and 5 to 10 get one, so a MapObject of type 6 needs a
        // direction below its group's count.
        for(int i=1; i<ETC_NUM; i++){
            int nameIndex = 23; //名前indexnumber
            int noteIndex = 88;
            byte direction = 4;
            // Numbers 1, 2 and 6 are the ones MapObject.isEnter, isWaterSrc and isSanpo test.
            if(i == 1){    //鬼瓦
                direction = 4;
                nameIndex = 119;
                noteIndex = 120;
            } else if(i == 2){     //べんち
                direction = 4;
                nameIndex = 123;
                noteIndex = 124;
            } else if(i == 3){     //小銭箱
                direction = 40;
            } else if(i == 4){     //弓矢
                direction = 32;
            } else if(i == 5){     //盾
                direction = 1;
            } else if(i == 6){     //転倒注意
                direction = 1;
                nameIndex = 121;
                noteIndex = 122;
            } else if(7 <= i && i <= 10){     //鈴(x4)
                direction = 1;
            }
            mapObjectGroups.Add(type+"_"+i, new MapObjectGroup((byte)type, (byte)i, nameIndex, noteIndex, direction, 0, false, 0, 255, 0, 0, 0));
        }
    }
    //--------他クラスメソッド
    public static MapObjectGroup Get(int type, int number){
        // Returns the single shared instance, so every MapObject with the same type and number
        // writes into the same mos array. A pair outside the registered ranges, such as Get(1, 16)
        // or Get(6, 0), makes the indexer throw KeyNotFoundException.
        return mapObjectGroups[type+"_"+number];
    }
}
}
