/*
 * Checks a fresh install: the opening board, scores and item counts, the labels in the chosen
 * language, and the tutorial and daily bonus shown on first start. After the tutorial is closed
 * and the bonus is taken, a restart must show neither again.
 */
using System;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstStartShowsTheBoardTutorialAndDailyBonusInTheDeviceLanguage()
    {
        // The language variable is cleared in finally, even if Start throws, so later tests run in
        // the default language.
        Environment.SetEnvironmentVariable("GAME_LANGUAGE", "French");
        try
        {
            Start();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
        }

        // A first game opens with two 2 tiles in row 1.
        Assert.Equal(new[] { ". . . .", ". 2 . 2", ". . . .", ". . . ." }, Board);
        Assert.Equal("0", TextAt("UICanvas/PlayUI/ScoreText"));
        Assert.Equal("0", TextAt("UICanvas/PlayUI/BestScoreText"));
        Assert.Equal("5", TextAt("UICanvas/PlayUI/UndoButton/CountText"));
        Assert.Equal("2", TextAt("UICanvas/PlayUI/LevelUpButton/CountText"));
        Assert.Equal("2", TextAt("UICanvas/PlayUI/ClearButton/CountText"));
        Assert.Equal("Annuler", TextAt("UICanvas/PlayUI/UndoButton/NameText"));
        Assert.Contains("music: stone", Screen);
        Assert.True(Shown("UICanvas/TutorialUI"));
        Assert.True(Shown("UICanvas/DailyBonusUI"));
        Assert.Contains("[ads] banner shown", StandInLog);

        Run("click UICanvas/TutorialUI/BackgroundImage/CloseButton");
        Run("click UICanvas/DailyBonusUI/BackgroundImage/ConfirmButton");
        // Confirming the daily bonus raises the undo count from 5 to 8.
        Assert.Equal("8", TextAt("UICanvas/PlayUI/UndoButton/CountText"));
        // Restarting checks that the tutorial and the bonus are remembered as done.
        Restart();

        Assert.False(Shown("UICanvas/TutorialUI"));
        Assert.False(Shown("UICanvas/DailyBonusUI"));
        Assert.Equal(2, Buildings(2));
    }
}
