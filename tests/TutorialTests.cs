/*
 * Plays the tutorial from a new game through the player and records each distinct pair of tutorial
 * step and visible arrows (1-4) at the moments Until checks its condition. It then compares the
 * whole trace with the expected sequence and restarts from the same directory to show that the
 * finished step was saved. The second test saves step 2_3, restarts, and checks that the game
 * moves past that step within two frames. Both tests drive the game only through clicks, taps and
 * frames, and each one ends by asserting that the player logged no errors.
 */
using System;
using System.Collections.Generic;
using LanreBex;
using Xunit;

/// <summary>The tutorial (issue 6), played through the player from a new game.</summary>
public class TutorialTests
{
    [Fact]
    public void TutorialRunsStepByStepToTheEndAndIsSaved()
    {
        string dir = Play.NewDir();
        var main = Play.Start(dir, out var p);

        // Every step the game passes through, with the arrows (1-4) shown at it.
        string Arrows() => "" + (main.tutorialArrow1.activeSelf ? 1 : 0) + (main.tutorialArrow2.activeSelf ? 1 : 0) + (main.tutorialArrow3.activeSelf ? 1 : 0) + (main.tutorialArrow4.activeSelf ? 1 : 0);
        // The list starts with the state before any frame runs, which is why the expected trace
        // begins with "0 0000".
        var steps = new List<string> { TutorialManager.tutorialStep + " " + Arrows() };
        // Every check Until makes also appends the current state if it differs from the last
        // recorded one. The list therefore keeps changes, not how long each state lasted, and a
        // state that starts and ends between two checks is never seen.
        void Until(Func<bool> cond, int seconds) => Play.Until(p, () =>
        {
            string s = TutorialManager.tutorialStep + " " + Arrows();
            // The state is compared only with the last entry, so a state that comes back after a
            // different one is recorded again.
            if (s != steps[^1]) steps.Add(s);
            return cond();
        }, seconds);

        Until(() => TutorialManager.tutorialStep == TutorialManager.STEP_1_1, 2);
        Assert.Equal(TextManager.Get(249), main.messageText.text);
        // This dismisses the step 1_1 message, so the next check sees the message the locked
        // button produces and not this one.
        p.Click("messageBtn1");
        // A locked button says so instead of opening.
        p.Click("ConfigBtnListener");
        Assert.Equal(TextManager.Get(251), main.messageText.text);
        // While the tutorial runs, the settings window must not reach STATE_START.
        Assert.NotEqual(ConfigWindow.STATE_START, ConfigWindow.state);
        p.Click("messageBtn1");

        // Two worshipers, then the message pointing at the battle button.
        Until(() => TutorialManager.tutorialStep == TutorialManager.STEP_2_1, 120);
        Assert.True(WorshiperManager.comingCount >= 2);
        Assert.Equal(TextManager.Get(250), main.messageText.text);
        p.Click("messageBtn1");

        p.Click("BattleBtnListener");
        Until(() => BattleManager.state == BattleManager.STATE_GENE_DISP_START, 120);
        // By the time the battle reaches gene display, the level is 2.
        Assert.Equal(2, BaseInfoManager.jinjaLv);
        p.Click("geneBtn2");
        Until(() => TutorialManager.tutorialStep == TutorialManager.STEP_2_3, 10);
        p.Click("geneBtn3");
        Until(() => TutorialManager.tutorialStep == TutorialManager.STEP_2_4, 2);
        Assert.Equal(6, main.currentMode);

        // A tap at map cell (20,20,1) in mode 6 counts as the tutorial placement, which
        // isTutorialPutDone confirms.
        Play.Tap(p, main, 20, 20, 1);
        Until(() => TutorialManager.tutorialStep == TutorialManager.STEP_2_5, 2);
        Assert.True(main.isTutorialPutDone);
        p.Click("EditCloseBtnListener");
        Until(() => TutorialManager.tutorialStep == TutorialManager.STEP_ALL_FINISHED, 10);
        Assert.Equal(0, main.currentMode);
        Assert.Equal(TextManager.Get(254), main.messageText.text);
        p.Click("messageBtn1");

        // Each entry is the step number followed by the four arrow flags. For example, "12 0100"
        // means step 12 with only arrow 2 shown, and "100 0000" is STEP_ALL_FINISHED with no
        // arrows.
        Assert.Equal(new[] { "0 0000", "1 0000", "10 1000", "11 1000", "12 0100", "13 0010", "14 0010", "15 0001", "16 0000", "100 0000" }, steps);
        Assert.Empty(p.Errors);
        p.Quit();

        // A second start finds the tutorial done: the settings button opens its window.
        main = Play.Start(dir, out p);
        // The step is read back from the saved flags, which proves that step 100 was written
        // before Quit.
        Assert.Equal(TutorialManager.STEP_ALL_FINISHED, FlagManager.GetTutorialStep());
        p.Frames(30);
        // The text is cleared first, so an empty text after the click shows that no lock message
        // appeared.
        main.messageText.text = "";
        p.Click("ConfigBtnListener");
        Assert.Equal(ConfigWindow.STATE_START, ConfigWindow.state);
        Assert.True(main.configPlate.activeSelf);
        Assert.Equal("", main.messageText.text);
        Assert.Empty(p.Errors);
    }

    [Fact]
    public void BackInTheGardenAtStep2_3SkipsOnAndHidesArrow3()
    {
        string dir = Play.NewDir();
        Play.Start(dir, out var p);
        FlagManager.SetTutorialStep(TutorialManager.STEP_2_3);
        // The save is synchronous, so the step is on disk before Quit and the next start reads it.
        FlagManager.CheckAndSaveSync();
        p.Quit();
        var main = Play.Start(dir, out p);    // started again in the garden at step 2_3
        // Arrow 3 is visible at once on start, before any frame runs.
        Assert.True(main.tutorialArrow3.activeSelf);
        p.Frames(2);
        // The >= check allows the game to have already moved from 2_6 on to the end within the two
        // frames.
        Assert.True(TutorialManager.tutorialStep >= TutorialManager.STEP_2_6);    // 2_6, then the end
        Assert.False(main.tutorialArrow3.activeSelf);
        Assert.Empty(p.Errors);
    }
}
