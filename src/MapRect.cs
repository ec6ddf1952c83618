/*
 * Keeps one marker object per map cell, stored row by row, so cell (x, y) sits at index x + y *
 * X_SIZE. Init creates the markers; SetRectsZ moves them all to one layer and hides the marker on
 * any cell where main reports something present. SetRedRect turns an object's footprint red and
 * records those indices so ClearRedRect can restore the white sprite. Init must finish before any
 * other method runs, since they all use main, the sprites and the filled array.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UniRx.Async;

namespace LanreBex {
    public sealed class MapRect {
        public static GameObject[] rects = new GameObject[1024];
        public static bool currentRectDisp = true;
        static Main main = null;
        static Sprite spriteWhite = null;
        static Sprite spriteRed = null;

        static int redRectNum = 0;
        static int[] redRectIndexs = new int[16];

        /// <summary>
        /// Both sprites are awaited before any marker is made, and every marker starts inactive
        /// whatever currentRectDisp holds.
        /// </summary>
        public static async UniTask Init(Main main, int z) {
            MapRect.main = main;
            spriteWhite = await Addressables.LoadAssetAsync<Sprite>("rectWhite").Task;
            spriteRed = await Addressables.LoadAssetAsync<Sprite>("rectRed").Task;
            int index = 0;
            for(int y = 0; y < MapManager.Y_SIZE; y++) {
                for(int x = 0; x < MapManager.X_SIZE; x++) { 
                    var rect = GameObject.Instantiate(main.rectPrefab);
                    rect.transform.position = Main.MapToWorld(x, y, z, 2);
                    rect.SetActive(false);
                    rects[index] = rect;
                    index++;
                }
            }
        }

        public static void SetRectsZ(int z) {
            int index = 0;
            for(int y = 0; y < MapManager.Y_SIZE; y++) {
                for(int x = 0; x < MapManager.X_SIZE; x++) { 
                    rects[index].transform.position = Main.MapToWorld(x, y, z, 2);
                    if(main.isExist(x, y, z)) {
                        rects[index].GetComponent<Renderer>().enabled = false;
                    }
                    else {
                        rects[index].GetComponent<Renderer>().enabled = true;
                    }
                    index++;
                }
            }
        }

        public static void ChangeBaseZ(int add) {
            var baseZ = main.baseZ + add;
            // Only layers 0 to 29 are accepted; for example, baseZ 29 with add 1 gives 30, so the
            // call returns and nothing changes.
            if(baseZ < 0 || 30 <= baseZ) return;
            main.baseZ = baseZ;
            SetRectsZ(baseZ);
            // Red highlights are dropped after every accepted layer change.
            ClearRedRect();
        }

        public static void ChangeRectDisp(bool isDisp) {
            currentRectDisp = isDisp;
            foreach(var rect in rects) {
                // This toggles the whole object, separately from the renderer flag that SetRectsZ
                // sets.
                rect.SetActive(currentRectDisp);
            }
        }

        public static void SetRedRect(MapObject mo, int x, int y, int z) {
            if(mo == null) return;

            // The previous footprint is restored first, so only one red area exists at a time.
            ClearRedRect();

            for(int iy = 0; iy < mo.wy; iy++) {
                if(y + iy < 0 || MapManager.Y_SIZE <= y + iy) continue;
                for(int ix = 0; ix < mo.wx; ix++) {
                    // Cells outside the grid are skipped, so a footprint hanging over an edge is
                    // tinted only where it overlaps the map.
                    if(x + ix < 0 || MapManager.X_SIZE <= x + ix) continue;
                    
                    int index = (x + ix) + (y + iy) * MapManager.X_SIZE;
                    rects[index].GetComponent<SpriteRenderer>().sprite = spriteRed;

                    redRectIndexs[redRectNum] = index;
                    redRectNum++;
                }
            }
        }

        public static void ClearRedRect() {
            for(int i = 0; i < redRectNum; i++) {
                rects[redRectIndexs[i]].GetComponent<SpriteRenderer>().sprite = spriteWhite;
            }
            // Resetting the count lets the next SetRedRect reuse the index array from its start.
            redRectNum = 0;
        }
    }
}
