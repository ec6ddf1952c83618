/*
 * Keeps a static registry of floating labels (number readouts, speech-bubble icons, level-up and
 * max-up badges) and builds or reuses their child sprite objects. SetLabel is the entry point: it
 * takes an inactive label from the registry or creates and registers a new one, resets its scale
 * and colours, places it, fills in the sprites for its type, then attaches a pop-up action
 * followed by a reserved deletion action. Update then advances each active, unstopped label
 * through its own action once per frame, and Stop and Start toggle that pause. Init must supply
 * the Main reference before any label is set, because every prefab and sprite is read from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanreBex
{
    public sealed class LabelManager
    {
        /// <summary>
        /// Registry of all labels, keyed by the index that AddLabel hands out. SetLabel reuses any
        /// entry whose isActive is false instead of creating a new one, so the dictionary holds
        /// hidden, inactive labels as well as visible ones.
        /// </summary>
        public static Dictionary<int, Label> labels = new Dictionary<int, Label>();
        /// <summary>
        /// Next key for AddLabel. It only grows, except that DeleteAll resets it to zero after
        /// clearing the dictionary; DeleteLabel leaves gaps in the key sequence.
        /// </summary>
        public static int labelsIndex = 0;
        public const float LABEL_Z = 0.001f;        // ラベルの高さ
        public const int PLATE_OFFSET = 2;          // 共有吹き出しアイコン用オフセット値(rscSpritesから始まるインデックスの値)
        public const int EMOTION_OFFSET = 24;       // 喜怒哀楽アイコン用オフセット値(rscSpritesから始まるインデックスの値)
        public const int HOE_OFFSET = 80;           // 小槌アイコン用オフセット値(rscSpritesから始まるインデックスの値)
        public const int LEVELUP_OFFSET = 61;       // levelUpアイコン用オフセット値(rscSpritesから始まるインデックスの値)
        public const int MAXUP_OFFSET = 65;         // maxUPアイコン用オフセット値(rscSpritesから始まるインデックスの値)

        // マスターラベルタイプ
        public const int TYPE_GET_COIN = 1;    // コイン
        public const int TYPE_GET_PRAYER = 2;   // お祈り
        public const int TYPE_EMOTION = 3;      // 喜怒哀楽
        public const int TYPE_LEVELUP = 4;      // levelUp
        public const int TYPE_MAXUP = 5;        // maxUP
        public const int TYPE_POWER = 6;        // power
        public const int TYPE_COUNTDOWN = 7;    // カウントダウン
        public const int TYPE_HOE = 8;          // 小槌

        // 喜怒哀楽アイコンタイプ      
        public const int EMOTION_DANGO = 0;
        public const int EMOTION_TEA = 1;
        public const int EMOTION_SENSU = 2;
        public const int EMOTION_HAIKU = 3;
        public const int EMOTION_OCARINA = 4;
        public const int EMOTION_COIN = 5;
        public const int EMOTION_PRAYER = 6;
        /// <summary>
        /// The three omikuji values share a single icon height in SetLabelEmotion.
        /// </summary>
        public const int EMOTION_OMIKUJI_0 = 7;
        public const int EMOTION_OMIKUJI_1 = 8;
        public const int EMOTION_OMIKUJI_2 = 9;

        /// <summary>
        /// Set by Init. SetLabelNumber and the icon setters read numberPrefab, iconPrefab and
        /// rscSprites from it, so Init has to run before the first SetLabel.
        /// </summary>
        public static Main main = null;                    // Mainクラスの参照
        // ①初期化処理
        public static void Init(Main main)
        {
            LabelManager.main = main;                    // Mainクラスの参照
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key. The counter is advanced after each add, so
        /// keys do not repeat until DeleteAll clears the dictionary and resets the counter
        /// together. The key is stored in li so that DeleteLabel can find the entry again.
        /// </summary>
        public static void AddLabel(Label l)
        {
            labels.Add(labelsIndex, l);     // ラベルをラベル辞書に登録
            l.li = labelsIndex;             // ラベルのインデックスをラベルに持たせる
            labelsIndex++;
        }

        /// <summary>
        /// Destroys the digit sprites, the icon, the plate and the root object, nulls the
        /// references, and removes the entry by its li key. The numbers list is dereferenced
        /// without a check, so the label must still have it. Unity's Object.Destroy takes effect at
        /// the end of the frame, not immediately.
        /// </summary>
        public static void DeleteLabel(Label l)
        {
            foreach (GameObject num in l.numbers)
            {
                Object.Destroy(num);    // 数字画像ゲームオブジェクトの削除
            }
            l.numbers.Clear();
            l.numbers = null;

            Object.Destroy(l.icon); // アイコン画像ゲームオブジェクトの削除
            l.icon = null;

            Object.Destroy(l.plate);    // 吹き出し画像ゲームオブジェクトの削除
            l.plate = null;
            Object.Destroy(l.go);       // ラベル本体の削除

            l.actions = null;
            labels.Remove(l.li);        // ラベル辞書から、消したラベルを削除

        }

        /// <summary>
        /// Does the same teardown as DeleteLabel for every entry. The dictionary is cleared once
        /// after the loop rather than per label, so the foreach never sees the collection change,
        /// and key numbering starts again from zero.
        /// </summary>
        public static void DeleteAll()
        {
            foreach (Label l in labels.Values)
            {
                foreach (GameObject num in l.numbers)
                {
                    Object.Destroy(num);    // 数字画像ゲームオブジェクトの削除
                }
                l.numbers.Clear();
                l.numbers = null;

                Object.Destroy(l.icon); // アイコン画像ゲームオブジェクトの削除
                l.icon = null;

                Object.Destroy(l.plate);    // 吹き出し画像ゲームオブジェクトの削除
                l.plate = null;
                Object.Destroy(l.go);       // ラベル本体の削除

                l.actions = null;
            }
            labels.Clear();
            labelsIndex = 0;

        }


        /// <summary>
        /// Only the stored gamePos is shifted, by the offset that MapToGame returns for (x, y, z).
        /// The root transform is not moved here, unlike in SetLabelPos.
        /// </summary>
        public static void MoveAll(int x, int y, int z)
        {
            foreach (Label l in labels.Values)
            {
                l.gamePos += Main.MapToGame(x, y, z);
            }
        }



        // アクションを実行
        public static void UpdateLabel(Label l, float dtime, Main main)
        {
            // Inactive labels waiting for reuse and labels paused by Stop are both skipped.
            if (l.isActive == false || l.isStop == true)
            {
                return;
            }

            // マスター・アクションを実行
            l.action(dtime, main);
        }

        /// <summary>
        /// Time.time of the last Update run. It starts at -1, which Time.time never equals, so the
        /// first call always runs.
        /// </summary>
        static float updatedTime = -1f;

        // ②更新処理（常に実行）
        // アクションを実行
        public static void Update(float dtime, Main main)
        {
            // Several windows call this each frame; labels move one step a frame.
            if (updatedTime == Time.time) return;
            updatedTime = Time.time;

            foreach (Label l in labels.Values)
            {
                UpdateLabel(l, dtime, main);
            }
        }

        /// <summary>
        /// Pauses every registered label by setting isStop, and UpdateLabel skips those labels
        /// until Start clears the flag. Active state and positions are left unchanged.
        /// </summary>
        public static void Stop()
        {
            foreach (Label l in labels.Values)
            {
                Stop(l);
            }
        }

        public static void Stop(Label l)
        {
            l.isStop = true;
        }

        public static void Start()
        {
            foreach (Label l in labels.Values)
            {
                Start(l);
            }
        }

        public static void Start(Label l)
        {
            l.isStop = false;
        }



        /// <summary>
        /// Resets a label before it is reused. The root is scaled to 0.1 on each axis, and each
        /// child sprite is set back to opaque white and hidden. The type setters called afterwards
        /// re-enable only the children they need, so leftovers from the label's previous type stay
        /// hidden.
        /// </summary>
        public static void InitLabelScaleAlpha(Label label)
        {
            label.go.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            for (int i = 0; i < label.numbers.Count; i++)
            {
                label.numbers[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                label.numbers[i].SetActive(false);
            }
            if (label.icon != null)
            {
                label.icon.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                label.icon.SetActive(false);
            }
            if (label.plate != null)
            {
                label.plate.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                label.plate.SetActive(false);
            }
        }

        // 座標の設定
        public static void SetLabelPos(Label label, Vector3 gamePos)
        {
            label.gamePos = gamePos;
            // The z from the conversion is overwritten with LABEL_Z, so every label sits at the
            // same depth whatever its game z.
            Vector3 worldPos = Main.GameToWorld(gamePos.x, gamePos.y, gamePos.z, 6, 0);
            worldPos.z = LABEL_Z;
            label.go.transform.position = worldPos;
        }

        // 数値画像の位置設定
        public static void SetLabelNumber(Label label, int labelType, double number)
        {
            // Draws the absolute value as digit sprites centred on the label, with a minus sprite
            // on the left for negatives. Digits are collected ones-first, and the total width
            // counts 0.75 for a 1 and 1.25 for anything else. For example, 105 gives the list
            // [5,0,1] and a width of 1.25+1.25+0.75=3.25.
            label.go.SetActive(true);

            bool isMinus = false;
            if (number < 0)
            {
                isMinus = true;
                // From here on only the magnitude is used; the sign is drawn later as its own
                // sprite.
                number *= -1;
            }

            float numWidthSum = 0f;
            List<int> numList = new List<int>();        // 数字リスト（1の位から順に数値を入れる）
            // Zero and fractions below 1 need their own branch because the digit loop runs only
            // while the value is at least 1 and would otherwise produce no digits.
            if (number < 1)
            {
                numList.Add(0);
                numWidthSum = 1.25f;            // 0の画像幅は1.25
            }
            else
            {
                double susu = number;       // 除算
                double digit = 0;           // 桁
                // Fractions are dropped: each step subtracts the remainder before dividing, and
                // the loop stops once the value falls below 1. For 42.7: 42.7 % 10 casts to 2,
                // (42.7-2)/10 = 4.07; then 4, (4.07-4)/10 = 0.007, and the loop ends with [2,4].
                while (susu >= 1)
                {
                    // 一の桁から一桁ずつ切り出し、切り出した数値をリストに入れる
                    int amari = (int)(susu % 10);       // 一の桁の数値
                    numList.Add(amari);
                    // 画像の幅を足していく（1以外は1.25、1は0.75）
                    numWidthSum += (amari == 1) ? 0.75f : 1.25f;
                    susu = (susu - amari) / 10;         // 次の桁に進む
                    digit++;
                }
            }

            if (isMinus == true)
            {
                // The minus sign is added last, so it is placed leftmost.
                numList.Add(10);    // 一の位と同様にリストに入力、10はマイナス記号
                numWidthSum += 1.25f;       // マイナスの画像幅は1.25
            }

            // The sprite name is "numL" plus offset plus digit. Coin, prayer and power use sets
            // starting at 11, 22 and 33, and any other type uses 0. For example, a coin digit 7
            // looks up "numL18".
            string key = "numL";
            int offset = 0;
            if (labelType == TYPE_GET_COIN)
            {
                offset = 11;
            }
            else if (labelType == TYPE_GET_PRAYER)
            {
                offset = 22;
            }
            else if (labelType == TYPE_POWER)
            {
                offset = 33;
            }
            // Placement walks right to left from half the total width, and each sprite's x is the
            // running start minus that sprite's width. For 105 (start 1.625): 5 goes at 0.375, 0
            // at -0.875, and 1 at -1.625.
            float startPosX = numWidthSum / 2;

            // 桁数分数字画像を生成（マイナスがある場合は＋１）
            for (int i = 0; i < numList.Count; i++)
            {
                GameObject numObj;
                int numState = numList[i];
                // 不足している数字画像は生成し、既存のものは再利用する
                if (i >= label.numbers.Count)
                {
                    // Digit objects are pooled on the label: only missing ones are instantiated.
                    // They are parented with worldPositionStays false, so the localPosition set
                    // below is relative to the label root.
                    numObj = Object.Instantiate(main.numberPrefab);
                    numObj.transform.SetParent(label.go.transform, false);
                    label.numbers.Add(numObj);
                }
                else
                {
                    numObj = label.numbers[i];
                }
                numObj.SetActive(true);
                numObj.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + (offset + numState)];
                startPosX -= (numState == 1) ? 0.75f : 1.25f;   // 1の画像幅は0.75

                numObj.transform.localPosition = new Vector3(startPosX, 0, -LABEL_Z);
            }
            // Pooled digits left over from a longer earlier value are hidden, not destroyed.
            if (numList.Count < label.numbers.Count)
            {
                for (int i = numList.Count; i < label.numbers.Count; i++)
                {
                    label.numbers[i].SetActive(false);
                }
            }
            // Only coin and prayer get an icon, "mainicon0" or "mainicon1", placed 1.75 above the
            // digits. Power and all other types hide any icon left from an earlier use.
            if (labelType == TYPE_GET_COIN || labelType == TYPE_GET_PRAYER)
            {
                key = "mainicon";
                offset = (labelType == TYPE_GET_COIN) ? 0 : 1;            // コインアイコンは0、お祈りアイコンは1
                if (label.icon == null)
                {
                    label.icon = Object.Instantiate(main.iconPrefab);
                    label.icon.transform.SetParent(label.go.transform, false);
                }

                label.icon.SetActive(true);
                label.icon.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

                label.icon.transform.localPosition = new Vector3(0.0f, 1.75f, -LABEL_Z);
            }
            else
            {
                // アイコンを消す
                if (label.icon != null)
                {
                    label.icon.SetActive(false);
                }
            }

        }

        // 吹き出しと表情アイコンの位置設定
        public static void SetLabelEmotion(Label label, int labelType, int number)
        {
            // Builds a bubble from the shared plate sprite (mainicon plus PLATE_OFFSET) and an
            // emotion icon (mainicon plus EMOTION_OFFSET plus number); for example, EMOTION_COIN
            // looks up "mainicon29". The plate gets a small positive local z, and the icon gets
            // zero.
            label.go.SetActive(true);

            string key = "mainicon";
            int offset = PLATE_OFFSET;        // 共通吹き出し画像の番号を管理する

            // 共通吹き出し画像
            if (label.plate == null)
            {
                label.plate = Object.Instantiate(main.iconPrefab);
                label.plate.transform.SetParent(label.go.transform, false);
            }

            label.plate.SetActive(true);
            label.plate.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            label.plate.transform.localPosition = new Vector3(0.0f, 0.0f, LABEL_Z * 0.1f);

            // 表情アイコン画像
            offset = EMOTION_OFFSET + number;     // 表情アイコン画像の番号を管理する
            if (label.icon == null)
            {
                label.icon = Object.Instantiate(main.iconPrefab);
                label.icon.transform.SetParent(label.go.transform, false);
            }

            label.icon.SetActive(true);
            label.icon.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            // 座標の設定
            float iconPos_y = 0.30f;
            // The icon height depends on the emotion: coin 0.45, prayer 0.40, the three omikuji
            // 0.32, and all others 0.30.
            if (number == EMOTION_COIN)
            {
                iconPos_y = 0.45f;
            }
            else if (number == EMOTION_PRAYER)
            {
                iconPos_y = 0.40f;
            }
            else if (number == EMOTION_OMIKUJI_0 || number == EMOTION_OMIKUJI_1 || number == EMOTION_OMIKUJI_2)
            {
                iconPos_y = 0.32f;
            }
            label.icon.transform.localPosition = new Vector3(0.0f, iconPos_y, 0.0f);

        }

        // 吹き出しと残り時間アイコンの位置設定
        public static void SetLabelCountdown(Label label, int number)
        {
            // Uses the same plate as the emotion bubble. The icon is a digit sprite whose index is
            // the number itself, with no offset and no split into digits, so exactly one sprite is
            // drawn.
            label.go.SetActive(true);

            string key = "mainicon";
            int offset = PLATE_OFFSET;     // 共通吹き出し画像の番号を管理する

            // 共通吹き出し画像
            if (label.plate == null)
            {
                label.plate = Object.Instantiate(main.iconPrefab);
                label.plate.transform.SetParent(label.go.transform, false);
            }

            label.plate.SetActive(true);
            label.plate.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            label.plate.transform.localPosition = new Vector3(0.0f, 0.0f, LABEL_Z * 0.1f);

            // 残り時間アイコン画像
            key = "numL";
            offset = number;     // 数字の番号を管理する
            if (label.icon == null)
            {
                label.icon = Object.Instantiate(main.iconPrefab);
                label.icon.transform.SetParent(label.go.transform, false);
            }

            label.icon.SetActive(true);
            label.icon.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            // 座標の設定
            float iconPos_x = (number == 1) ? -0.375f : -0.583f; // 1とそれ以外で数値の幅が異なる
            float iconPos_y = 0.25f;
            label.icon.transform.localPosition = new Vector3(iconPos_x, iconPos_y, 0.0f);

        }

        // 吹き出しと小槌アイコンの位置設定
        public static void SetLabelHoe(Label label)
        {
            // Plate plus the HOE_OFFSET icon placed 0.40 above the root; no number is involved.
            label.go.SetActive(true);

            string key = "mainicon";
            int offset = PLATE_OFFSET;        // 共通吹き出し画像の番号を管理する

            // 共通吹き出し画像
            if (label.plate == null)
            {
                label.plate = Object.Instantiate(main.iconPrefab);
                label.plate.transform.SetParent(label.go.transform, false);
            }

            label.plate.SetActive(true);
            label.plate.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            label.plate.transform.localPosition = new Vector3(0.0f, 0.0f, LABEL_Z * 0.1f);

            // 小槌アイコン画像
            offset = HOE_OFFSET;     // 小槌アイコン画像の番号を管理する
            if (label.icon == null)
            {
                label.icon = Object.Instantiate(main.iconPrefab);
                label.icon.transform.SetParent(label.go.transform, false);
            }

            label.icon.SetActive(true);
            label.icon.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            float iconPos_y = 0.40f;
            label.icon.transform.localPosition = new Vector3(0.0f, iconPos_y, 0.0f);

        }
        
        // levelUpアイコンの位置設定
        public static void SetLabelLevelUP(Label label, int labelType)
        {
            // Shows only the icon, with no plate, 0.30 above the root. SetLabelMaxUP is the same
            // apart from using MAXUP_OFFSET.
            label.go.SetActive(true);

            string key = "mainicon";
            int offset = LEVELUP_OFFSET;     // levelUpアイコンの番号を管理する

            // levelUpアイコン画像
            if (label.icon == null)
            {
                label.icon = Object.Instantiate(main.iconPrefab);
                label.icon.transform.SetParent(label.go.transform, false);
            }

            label.icon.SetActive(true);
            label.icon.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            // 座標の設定
            float iconPos_x = 0.0f;
            float iconPos_y = 0.30f;
            label.icon.transform.localPosition = new Vector3(iconPos_x, iconPos_y, 0.0f);
        }

        // maxUPアイコンの位置設定
        public static void SetLabelMaxUP(Label label, int labelType)
        {
            label.go.SetActive(true);

            string key = "mainicon";
            int offset = MAXUP_OFFSET;     // maxUPアイコンの番号を管理する

            // maxUPアイコン画像
            if (label.icon == null)
            {
                label.icon = Object.Instantiate(main.iconPrefab);
                label.icon.transform.SetParent(label.go.transform, false);
            }

            label.icon.SetActive(true);
            label.icon.GetComponent<SpriteRenderer>().sprite = main.rscSprites[key + offset];

            // 座標の設定
            float iconPos_x = 0.0f;
            float iconPos_y = 0.30f;
            label.icon.transform.localPosition = new Vector3(iconPos_x, iconPos_y, 0.0f);
        }

        // ラベルのアクション設定
        public static void SetLabelAction(Label label, int labelType)
        {
            // 動かす必要がない種別の場合何もしない
            if (labelType != TYPE_GET_COIN && labelType != TYPE_GET_PRAYER && labelType != TYPE_EMOTION &&
                labelType != TYPE_LEVELUP && labelType != TYPE_MAXUP && labelType != TYPE_POWER &&
                labelType != TYPE_COUNTDOWN && labelType != TYPE_HOE)
            {
                // Any type outside the eight listed constants returns here without actions, so
                // such a label stays still.
                return;
            }
            // A reused label keeps its action array. Set then installs the pop-up as the current
            // action, and Reserve queues ACTION_DELETED with float.MaxValue as its time argument.
            if (label.actions == null)
            {
                label.actions = new LabelAction[LabelAction.ACTION_LIST_LEN];
            }

            // 拡大
            LabelAction.Set(label, LabelAction.ACTION_POPUP, 1f, Vector3.zero);

            // 常時
            LabelAction.Reserve(-1, label, LabelAction.ACTION_DELETED, float.MaxValue, Vector3.zero);
        }

        // ラベルのセット（numberに初期値設定（double型！）、labelTypeが1のときにデータとして取得したcoin増加数値を渡す）
        public static void SetLabel(Vector3 gamePos, int labelType, double number = 0)
        {
            // Picks the first inactive label met while enumerating the dictionary, or creates and
            // registers a new one. The number is a double so that large coin gains fit; the
            // emotion and countdown types cast it to int, dropping any fraction.
            Label l = null;                            // ラベルマネージャーのラベル変数

            //①ラベルの作成・情報設定
            // 座標とアクション以外を設定する
            foreach (Label label in labels.Values)
            {
                if (label.isActive == false)
                {
                    l = label;
                    l.isActive = true;
                    break;
                }
            }
            if (l == null)
            {
                l = new Label(labelType);   // ラベルクラスのインスタンスを生成（ゲームオブジェクトの生成）
                AddLabel(l);                // ラベルマネージャーのラベル辞書Dictionary<int, Label>に登録
            }


            // The order matters: the reset hides leftover children and shrinks the root before the
            // type setter re-shows what it needs, and the action is attached last so it starts
            // from this prepared state.
            InitLabelScaleAlpha(l);                 // 大きさ、アルファを初期化
            SetLabelPos(l, gamePos);            // 座標を設定

            // ラベル種別ごとのアイコンを出力
            // 数字（数値の増加や現在の値）
            if (labelType == TYPE_GET_COIN || labelType == TYPE_GET_PRAYER
                || labelType == TYPE_POWER)
            {
                SetLabelNumber(l, labelType, number);
            }
            else if (labelType == TYPE_EMOTION)
            {
                int emotonType = (int)number;     // 喜怒哀楽アイコンの種別
                SetLabelEmotion(l, labelType, emotonType);       // 喜怒哀楽アイコンの出力
            }
            else if (labelType == TYPE_LEVELUP)
            {
                SetLabelLevelUP(l, labelType);   // levelUpアイコンの出力
            }
            else if (labelType == TYPE_MAXUP)
            {
                SetLabelMaxUP(l, labelType);   // maxUPアイコンの出力
            }
            else if (labelType == TYPE_COUNTDOWN)
            {
                int countdown = (int)number;     // 残り時間
                SetLabelCountdown(l, countdown); // 残り時間アイコンの出力
            }
            else if (labelType == TYPE_HOE)
            {
                SetLabelHoe(l); // 小槌アイコンの出力
            }
            //②ラベルのアクション設定
            SetLabelAction(l, labelType);                // ラベルのアクション設定

        }

    }
}
