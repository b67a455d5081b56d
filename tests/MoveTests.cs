using UnityEngine;
using Xunit;

public class MoveTests : GameTest
{
    [Theory]
    [InlineData("left", new[] { ". . . .", "3 3 . .", ". . . .", ". . . ." })]
    [InlineData("right", new[] { ". . . .", ". . 3 3", ". . . .", ". . . ." })]
    [InlineData("up", new[] { "3 . . .", "3 . . .", ". . . .", ". . . ." })]
    [InlineData("down", new[] { ". . . .", ". . . .", "3 . . .", "3 . . ." })]
    public void EachDirectionSlidesAndMergesEachBuildingOnceThenSpawns(string key, string[] merged)
    {
        ReturningPlayer();
        if (key == "left" || key == "right")
            SavedBoard(0, ". . . .", "2 2 2 2", ". . . .", ". . . .");
        else
            SavedBoard(0, "2 . . .", "2 . . .", "2 . . .", "2 . . .");
        Continue();

        Run(key);

        string[] board = Board;
        for (int row = 0; row < 4; row++)
            for (int i = 0; i < 4; i++)
                if (merged[row].Split(' ')[i] == "3")
                    Assert.Equal("3", board[row].Split(' ')[i]);
        Assert.Equal(2, Buildings(3));
        Assert.Equal(1, Buildings(2));
        Assert.Equal("24", TextAt("UICanvas/PlayUI/ScoreText"));
    }

    [Fact]
    public void AMoveThatMovesNothingSpawnsNothing()
    {
        ReturningPlayer();
        SavedBoard(6, "2 . . .", "3 . . .", ". . . .", ". . . .");
        Continue();

        Run("left");

        Assert.Equal(new[] { "2 . . .", "3 . . .", ". . . .", ". . . ." }, Board);
        Assert.Equal("6", TextAt("UICanvas/PlayUI/ScoreText"));
    }

    [Fact]
    public void SwipesWorkAgainAfterTheFirstOnANewInstall()
    {
        Start();
        Run("click UICanvas/TutorialUI/BackgroundImage/CloseButton");
        Run("click UICanvas/DailyBonusUI/BackgroundImage/ConfirmButton");

        Run("swipe left");
        Assert.Equal("3", Board[1].Split(' ')[0]);
        string afterFirst = string.Join("/", Board);
        Run("swipe right");

        Assert.NotEqual(afterFirst, string.Join("/", Board));
        Assert.Equal((int)CONTROLLER.SWIPE, GameDataManager.GetSharedInstance().GetController());
    }

    [Fact]
    public void ThePadMovesOnceChosenInSettingsAndTheBestScoreStaysAfterARestart()
    {
        ReturningPlayer();
        SavedBoard(0, ". . . .", "2 2 . .", ". . . .", ". . . .");
        Continue();
        Assert.False(Shown("UICanvas/Controller"));

        Run("click UICanvas/PlayUI/SettingButton");
        Run("click UICanvas/SettingUI/BackgroundImage/Button_ButtonType");
        Run("click UICanvas/SettingUI/BackgroundImage/CloseButton");
        Run("click UICanvas/Controller/LeftButton");

        Assert.Equal("3", Board[1].Split(' ')[0]);
        Assert.Equal("14", TextAt("UICanvas/PlayUI/BestScoreText"));

        Restart();
        Assert.True(Shown("UICanvas/Controller"));
        Assert.Equal("14", TextAt("UICanvas/PlayUI/BestScoreText"));
    }
}
