using System;
using UnityEngine;
using Xunit;

public class ScreenTests : GameTest
{
    [Fact]
    public void TheDailyBonusGivesItsFiveRewardsInTurnOneADay()
    {
        PlayerPrefs.SetInt("IsFirstPlay", 0);
        string[] rewards = { "Undo x3", "Cleaner x2", "Magic Wand x2", "Cleaner x4", "Magic Wand x4", "Undo x3" };
        int[][] counts = { new[] { 8, 2, 2 }, new[] { 8, 2, 4 }, new[] { 8, 4, 4 }, new[] { 8, 4, 8 }, new[] { 8, 8, 8 }, new[] { 11, 8, 8 } };
        for (int day = 0; day < rewards.Length; day++)
        {
            PlayerPrefs.SetString("DailyBonusTime", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss"));
            Restart();
            Assert.Equal("You received " + rewards[day] + "!", TextAt("UICanvas/DailyBonusUI/BackgroundImage/ScriptText"));
            Run("click UICanvas/DailyBonusUI/BackgroundImage/ConfirmButton");
            Assert.Equal(counts[day], new[] { Stat._rewindItemCount, Stat._levelUpItemCount, Stat._clearItemCount });
            Assert.Equal(counts[day][2].ToString(), TextAt("UICanvas/PlayUI/ClearButton/CountText"));
        }
        Assert.Equal(3, PlayerPrefs.GetInt("EgyptMission3Count"));
        Assert.Equal(1, GameDataManager.GetSharedInstance().GetEgyptMission3Clear());

        Restart();
        Assert.False(Shown("UICanvas/DailyBonusUI"));
    }

    [Fact]
    public void TheBuildingListShowsLockedAndUnlockedBuildingsAndClearsTheNewBadge()
    {
        ReturningPlayer();
        SavedBoard(0, ". . . .", "2 2 . .", ". . . .", ". . . .");
        Continue();
        Run("left");
        Assert.True(Shown("UICanvas/PlayUI/BuildingInfoButton/NewImage"));
        Assert.Equal("3 / 9", TextAt("UICanvas/PlayUI/BuildingInfoButton/CountText"));

        Run("click UICanvas/PlayUI/BuildingInfoButton");

        Assert.False(Shown("UICanvas/PlayUI/BuildingInfoButton/NewImage"));
        Assert.Equal("3", TextAt("UICanvas/BuildingInfoUI/CurrentBuildingText"));
        Assert.Equal("Stone Age", TextAt("UICanvas/BuildingInfoUI/AgeName/Text"));
        string list = Screen;
        Assert.Contains("Content/Building0(Clone)/LevelText: Lv.9", list);
        Assert.Contains("Content/Building0(Clone)/NumberText: 512", list);
        Transform content = GameObject.Find("UICanvas/BuildingInfoUI/Scroll View/Viewport/Content").transform;
        for (int i = 0; i < 4; i++)
            Assert.Equal("building_list0_" + (i < 3 ? i + 1 : 0), content.GetChild(i).Find("Age0_Building").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Run("back");
        Assert.False(Shown("UICanvas/BuildingInfoUI"));
        Run("click UICanvas/PlayUI/BuildingInfoButton");
        Assert.Equal(9, GameObject.Find("UICanvas/BuildingInfoUI/Scroll View/Viewport/Content").transform.childCount);
    }

    [Fact]
    public void SettingsMuteSoundAndMusicForGoodChangeTheLanguageAndOpenHelpAndAchievements()
    {
        ReturningPlayer();
        Start();
        Run("click UICanvas/PlayUI/SettingButton");
        Run("click UICanvas/SettingUI/BackgroundImage/SFX_Button");
        Run("click UICanvas/SettingUI/BackgroundImage/Sound_Button");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("music: stone (muted)", Screen);
        Assert.Equal("Music On", TextAt("UICanvas/SettingUI/BackgroundImage/Sound_Button/Text"));

        Run("click UICanvas/SettingUI/BackgroundImage/Android_Achievement");
        Assert.Contains("[sign-in] achievements shown", StandInLog);

        Run("click UICanvas/SettingUI/BackgroundImage/Language_Button");
        Run("click UICanvas/LanguageSettingUI/BackgroundImage/LanguageButton6");
        Assert.Equal("Deutsch", TextAt("UICanvas/SettingUI/BackgroundImage/Language_Button/Text"));
        Assert.Equal("Einstellungen", TextAt("UICanvas/SettingUI/BackgroundImage/TitleText"));
        Assert.DoesNotContain(": Score", Screen);

        Run("click UICanvas/SettingUI/BackgroundImage/Help_Button");
        Assert.False(Shown("UICanvas/SettingUI"));
        Assert.True(Shown("UICanvas/TutorialUI"));

        Restart();
        Assert.Contains("music: stone (muted)", Screen);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(LocalizationManager.GetSharedInstance().GetLocalizedString("Main_Score"), TextAt("UICanvas/PlayUI/ScoreLabel"));
        Assert.Equal(6, LocalizationManager.GetSharedInstance()._localIndex);
    }
}
