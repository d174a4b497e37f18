/*
 * Builds the three scenes in code, for the SceneManager to call by name. Small helpers create
 * named objects, optionally under a parent, and attach components or sound sources. BuildGame
 * fills every GameController reference with a prefab kept under an inactive root, plus the UI that
 * UIController and TextScreen read. BuildTutorial builds that same game scene and links a
 * TutorialController to it in both directions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the Home, Game and Tutorial scenes as the engine would load them, with the values that the
/// editor would set. Art is a blank placeholder: objects carry no sprites.
/// </summary>
public static class Scenes {

    public static void Register() {
        SceneManager.Register("Home", BuildHome);
        // BuildGame returns its GameController for BuildTutorial; the lambda drops that value so
        // it registers the same way as the void builders.
        SceneManager.Register("Game", () => BuildGame());
        SceneManager.Register("Tutorial", BuildTutorial);
    }

    /// <summary>
    /// Without a parent the object sits at the scene root.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null) {
        GameObject gameObject = new GameObject(name);
        if (parent != null) {
            gameObject.transform.parent = parent.transform;
        }
        return gameObject;
    }

    /// <summary>
    /// Creates a fresh object for each component, so every component here has an object of its own
    /// name.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component, new() {
        return Make(name, parent).AddComponent<T>();
    }

    static AudioSource Sound(string name, GameObject parent) {
        return Add<AudioSource>(name, parent);
    }

    /// <summary>
    /// Whatever is placed under the returned object is inactive in the hierarchy until this object
    /// is activated.
    /// </summary>
    static GameObject Hidden(string name, GameObject parent) {
        GameObject gameObject = Make(name, parent);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// The camera, the ads and the music that every scene holds; the first AdController and
    /// MusicController are kept across scenes.
    /// </summary>
    static void BuildCommon() {
        GameObject camera = Make("Main Camera");
        camera.transform.position = new Vector3(2.25f, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();
        Add<AdController>("AdController");
        MusicController music = Add<MusicController>("MusicController");
        music.music = Sound("music", music.gameObject);
    }

    static void BuildHome() {
        BuildCommon();
        // The remove-ads button starts inactive, so the Home screen shows no remove-ads line until
        // it is turned on.
        FacebookController facebook = Add<FacebookController>("FacebookController");
        facebook.removeAdsButton = Add<Button>("remove ads");
        facebook.removeAdsButton.gameObject.SetActive(false);
        Add<Bobbing>("title");
    }

    /// <summary>
    /// The sides are read in pairs, one Path per pair, so an odd count throws on the last side. For
    /// example, SOUTH, WEST, NORTH, EAST gives two paths, S–W and N–E.
    /// </summary>
    static Tile MakeTile(string name, GameObject prefabs, int kind, params Path.DIRECTION[] sides) {
        Tile tile = Add<Tile>(name, prefabs);
        tile.kind = kind;
        tile.paths = new List<Path>();
        for (int i = 0; i < sides.Length; i += 2) {
            tile.paths.Add(new Path { side1 = sides[i], side2 = sides[i + 1] });
        }
        tile.ding = Sound("ding", tile.gameObject);
        return tile;
    }

    /// <summary>
    /// The collider's x size is the piece's width in cells: 2 for a double and 1 for a single.
    /// </summary>
    static T MakePlacer<T>(string name, GameObject prefabs, float width) where T : TilePlacer, new() {
        GameObject gameObject = Make(name, prefabs);
        T placer = gameObject.AddComponent<T>();
        placer.smoothTransition = gameObject.AddComponent<SmoothTransition>();
        gameObject.AddComponent<BoxCollider>().size = new Vector3(width, 1, 0.2f);
        placer.rotate = Sound("rotate", gameObject);
        return placer;
    }

    static GameController BuildGame() {
        BuildCommon();
        // Prefabs sit under an inactive root, so only their clones come alive.
        GameObject prefabs = Hidden("prefabs", null);

        GameController game = Add<GameController>("GameController");
        game.parent_placedTiles = Make("placedTiles");
        game.parent_board = Make("board");
        game.parent_balls = Make("balls");
        game.click = Sound("click", game.gameObject);
        game.win = Sound("win", game.gameObject);

        GameObject canvas = Make("Canvas");
        game.UIPanelRectTransform = Make("UIPanel", canvas).AddComponent<RectTransform>();
        // The top inset leaves room for the banner.
        game.UIPanelRectTransform.offsetMax = new Vector2(0, -150);

        game.prefab_tile_background = Add<TileBackground>("tileBackground", prefabs);
        game.prefab_tileConnectorNode = Add<TileConnectorNode>("tileConnectorNode", prefabs);
        game.prefab_border_top = Make("border_top", prefabs);
        game.prefab_border_right = Make("border_right", prefabs);
        game.prefab_border_bottom = Make("border_bottom", prefabs);
        game.prefab_border_left = Make("border_left", prefabs);
        game.prefab_border_tl = Make("border_tl", prefabs);
        game.prefab_border_tr = Make("border_tr", prefabs);
        game.prefab_border_bl = Make("border_bl", prefabs);
        game.prefab_border_br = Make("border_br", prefabs);
        game.prefab_border_generic = Make("border_generic", prefabs);

        // Kind -1 marks the hole; GameLoader maps any negative kind to this prefab. It has no
        // paths, so TextScreen draws it from exitDirection alone.
        game.prefab_tile_start = MakeTile("tile_hole", prefabs, -1);
        game.prefab_tile_start.start = true;
        game.prefab_tile_start.exitDirection = Path.DIRECTION.NORTH;
        // Each kind must equal its index in this list, because a saved tile's kind is looked up as
        // prefab_tiles[kind]: 0 curve, 1 double curve, 2 crossing, 3 straight.
        game.prefab_tiles = new List<Tile> {
            MakeTile("tile_curve", prefabs, 0, Path.DIRECTION.SOUTH, Path.DIRECTION.WEST),
            MakeTile("tile_double_curve", prefabs, 1, Path.DIRECTION.SOUTH, Path.DIRECTION.WEST, Path.DIRECTION.NORTH, Path.DIRECTION.EAST),
            MakeTile("tile_crossing", prefabs, 2, Path.DIRECTION.NORTH, Path.DIRECTION.SOUTH, Path.DIRECTION.EAST, Path.DIRECTION.WEST),
            MakeTile("tile_straight", prefabs, 3, Path.DIRECTION.EAST, Path.DIRECTION.WEST),
        };
        game.prefab_tilePlacer_double = MakePlacer<TilePlacer_Double>("tilePlacer_double", prefabs, 2);
        game.prefab_tilePlacer_single = MakePlacer<TilePlacer_Single>("tilePlacer_single", prefabs, 1);

        game.prefab_ball = Add<Ball>("ball", prefabs);
        // TextScreen draws a ball only while this Renderer is enabled.
        game.prefab_ball.gameObject.AddComponent<Renderer>();
        game.prefab_ball.confetti = Sound("confetti", game.prefab_ball.gameObject);
        game.prefab_ball.yay = Sound("yay", game.prefab_ball.gameObject);

        UIController ui = Add<UIController>("UIController", canvas);
        ui.scoreText = Add<Text>("score", canvas);
        // The score starts as the text "0", which Render prints as it is.
        ui.scoreText.text = "0";
        ui.scoreAdditionText = Add<Text>("scoreAddition", canvas);
        ui.scoreMultiplierText = Add<Text>("scoreMultiplier", canvas);
        ui.highScoreText = Add<Text>("highScore", canvas);
        ui.newHighScoreBadge = Hidden("newHighScore", canvas);
        ui.losePanel = Hidden("losePanel", canvas);
        // Lying under losePanel, the restart, home and highscores buttons count as shown only when
        // both panels are active.
        ui.loseElements = Hidden("loseElements", ui.losePanel);
        Add<Button>("restart", ui.loseElements);
        Add<Button>("home", ui.loseElements);
        Add<Button>("highscores", ui.loseElements);
        ui.menuButton = Add<Button>("menuButton", canvas).gameObject;
        ui.menu = Hidden("menu", canvas);
        Add<Button>("home save", ui.menu);

        ParticleController particles = Add<ParticleController>("ParticleController");
        particles.fireworks = Make("fireworks", prefabs);
        // Each fireworks clone removes itself 2 seconds after it is spawned.
        particles.fireworks.AddComponent<DestroyAfterTime>().destroyTime = 2;
        Add<SocialController>("SocialController");
        return game;
    }

    static void BuildTutorial() {
        // The tutorial is the full game scene with a TutorialController added.
        GameController game = BuildGame();
        TutorialController tutorial = Add<TutorialController>("TutorialController");
        tutorial.tutorialText = Add<Text>("tutorialText");
        // An alpha of 0 hides the text; Render prints the tutorial line only while alpha is above
        // 0.
        tutorial.tutorialText.color = new Color(1, 1, 1, 0);
        tutorial.tutorialTexts = new List<string> {
            "Drag the piece onto the lit cells: its track joins the hole to the edge.",
            "Tap the piece to turn it until it matches the lit cells, then drag it there.",
            "Turn it and place it to finish two tracks at once: that doubles the score.",
            "Fill the last gap. When no piece fits anywhere, the game is over.",
        };
        tutorial.gameController = game;
        // The link in both directions lets the game find its tutorial; saving and Settle both
        // treat a non-null tutorialController as tutorial mode.
        game.tutorialController = tutorial;
    }
}
