/*
 * Runs the tutorial as a step number polled every frame. Init, which must be called before Update
 * because it stores the Main reference, reads the saved step from FlagManager and re-shows the
 * arrow for that step. Update then moves forward one step at a time when UI, mode or gene window
 * state matches. It shows messages and toggles four arrow objects on main, and records each new
 * step with FlagManager. Steps 0–1 form the first phase, 10–16 the second, and 100 ends the
 * tutorial, at which point Update returns at once.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;


namespace LanreBex {
    public sealed class TutorialManager {
        public const int STEP_1_0     = 0;
        public const int STEP_1_1     = 1;
        public const int STEP_2_0     = 10;
        public const int STEP_2_1     = 11;
        public const int STEP_2_2     = 12;
        public const int STEP_2_3     = 13;
        public const int STEP_2_4     = 14;
        public const int STEP_2_5     = 15;
        public const int STEP_2_6     = 16;
        public const int STEP_ALL_FINISHED = 100;


        /// <summary>
        /// Current step. Only the STEP_ constants are assigned to it here, and every change is also
        /// passed to FlagManager.SetTutorialStep.
        /// </summary>
        public static int tutorialStep;
        public static Main main;


        public static void Init(Main main) {
            TutorialManager.main = main;
            tutorialStep = FlagManager.GetTutorialStep();
            Debug.Log("tutorialStep = " + tutorialStep);
            // Arrow ranges: arrow1 for steps 10–11, arrow2 for 12, arrow3 for 13 and arrow4 for
            // 15, matching what Update leaves active at those steps.
            if (STEP_2_0 <= tutorialStep && tutorialStep <= STEP_2_1) {
                main.tutorialArrow1.SetActive(true);
            }
            if (STEP_2_2 <= tutorialStep && tutorialStep < STEP_2_3) {
                main.tutorialArrow2.SetActive(true);
            }
            if (STEP_2_3 <= tutorialStep && tutorialStep < STEP_2_4) {
                main.tutorialArrow3.SetActive(true);
            }
            if (STEP_2_5 <= tutorialStep && tutorialStep < STEP_2_6) {
                main.tutorialArrow4.SetActive(true);
            }
        }


        /// <summary>
        /// The dtime argument is not read. Each branch handles only the current step, so at most
        /// one transition happens per call.
        /// </summary>
        public static void Update(float dtime) {
            if (tutorialStep == STEP_ALL_FINISHED) { 
                return;
            }
            if (tutorialStep == STEP_1_0) {
                // 通常モードの右パーツ表示完了で次へ
                if (UiManager.partsStateList[UiManager.TYPE_RIGHT_PARTS] == UiManager.UI_STATE_STOP) {
                    MessageWindow.Disp(TextManager.Get(TextManager.INDEX_TUTORIAL_STEP_1_0),
                        TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                    // No save is triggered here, unlike most later transitions. STEP_1_1 reaches
                    // storage only with a later FlagManager save.
                    tutorialStep = STEP_1_1;
                    FlagManager.SetTutorialStep(tutorialStep);
                }
            }
            else if (tutorialStep == STEP_1_1) {
                // 参拝者を2名増やしたら次へ
                if (WorshiperManager.comingCount >= 2) {
                    tutorialStep = STEP_2_0;
                    FlagManager.SetTutorialStep(tutorialStep);
                    // Saves right away, so a restart during phase two resumes at STEP_2_0 and Init
                    // shows arrow1 again.
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow1.SetActive(true);
                }
            }
            else if (tutorialStep == STEP_2_0) {
                // 通常モードの右パーツ表示完了で次へ
                if (UiManager.partsStateList[UiManager.TYPE_RIGHT_PARTS] == UiManager.UI_STATE_STOP) {
                    MessageWindow.Disp(TextManager.Get(TextManager.INDEX_TUTORIAL_STEP_2_0),
                        TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                    // Like STEP_1_1, this step is recorded without an immediate save.
                    tutorialStep = STEP_2_1;
                    FlagManager.SetTutorialStep(tutorialStep);
                }
            }
            else if (tutorialStep == STEP_2_1) {
                // 拝殿ボタンで次へ
                if (main.currentMode == Main.BATTLE_MODE) {
                    // The switch to Main.BATTLE_MODE moves the arrow from arrow1 to arrow2.
                    tutorialStep = STEP_2_2;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow2.SetActive(true);
                    main.tutorialArrow1.SetActive(false);
                }
            }
            else if (tutorialStep == STEP_2_2) {
                // ジーン付け選択ウインドウへ切替で次へい
                if (GeneWindow.mode == GeneWindow.GENE_MODE_RESULT) {
                    tutorialStep = STEP_2_3;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow3.SetActive(true);
                    main.tutorialArrow2.SetActive(false);
                }
            }
            else if (tutorialStep == STEP_2_3) {
                // ジーン付け選択ウインドウ→庭切替→次へ進ませる
                if (main.currentMode == 6) {
                    tutorialStep = STEP_2_4;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                }
                // 庭or鳥居に戻った場合もスキップ
                else if (main.currentMode == 0) {
                    tutorialStep = STEP_2_6;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow3.SetActive(false);
                }
            }
            else if (tutorialStep == STEP_2_4) {
                // 拝殿でジーン付けが終わったら「設置したら戻って」を表示
                if (main.isTutorialPutDone) {
                    tutorialStep = STEP_2_5;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow4.SetActive(true);
                    main.tutorialArrow3.SetActive(false);
                }
                // 庭or鳥居に戻った場合もスキップ
                else if (main.currentMode == 0) {
                    tutorialStep = STEP_2_6;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow3.SetActive(false);
                }
            }
            else if (tutorialStep == STEP_2_5) {
                // 「設置したら戻って」表示中で庭モードへ戻ってきたら次へ
                if (main.currentMode == 0 &&
                    UiManager.partsStateList[UiManager.TYPE_RIGHT_PARTS] == UiManager.UI_STATE_STOP) {
                    tutorialStep = STEP_2_6;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                    main.tutorialArrow4.SetActive(false);
                }
            }
            else if (tutorialStep == STEP_2_6) {
                // 通常モードの右パーツ表示完了でチュートリアル終了
                if (UiManager.partsStateList[UiManager.TYPE_RIGHT_PARTS] == UiManager.UI_STATE_STOP) {
                    MessageWindow.Disp(TextManager.Get(TextManager.INDEX_TUTORIAL_STEP_2_6_0),
                        TextManager.Get(TextManager.INDEX_OK), MessageWindow.OnClickOkBtn);
                    // Setting STEP_ALL_FINISHED makes every later Update return at its first
                    // check.
                    tutorialStep = STEP_ALL_FINISHED;
                    FlagManager.SetTutorialStep(tutorialStep);
                    FlagManager.CheckAndSaveSync();
                }
            }
        }
    }
}
