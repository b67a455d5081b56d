using System;
using UnityEngine;
using Xunit;

public class AppTests : GameTest
{
    [Fact]
    public void BackClosesThePopupThenAsksToQuitAndQuittingSavesTheGameToContinue()
    {
        ReturningPlayer();
        Start();
        Run("click UICanvas/PlayUI/SettingButton");
        // With a popup open, back closes it first.
        Run("back");
        Assert.False(Shown("UICanvas/SettingUI"));

        Run("left");
        // The board is captured after a move, so the restart's continue proves that quitting saved
        // this exact board.
        string[] board = Board;
        Run("back");
        Assert.Equal("Do you want to quit the game?", TextAt("UICanvas/PopupUI/BackgroundImage/ScriptText"));
        // A second back dismisses the quit question without quitting.
        Run("back");
        Assert.False(Shown("UICanvas/PopupUI"));
        Assert.False(EngineHost.QuitRequested);

        Run("back");
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");
        Assert.True(EngineHost.QuitRequested);

        Restart();
        Assert.Equal("Continue your last game?", TextAt("UICanvas/PopupUI/BackgroundImage/ScriptText"));
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");
        Assert.Equal(board, Board);
    }

    [Fact]
    public void PauseSchedulesComebackRemindersAndResumeShowsThePausePopupAndClearsThem()
    {
        ReturningPlayer();
        Start();

        Run("pause");
        Assert.Equal(new[] { "10000", "15000", "20000" }, AndroidJavaObject.ScheduledNotifications.Keys);
        Assert.StartsWith("Your city is waiting for you!", AndroidJavaObject.ScheduledNotifications["10000"]);
        Run("resume");

        Assert.Empty(AndroidJavaObject.ScheduledNotifications);
        Assert.True(Shown("UICanvas/PauseUI"));
        Run("click UICanvas/PauseUI/BackgroundImage/ResumeButton");
        Assert.False(Shown("UICanvas/PauseUI"));
    }

    [Fact]
    public void ThePauseOfTheSignInDialogShowsNoPausePopup()
    {
        ReturningPlayer();
        Scenes.Register();
        EngineHost.LoadScene("StartScene");
        // A tenth of a second is before the quarter-second sign-in answers, so this pause and
        // resume happen while sign-in is still pending.
        EngineHost.RunSeconds(0.1f);
        Run("pause");
        Run("resume");
        Assert.False(Shown("UICanvas/PauseUI"));
        // After a second sign-in has finished, so a pause now shows the popup.
        Run("wait 1");
        Run("pause");
        Assert.True(Shown("UICanvas/PauseUI"));
    }

    [Fact]
    public void TheGiftPopupAddsABuildingAfterARewardedVideo()
    {
        ReturningPlayer();
        Start();
        // An unlock index of 5 makes the gift popup offer a level 6 building, one more than the
        // index.
        Stat._unlockBuildingIndex[0] = 5;
        GameDataManager.GetSharedInstance().SaveData();
        Restart();

        Assert.Equal("Watch an ad to get a level 6 building?", TextAt("UICanvas/PopupUI/BackgroundImage/ScriptText"));
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");
        Assert.True(Shown("UICanvas/LoadingUI"));
        Assert.Contains("[ads] rewarded video playing", StandInLog);
        Run("wait 6");

        Assert.Equal(1, Buildings(6));
        Assert.False(Shown("UICanvas/LoadingUI"));
    }

    [Fact]
    public void AVideoClosedBeforeItsRewardEndsItsPlayAndTheNextLoadsFailureIsNotItsOwn()
    {
        ReturningPlayer();
        Start();
        int failed = 0;
        // Only the third callback counts, so the assertion can show that this play's failure
        // callback never fires.
        AdmobManager.GetSharedInstance().ShowVideoAds(null, null, () => failed++);
        Run("wait 1");
        AdmobManager.GetSharedInstance().HandleRewardBasedVideoClosed(null, EventArgs.Empty);
        Assert.False(AdmobManager.GetSharedInstance().GetRewardedVideoPlaying());

        // A load failure after the close belongs to the next load, so the closed play's callback
        // stays silent.
        AdmobManager.GetSharedInstance().HandleRewardBasedVideoFailedToLoad(null, new GoogleMobileAds.Api.AdFailedToLoadEventArgs { Message = "no fill" });
        Assert.Equal(0, failed);
    }

    [Fact]
    public void AnInterstitialShowsOnANewGameOnlyAfterItsCoolDownAndTheBannerShowsWithAds()
    {
        ReturningPlayer();
        Start();
        Assert.Contains("[ads] banner shown", StandInLog);

        NewGame();
        // A new game right after start falls within the interstitial's cool-down, so no
        // interstitial plays.
        Assert.DoesNotContain("[ads] interstitial playing", StandInLog);
        Run("wait 30");
        NewGame();
        Assert.Contains("[ads] interstitial playing", StandInLog);
        Assert.True(AdmobManager.GetSharedInstance().GetInterstitialPlaying());
        Run("wait 6");
        Assert.False(AdmobManager.GetSharedInstance().GetInterstitialPlaying());
    }

    static void NewGame()
    {
        // Picks age 0 and confirms, which starts a fresh board in that age.
        Run("click UICanvas/PlayUI/AgeButton");
        Run("click UICanvas/AgeSelectPopupUI/AgeButton0");
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");
    }

    [Fact]
    public void SantaComesInNovemberAndDecemberAfterItsCoolDownAndATapGivesAnItem()
    {
        // The expected result follows the real clock, so this test asserts the opposite outcome
        // outside November and December.
        bool santaMonths = DateTime.Now.Month == 11 || DateTime.Now.Month == 12;
        ReturningPlayer();
        SavedBoard(0, ". . . .", ". 2 . .", ". . . .", ". . . .");
        Continue();
        int items = Stat._rewindItemCount + Stat._levelUpItemCount + Stat._clearItemCount;

        // Alternates moves up to 40 times, restarting whenever the board locks, and stops as soon
        // as Santa appears.
        for (int move = 0; move < 40 && !Shown("UICanvas/Santa"); move++)
        {
            Run(move % 2 == 0 ? "left" : "right");
            if (Shown("UICanvas/NoMoreMoveUI"))
                Run("click UICanvas/NoMoreMoveUI/BackgroundImage/RestartButton");
        }

        Assert.Equal(santaMonths, Shown("UICanvas/Santa"));
        if (santaMonths)
        {
            Run("click UICanvas/Santa");
            // A tap on Santa adds exactly one item of one of the three kinds.
            Assert.Equal(items + 1, Stat._rewindItemCount + Stat._levelUpItemCount + Stat._clearItemCount);
            Assert.True(Shown("UICanvas/GetItemUI"));
            Assert.False(Shown("UICanvas/Santa"));
        }
    }
}
