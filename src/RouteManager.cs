/*
 * Builds and reads per-cell movement fields for four route types, each with its own goal, so
 * walkers can look up which way to step at any cell. SetRoute floods breadth-first outward from a
 * goal, and each reached cell stores the direction leading back toward that goal. Steps (stairs)
 * are handled by moving one level up or down. GetDirection and isGoalPos are the read side, and
 * SetGoal stores the goal that a SetRoute call with no coordinates uses. Init must run before any
 * other call, since it allocates the arrays. Valid cells have x and y in 0..SIZE-1 and z in
 * 0..SIZE-2.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx.Async;

namespace LanreBex
{
    /// <summary>
    /// All fields are sbyte, so coordinates and directions must fit in -128..127.
    /// </summary>
    public struct PositionB
    {
        public sbyte x, y, z, direction;
        public PositionB(sbyte x, sbyte y, sbyte z, sbyte direction)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.direction = direction;
        }
    }
    public sealed class RouteManager
    {
        /// <summary>
        /// Cell values are 0..3 for a step direction, 250..253 for the goal cell (GOAL plus the
        /// arrival facing) and 255 for unreached. RESERVED is 254.
        /// </summary>
        public const byte NONE = 255;
        public const byte RESERVED = 254;
        public const byte GOAL = 250;
        public const byte GOAL0 = 250;
        public const byte GOAL1 = 251;
        public const byte GOAL2 = 252;
        public const byte GOAL3 = 253;
        public const int TYPE_NUM = 4;
        public const byte TYPE_ALL = 255;
        public const byte TYPE_SHRINE = 0;      //参拝者、境内者
        public const byte TYPE_ENTER = 1;       //門前町従業員
        public const byte TYPE_FREE = 2;        //その他全員
        public const byte TYPE_SANPO = 3;       //散歩
        /// <summary>
        /// There is one goal per type. SetGoal writes it, and both SetRoute with default arguments
        /// and isGoalPos read it.
        /// </summary>
        public static PositionB[] goals = new PositionB[TYPE_NUM];
        public static byte[][] routes = new byte[TYPE_NUM][];

        public static void Init()
        {
            for (int type = 0; type < TYPE_NUM; type++)
            {
                // The bounds checks keep z below SIZE-1, so the largest index is
                // SIZE*SIZE*(SIZE-1)-1. The 31 layers therefore hold every index as long as SIZE
                // is at most 32.
                routes[type] = new byte[MapManager.SIZE * MapManager.SIZE * 31];
                ClearRoute(type);
                goals[type] = new PositionB(0, 0, 0, 0);
            }
        }

        public static byte GetDirection(int type, int x, int y, int z)
        {
            // A negative type, such as a character with no route, reads as NONE, just like an
            // out-of-range cell.
            if (type < 0)
            {
                return NONE;
            }
            if (x < 0 || MapManager.SIZE <= x || y < 0 || MapManager.SIZE <= y || z < 0 || (MapManager.SIZE - 1) <= z)
            {
                return NONE;
            }
            return routes[type][x + y * MapManager.SIZE + z * MapManager.SIZE * MapManager.SIZE];
        }

        public static void ClearRoute(int type)
        {
            byte[] routes_ = routes[type];
            for (int i = 0; i < routes_.Length; i++)
            {
                routes_[i] = NONE;
            }
        }
        public static void SetRoute(int type, int x = -1, int y = -1, int z = -1, int direction = 0)
        {
            // When all three coordinates are left at -1, the stored goal for this type is used,
            // including its direction.
            if (x == -1 && y == -1 && z == -1)
            {
                x = goals[type].x;
                y = goals[type].y;
                z = goals[type].z;
                direction = goals[type].direction;
            }

            // If the coordinates are out of range, the method returns before ClearRoute, so the
            // previous field for this type is kept.
            if (x < 0 || MapManager.SIZE <= x || y < 0 || MapManager.SIZE <= y || z < 0 || (MapManager.SIZE - 1) <= z)
            {
                return;
            }
            ClearRoute(type);   //初期化
            byte[] routes_ = routes[type];
            int index = x + y * MapManager.SIZE + z * MapManager.SIZE * MapManager.SIZE;


            // The goal cell stores the facing opposite the given direction. For example, direction
            // 0 gives (0+2)&3 = 2 and so a value of 252.
            routes_[index] = (byte)(GOAL + ((direction + 2) & 3));
            MapChip mc;

            // This holds the z at which each of the four exits leaves the current cell. If the
            // chip below is a step facing d, leaving in direction d goes down one level.
            sbyte[] tmpSteppedZ = new sbyte[4];
            Queue<PositionB> positions = new Queue<PositionB>();

            positions.Enqueue(new PositionB((sbyte)x, (sbyte)y, (sbyte)z, (sbyte)direction));

            sbyte nx, ny, nz, nd;   //新座標
            while (positions.Count != 0)
            {
                PositionB pb = positions.Dequeue();

                tmpSteppedZ[0] = tmpSteppedZ[1] = tmpSteppedZ[2] = tmpSteppedZ[3] = pb.z;
                mc = MapManager.GetMapChip(pb.x, pb.y, pb.z - 1);
                if (mc != null)
                {
                    if (mc.isStep())
                    {
                        tmpSteppedZ[mc.mo.direction]--;
                    }
                }


                // Direction 0 is -X, 1 is -Y, 2 is +X and 3 is +Y, so the opposite of nd is always
                // (nd+2)&3.
                for (nd = 0; nd < 4; nd++)  //4方向
                {
                    nx = pb.x;
                    ny = pb.y;
                    nz = tmpSteppedZ[nd];
                    if (nd == 0)        //－X方向
                    {
                        nx = (sbyte)(pb.x - 1);
                    }
                    else if (nd == 1)   //－Y方向
                    {
                        ny = (sbyte)(pb.y - 1);
                    }
                    else if (nd == 2)   //＋X方向
                    {
                        nx = (sbyte)(pb.x + 1);
                    }
                    else if (nd == 3)   //＋Y方向
                    {
                        ny = (sbyte)(pb.y + 1);
                    }

                    if (nx < 0 || MapManager.SIZE <= nx || ny < 0 || MapManager.SIZE <= ny || nz < 0 || (MapManager.SIZE - 1) <= nz)
                    {
                        continue;
                    }

                    index = nx + ny * MapManager.SIZE + nz * MapManager.SIZE * MapManager.SIZE;
                    // Any cell that is already set is skipped, so each cell is written once, by
                    // the first and shortest-path visit. The goal cell is never overwritten.
                    if (routes_[index] != NONE)
                    {
                        continue;
                    }
                    if (!MapManager.isPassable(nx, ny, nz, (byte)nd, 2, true, false, true))
                    {
                        continue;
                    }

                    // When the neighbour is a step, the route records the cell one level above it
                    // instead. That cell gets its own bounds, visited and passability checks.
                    mc = MapManager.GetMapChip(nx, ny, nz);
                    if (mc != null)
                    {
                        if (mc.isStep())
                        {
                            nz++;
                            if ((MapManager.SIZE - 1) <= nz)
                            {
                                continue;
                            }
                            index = nx + ny * MapManager.SIZE + nz * MapManager.SIZE * MapManager.SIZE;
                            if (routes_[index] != NONE)
                            {
                                continue;
                            }
                            if (!MapManager.isPassable(nx, ny, nz, (byte)nd, 2, true, false, false))
                            {
                                continue;
                            }
                        }
                    }

                    // The stored value is the way back toward the cell it was reached from. For
                    // example, a cell reached by moving -X (nd 0) stores 2, which is +X.
                    routes_[index] = (byte)((nd + 2) & 3);
                    positions.Enqueue(new PositionB(nx, ny, nz, nd));
                }

            }
        }
        /// <summary>
        /// Only the stored goal changes; the field is rebuilt only when SetRoute is called.
        /// </summary>
        public static void SetGoal(int type, int x, int y, int z, int direction)
        {
            goals[type].x = (sbyte)x;
            goals[type].y = (sbyte)y;
            goals[type].z = (sbyte)z;
            goals[type].direction = (sbyte)direction;
        }

        /// <summary>
        /// ゴール地点かどうかを判定
        /// </summary>
        public static bool isGoalPos(int type, int x, int y, int z)
        {
            // x and y must match exactly, but z may be off by one. A goal at z 5 accepts z values
            // of 4, 5 and 6.
            return (
                (x == goals[type].x) &&
                (y == goals[type].y) &&
                ((goals[type].z - 1) <= z && z <= goals[type].z + 1)
                );
        }
    }
}
