/*
 * Loads the Home, Game and Tutorial scenes as Scenes builds them and checks what each sets up.
 * This covers the deal, the banner and the space it takes, the tutorial's fixed steps, sharing,
 * restarting, the camera size and the title's motion. Several tests change a PlayerPrefs key or
 * the screen size before Load, because the scene reads them as it is built.
 */
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The scenes as the example builds them: the deal, the tutorial, ads and sharing, moving between
/// scenes, the camera and the title.
/// </summary>
public class StartTests : GameTest {

    [Fact]
    public void TheGameDealsThreePiecesTheFirstWithAHoleUnderABanner() {
        Load("Game");
        Assert.Equal(3, Player.Hand().Count);
        TilePlacer_Double first = (TilePlacer_Double)Player.Hand()[0];
        Assert.True(first.tile1.start || first.tile2.start);
        Assert.True(AdController.instance.bannerView.Visible);
        // While the banner is shown, the UI panel's top is moved down by 150.
        Assert.Equal(-150, Player.Game().UIPanelRectTransform.offsetMax.y);
    }

    [Fact]
    public void TheTutorialAcceptsOnlyEachStepsMoveThenEndsLost() {
        GameController game = Load("Tutorial");
        Assert.Null(AdController.instance.bannerView);
        // Step 0: the piece is already turned; the wrong cells are refused.
        Player.Drag(1, 0, 2.5f);
        Player.Settle();
        Assert.Null(game.board[0, 2]);
        Player.Drag(1, 2, 1.5f);
        Player.Settle();
        Assert.Equal(6, game.score);

        // Step 1: as dealt the piece is half a turn off, and refused.
        Player.Drag(1, 1.5f, 1);
        Player.Settle();
        Assert.Null(game.board[1, 1]);
        Player.Tap(1);
        Player.Tap(1);
        Player.Drag(1, 1.5f, 1);
        Player.Settle();
        Assert.Equal(14, game.score);

        // Step 2: three turns, then two tracks at once.
        Player.Tap(1);
        Player.Tap(1);
        Player.Tap(1);
        Player.Drag(1, 2.5f, 1);
        Player.Settle();
        // Two tracks finish at once here, and the score jumps from 14 to 404.
        Assert.Equal(404, game.score);

        // Step 3: the last piece fills the board.
        Assert.False(TutorialController.IsTutorialComplete());
        Player.Drag(1, 1, 1.5f);
        Player.Settle();
        Assert.True(TutorialController.IsTutorialComplete());
        Assert.Equal(GameController.STATE.LOSE, game.state);
    }

    [Fact]
    public void TheTutorialJudgesAPieceByTheTurnItEndsAtNotOneHalfwayThrough() {
        GameController game = Load("Tutorial");
        Player.Drag(1, 2, 1.5f);
        Player.Settle();
        // Step 1 wants two turns: after one, dragged on while the piece still turns, it is refused.
        Host.MoveMouse(Camera.main.WorldToScreenPoint(Player.Hand()[0].transform.position));
        Host.PressMouse();
        Host.Frame();
        Host.ReleaseMouse();
        Host.Frame();
        Player.Drag(1, 1, 1.5f);
        Player.Settle();
        Assert.Null(game.board[1, 1]);
    }

    [Fact]
    public void WithAdsDisabledThereIsNoBannerNorItsInsetAndHomeHidesIt() {
        PlayerPrefs.SetInt("adsDisabled", 1);
        GameController game = Load("Game");
        Assert.Null(AdController.instance.bannerView);
        // Without a banner the UI panel is not moved down at all.
        Assert.Equal(0, game.UIPanelRectTransform.offsetMax.y);

        PlayerPrefs.DeleteKey("adsDisabled");
        game = Load("Game");
        Assert.True(AdController.instance.bannerView.Visible);
        game.Home(false);
        Player.Frames(2);
        Assert.False(AdController.instance.bannerView.Visible);
        // Home(false) leaves the Game scene, so after two frames no GameController is found.
        Assert.Null(Player.Game());
    }

    [Fact]
    public void OnlyAPostedShareRemovesTheAds() {
        Load("Home");
        FacebookController facebook = Object.FindObjectsOfType<FacebookController>()[0];
        Assert.True(facebook.removeAdsButton.gameObject.activeInHierarchy);

        // A share that is not posted leaves the ads and the button as they were.
        facebook.Share();
        Assert.False(AdController.AdsDisabled());
        Assert.True(facebook.removeAdsButton.gameObject.activeInHierarchy);

        // This makes the next share come back as posted.
        FB.PostNextShareForTest("1234");
        facebook.Share();
        Assert.True(AdController.AdsDisabled());
        Assert.False(facebook.removeAdsButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void RestartAfterALossDealsANewGame() {
        GameController game = LoadAlmostFull(0);
        Player.Drag(1, 0.5f, 0);
        Player.Wait(6);
        game.Restart();
        Player.Frames(2);
        GameController restarted = Player.Game();
        Assert.NotSame(game, restarted);
        Assert.Equal(3, Player.Hand().Count);
        // The corner (3, 3) was full in the lost game and is empty after the restart.
        Assert.Null(restarted.board[3, 3]);
        Assert.Equal(0, restarted.score);
    }

    [Fact]
    public void TheCameraFitsAPortraitScreenAndKeeps475ForAWideOne() {
        Load("Home");
        // On a 1080 by 1920 screen the camera shows 2.9 units on each side of the middle across,
        // so the vertical half-height is 2.9 × 1920 / 1080, about 5.156.
        Assert.Equal(2.9f / 1080 * 1920, Camera.main.orthographicSize, 3);
        Screen.SetResolution(1920, 1080, false);
        Load("Home");
        Assert.Equal(4.75f, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void TheTitleBobsWithinAQuarter() {
        Load("Home");
        Transform title = Object.FindObjectsOfType<Bobbing>()[0].transform;
        float highest = 0;
        // Over 600 frames the title's z must stay within a quarter of zero and come close to the
        // top of that range.
        for (int i = 0; i < 600; i++) {
            Host.Frame();
            Assert.InRange(title.position.z, -0.25f, 0.25f);
            highest = Mathf.Max(highest, title.position.z);
        }
        Assert.True(highest > 0.24f);
    }
}
