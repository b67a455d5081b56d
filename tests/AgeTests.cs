/*
 * Drives whole game scenarios about ages through the GameTest helpers. Each test sets up a
 * returning player, then either seeds a saved board and continues or starts fresh. It then feeds
 * input commands such as "left", "wait 1" and "click <path>". Assertions read board rows, where
 * each row is a space-separated string with "." for an empty cell and a digit for a building's
 * level. They also read whether UI paths are shown, their texts, Stat fields and the main camera.
 * Waits advance simulated time, so each assertion after a "wait" sees the state that follows the
 * animation or popup.
 */
using UnityEngine;
using Xunit;

public class AgeTests : GameTest
{
    [Fact]
    public void TheAgesTopBuildingZoomsAndUnlocksTheNextAgeWithItsPopupAndBadge()
    {
        ReturningPlayer();
        SavedBoard(0, ". . . .", "8 8 . .", ". . . .", ". . . .");
        Continue();
        // The badge is hidden before the unlock, so the later check proves the unlock is what
        // shows it.
        Assert.False(Shown("UICanvas/PlayUI/AgeButton/NotiImage"));

        // Row 1 is "8 8 . .", so moving left merges the two 8s into a 9 in the first cell.
        Run("left");
        Assert.Equal("9", Board[1].Split(' ')[0]);
        Run("wait 1");
        // One second after the merge the camera has zoomed in to size 2 on the new top building.
        Assert.Equal(2f, Camera.main.orthographicSize);

        Run("wait 2");
        // The unlock lands two seconds later, and it is age 1, the age after the one played.
        Assert.True(Stat._isAgeUnlock[1]);
        Assert.True(Shown("UICanvas/PlayUI/AgeButton/NotiImage"));
        Assert.Equal("Classical Age is now open. Choose it from the age list.", TextAt("UICanvas/UnlockNewAgeUI/BackgroundImage/ScriptText"));

        Run("click UICanvas/UnlockNewAgeUI/BackgroundImage/OkButton");
        Run("wait 1");
        // Confirming the popup zooms the camera back out to 6.67 and returns it to the origin at z
        // -10.
        Assert.Equal(6.67f, Camera.main.orthographicSize);
        Assert.Equal(new Vector3(0f, 0f, -10f), Camera.main.transform.position);
    }

    [Fact]
    public void AnUnlockedAgeStartsANewBoardAndALockedOneOffersItsPurchase()
    {
        ReturningPlayer();
        Start();
        // Age 5 is unlocked straight on Stat, so no purchase is needed to pick it.
        Stat._isAgeUnlock[5] = true;

        Run("click UICanvas/PlayUI/AgeButton");
        Run("click UICanvas/AgeSelectPopupUI/AgeButton5");
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");

        // Age 5 plays on a five-by-five board, which starts with two buildings of level 1 or 2.
        Assert.Equal(5, Board.Length);
        Assert.Equal(2, Buildings(1) + Buildings(2));
        Assert.Contains("music: space", Screen);
        Assert.False(Shown("UICanvas/AgeSelectPopupUI"));
        Assert.Equal(5, Stat._selectedAgeIndex);

        Run("click UICanvas/PlayUI/AgeButton");
        Run("click UICanvas/AgeSelectPopupUI/AgeButton2");
        Assert.Equal("Unlock Medieval Age now?", TextAt("UICanvas/PopupUI/BackgroundImage/ScriptText"));
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");
        // A locked age's purchase shows the loading screen. One simulated second later it has
        // closed without unlocking the age.
        Assert.True(Shown("UICanvas/LoadingUI"));
        Run("wait 1");
        Assert.False(Shown("UICanvas/LoadingUI"));
        Assert.False(Stat._isAgeUnlock[2]);
    }

    [Theory]
    [InlineData(1, new[] { "1 1 . .", ". . . .", ". . . .", ". . . ." }, 1)]
    [InlineData(5, new[] { "1 1 . . .", ". . . . .", ". . . . .", ". . . . .", ". . . . ." }, 2)]
    public void AMoveSpawnsLevelOneBuildingsAfterTheStoneAgeAndTwoOnTheFiveByFiveBoard(int ageIndex, string[] saved, int spawned)
    {
        ReturningPlayer();
        Start();
        // The age is saved before the board is seeded, so the continued game runs in that age.
        Stat._selectedAgeIndex = ageIndex;
        GameDataManager.GetSharedInstance().SaveData();
        SavedBoard(0, saved);
        Restart();
        Run("click UICanvas/PopupUI/BackgroundImage/YesButton");

        Run("left");

        // The two 1s in the first row merge into a 2. Every other building is a fresh spawn, one
        // on the four-by-four board and two on the five-by-five.
        Assert.Equal("2", Board[0].Split(' ')[0]);
        Assert.Equal(1, Buildings(2));
        Assert.Equal(spawned, Buildings(1));
    }

    [Fact]
    public void NoMoreMovesOffersRestartAndOnceTheSort()
    {
        ReturningPlayer();
        // This is a checkerboard of 3s and 2s with one empty cell. The first move still leaves a
        // move, and the second one ends the game.
        SavedBoard(0, "3 2 3 2", "2 3 2 3", "3 2 3 2", "3 2 3 .");
        Continue();

        Run("right");
        Assert.False(Shown("UICanvas/NoMoreMoveUI"));
        Run("left");
        Assert.True(Shown("UICanvas/NoMoreMoveUI/BackgroundImage/SortButton"));
        // StandInLog[^1] is the newest log line, so the banner appears together with the popup.
        Assert.Equal("[ads] medium rectangle banner shown", StandInLog[^1]);
        Run("click UICanvas/NoMoreMoveUI/BackgroundImage/SortButton");
        Assert.Contains("[ads] medium rectangle banner hidden", StandInLog[^2..]);
        // Six seconds let the sort finish. Afterwards the first row holds all four 3s.
        Run("wait 6");

        Assert.Equal("3 3 3 3", Board[0]);
        Assert.True(Stat._isAdViewSort);

        // Refreshing the popup with the sort already used hides the sort button, so the sort is
        // offered only once.
        NoMoreMoveUIController._sharedInstance.SetOnUI(Stat._isAdViewSort);
        Assert.False(Shown("UICanvas/NoMoreMoveUI/BackgroundImage/SortButton"));
        Run("click UICanvas/NoMoreMoveUI/BackgroundImage/RestartButton");

        // A restart clears the board and the score; the new board holds two level-2 buildings and
        // no level-3 ones.
        Assert.Equal(2, Buildings(2));
        Assert.Equal(0, Buildings(3));
        Assert.Equal("0", TextAt("UICanvas/PlayUI/ScoreText"));
    }
}
