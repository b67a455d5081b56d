/*
 * Drives the game through clicks, swipes and waits to check the special ages. The China and Egypt
 * mission popups read their progress from saved preferences, merges on the board clear missions,
 * and the balloon button adds to a tap count. Each test seeds PlayerPrefs or a saved board before
 * Start or Continue, so that state exists when the game loads.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpecialAgeTests : GameTest
{
    [Fact]
    public void TheMissionPopupsShowProgressAndEgyptPlaysByRewardedAd()
    {
        ReturningPlayer();
        // Preferences are written before Start so the popups read them on load. Egypt mission 1
        // counts as cleared, which is why Egypt progress later reads 1/2.
        PlayerPrefs.SetInt("ClearEgyptMission1", 1);
        PlayerPrefs.SetInt("EgyptMission3Count", 2);
        PlayerPrefs.SetInt("BalloonClickedCount", 3);
        Start();

        Run("click UICanvas/PlayUI/SpecialAgeButton");
        Run("click UICanvas/SpecialAgePopupUI/ChinaButton");
        // The China line shows the seeded balloon tap count, 3, against its goal of 5.
        Assert.Equal("[ 3/5 ]", TextAt("UICanvas/ChinaMissionPopupUI/Mission_1/Text_Process"));
        Run("click UICanvas/ChinaMissionPopupUI/BackButton");
        Run("click UICanvas/SpecialAgePopupUI/EgyptButton");

        Assert.Equal("1/2", TextAt("UICanvas/EgyptMissionPopupUI/MissionProgress/Text_Count"));
        Assert.True(Shown("UICanvas/EgyptMissionPopupUI/Mission_0/Image_Clear"));
        Assert.False(Shown("UICanvas/EgyptMissionPopupUI/Mission_1/Image_Clear"));
        // The expected 0.666 is 2/3 to three places, matching the mission count of 2 seeded above.
        Assert.Equal(0.666f, GameObject.Find("UICanvas/EgyptMissionPopupUI/Mission_1/Image_DailyCheck_Full").GetComponent<Image>().fillAmount);
        // Unlock stays hidden while only one of the two Egypt missions is clear.
        Assert.False(Shown("UICanvas/EgyptMissionPopupUI/Button_Unlock"));

        Run("click UICanvas/EgyptMissionPopupUI/Button_Ads_Instant_Play");
        // The wait lets the rewarded ad finish before its effects are checked.
        Run("wait 6");

        Assert.True(GameDataManager.GetSharedInstance().GetSpeicalAdPlay());
        Assert.False(Shown("UICanvas/EgyptMissionPopupUI"));
        Assert.Equal(2, Buildings(1));
        Assert.Contains("music: egypt", Screen);

        Run("click UICanvas/PlayUI/SpecialAgeButton");
        Run("click UICanvas/SpecialAgePopupUI/EgyptButton");
        // Buying after the ad play must leave age index 6 locked and must not bring up the loading
        // screen.
        Run("click UICanvas/EgyptMissionPopupUI/Button_Buy");
        Run("wait 1");
        Assert.False(Stat._isAgeUnlock[6]);
        Assert.False(Shown("UICanvas/LoadingUI"));
    }

    [Fact]
    public void TwoWondersOfTheStoneAgeClearEgyptsFirstMissionAndBothMissionsOpenTheAge()
    {
        ReturningPlayer();
        // Mission 3 is preset as clear. The row of four 8s merges left into two tiles, the two
        // wonders that clear mission 1.
        PlayerPrefs.SetInt("ClearEgyptMission3", 1);
        SavedBoard(0, ". . . .", "8 8 8 8", ". . . .", ". . . .");
        Continue();

        Run("left");
        Run("wait 3");
        // Dismissing the new-age notice reveals the Egypt popup checked below.
        Run("click UICanvas/UnlockNewAgeUI/BackgroundImage/OkButton");

        Assert.Equal(1, GameDataManager.GetSharedInstance().GetEgyptMission1Clear());
        Assert.Equal("2/2", TextAt("UICanvas/EgyptMissionPopupUI/MissionProgress/Text_Count"));
        Assert.True(Stat._isAgeUnlock[6]);
        // Unlock asks for confirmation through the shared popup before switching to age 6.
        Run("click UICanvas/EgyptMissionPopupUI/Button_Unlock");
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");

        Assert.Equal(6, Stat._selectedAgeIndex);
        Assert.Equal(2, Buildings(1));
        Assert.False(Shown("UICanvas/EgyptMissionPopupUI"));
    }

    [Fact]
    public void TwoWondersOfTheClassicalAgeClearChinasFirstMission()
    {
        ReturningPlayer();
        Start();
        // The age is saved before the board and the restart, so the game reloads in age index 1,
        // where the row of four 10s makes two wonders.
        Stat._selectedAgeIndex = 1;
        GameDataManager.GetSharedInstance().SaveData();
        SavedBoard(0, ". . . .", "10 10 10 10", ". . . .", ". . . .");
        Restart();
        // Confirms the popup shown on restart.
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");

        Run("left");
        Run("wait 3");
        Run("click UICanvas/UnlockNewAgeUI/BackgroundImage/OkButton");

        Assert.Equal(1, GameDataManager.GetSharedInstance().GetChinaMission1Clear());
        Assert.True(Shown("UICanvas/ChinaMissionPopupUI/Mission_0/Image_Clear"));
    }

    [Fact]
    public void OneWonderBuiltAgainDoesNotClearEgyptsFirstMission()
    {
        ReturningPlayer();
        SavedBoard(0, ". . . .", "8 8 . .", ". . . .", ". . . .");
        Continue();

        Run("left");
        Run("wait 3");
        Run("click UICanvas/UnlockNewAgeUI/BackgroundImage/OkButton");
        // Undo restores the two 8s, so the next left builds the same 9 a second time, which must
        // not count as a second wonder.
        Run("click UICanvas/PlayUI/UndoButton");
        Run("left");
        Run("wait 3");

        // The first cell of row 1 holds the rebuilt 9.
        Assert.Equal("9", Board[1].Split(' ')[0]);
        Assert.Equal(0, GameDataManager.GetSharedInstance().GetEgyptMission1Clear());
        Assert.False(Shown("UICanvas/EgyptMissionPopupUI"));
    }

    [Fact]
    public void TheBalloonFliesWithItsMusicAndATapCountsTowardsChinasSecondMission()
    {
        ReturningPlayer();
        PlayerPrefs.SetInt("BalloonClickedCount", 4);
        Start();

        // Ninety seconds of play lets the balloon appear.
        Run("wait 90");
        Assert.True(Shown("UICanvas/PlayUI/BalloonButton"));
        Assert.Contains("music: balloon", Screen);
        // With 4 taps seeded, this fifth tap reaches the goal of 5 and clears China mission 2.
        Run("click UICanvas/PlayUI/BalloonButton");

        Assert.Equal(1, GameDataManager.GetSharedInstance().GetChinaMission2Clear());
        Assert.True(Shown("UICanvas/SpecialAgePopupUI"));
        Assert.Contains("music: stone", Screen);
        // Back closes the popup that the tap opened.
        Run("back");
        Assert.False(Shown("UICanvas/SpecialAgePopupUI"));
    }
}
