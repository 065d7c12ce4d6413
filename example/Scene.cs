// The host's part: builds the scene that the Unity editor holds for the game, with every object and serialized field its scripts use.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using TextFx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Index i of this array becomes sprite i + 1 in Build, after the "empty" sprite at 0.
    /// </summary>
    public static readonly string[] colours = { "red", "blue", "green", "yellow", "purple", "orange", "cyan" };

    static GameObject Make(string _name, Transform _parent, bool _active = true)
    {
        GameObject _go = new GameObject(_name);
        _go.transform.SetParent(_parent);
        // Setting the parent first means a child made under an inactive parent stays inactive in
        // the hierarchy whatever its own state.
        _go.SetActive(_active);
        return _go;
    }

    static T Add<T>(string _name, Transform _parent, bool _active = true) where T : Component, new() => Make(_name, _parent, _active).AddComponent<T>();

    // Builds the scene inactive, then activates it: Awake runs with every field in place, as when Unity loads a scene.
    public static GameManager Build()
    {
        GameObject _root = new GameObject("Scene");
        // Everything added below stays inactive in the hierarchy until the root is activated at
        // the end, so no Awake runs against half-set fields.
        _root.SetActive(false);
        Transform _scene = _root.transform;
        // Index 0 is the empty cell sprite, and 1 to 7 are the colours in the order of colours.
        Sprite[] _sprites = new[] { new Sprite("empty") }.Concat(colours.Select(_c => new Sprite(_c))).ToArray();

        GameManager _game = Add<GameManager>("GameManager", _scene);
        _game.gridManager = Add<GridManager>("GridManager", _scene);
        _game.objectPool = Add<ObjectPool>("ObjectPool", _scene);
        _game.spawnManager = Add<SpawnManager>("SpawnManager", _scene);
        _game.controllerManager = Add<ControllerManager>("ControllerManager", _scene);
        _game.uiManager = Add<UIManager>("UIManager", _scene);
        _game.soundManager = Add<SoundManager>("SoundManager", _scene);
        _game.admobManager = Add<AdmobManager>("AdmobManager", _scene);
        _game.scoreManager = Add<ScoreManager>("ScoreManager", _scene);
        _game.gameServiceManager = Add<PlayGameServiceManager>("PlayGameServiceManager", _scene);
        _game.mainCam = Add<Camera>("Main Camera", _scene);
        // Set before activation, so the camera is in place when any script first reads it.
        _game.mainCam.transform.position = new Vector3(4.48f, 1.5f, -10);

        // Inactive, so the grid and block templates never show or update; copies are made from
        // them.
        Transform _templates = Make("Templates", _scene, false).transform;
        GameObject _gridPrefab = Make("Grid", _templates, false);
        // A fresh cell takes the empty sprite.
        _gridPrefab.AddComponent<SpriteRenderer>().sprite = _sprites[0];
        _gridPrefab.AddComponent<GridElement>();

        GridManager _grid = _game.gridManager;
        _grid.gridPrefab = _gridPrefab;
        _grid.grid_Highest_Manager = Add<GhostManager>("GhostManager", _scene);
        _grid.gridMidTrans = Make("GridMid", _scene).transform;
        _grid.gray_block_sprite = new Sprite("gray");

        SpawnManager _spawn = _game.spawnManager;
        _spawn.spriteArray = _sprites;
        _spawn.recommendSprite = new Sprite("recommend");
        // The sample block that spawned blocks are copied from; its children are made from the
        // config below.
        _spawn.blockSample = Add<Block>("Block", _templates, false).transform;
        using (JsonDocument _config = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Configs", "BlockConfig.json"))))
        {
            // Every distinct element offset of every shape in the config, as "x|y", ordered by y
            // and then by x, so "1|0" comes before "0|1".
            string[] _offsets = _config.RootElement.GetProperty("Block").EnumerateArray()
                .SelectMany(_b => _b.GetProperty("Elements").EnumerateArray().Select(_e => _e.GetString())).Distinct()
                .OrderBy(_e => int.Parse(_e.Split('|')[1])).ThenBy(_e => int.Parse(_e.Split('|')[0])).ToArray();
            foreach (string _offset in _offsets)
            {
                // One child per offset, named by it: Block.ResetRotate reads these names back as
                // grid offsets, so a different naming breaks rotation reset.
                GameObject _element = Make(_offset, _spawn.blockSample);
                // Sprite 1 is the first colour, not the empty one.
                _element.AddComponent<SpriteRenderer>().sprite = _sprites[1];
                _element.AddComponent<BlockElement>();
            }
        }
        Transform _dock = Make("Dock", _scene).transform;
        // Three dock slots, 3 units apart: x at 1.5, 4.5 and 7.5, all at y -4.5.
        _spawn.bottomAnchorObjects = new Transform[3];
        for (int _i = 0; _i < 3; _i++)
        {
            _spawn.bottomAnchorObjects[_i] = Make("Anchor" + _i, _dock).transform;
            _spawn.bottomAnchorObjects[_i].position = new Vector3(1.5f + _i * 3, -4.5f, 1);
        }

        Transform _pool = _game.objectPool.transform;
        // One inactive praise effect per word, each with a particle child, kept under the pool for
        // reuse.
        foreach (string _text in new[] { "Excellent", "Amazing", "Awesome" })
        {
            GameObject _effect = Make(_text, _pool, false);
            _effect.AddComponent<AutoHide>();
            Add<ParticleSystem>("Particle", _effect.transform);
        }
        // One block effect per colour, skipping the empty sprite, named after the colour's sprite.
        foreach (Sprite _sprite in _sprites.Skip(1))
        {
            Make("Block_Effect_" + _sprite.name, _pool, false).AddComponent<AutoHide>();
        }

        SoundManager _sound = _game.soundManager;
        // The manager's own AudioSource and a separate one for effects, so effects need not cut
        // the background music.
        _sound.gameObject.AddComponent<AudioSource>();
        _sound.soundFxSource = Add<AudioSource>("SoundFx", _sound.transform);
        _sound.myAudioMixer = new AudioMixer();
        _sound.bg_Sounds = new[] { new AudioClip("bg_1"), new AudioClip("bg_2") };
        _sound.buttonClick_Sfx = new AudioClip("button_click");
        _sound.die_Sfx = new AudioClip("die");
        _sound.collectLine_Sfx = new AudioClip("collect_line");
        _sound.selectBlock_Sfx = new AudioClip("select_block");
        _sound.dropBlock_Sfx = new AudioClip("drop_block");
        _sound.rotateBlock_Sfx = new AudioClip("rotate_block");
        _sound.blockWrong = new AudioClip("block_wrong");
        _sound.blockSpawnFly = new AudioClip("block_spawn_fly");
        _sound.lose_showVideo_sfx = new AudioClip("lose_show_video");

        // The UI is built while the root is still inactive, so UIManager's fields are all set
        // before it wakes.
        BuildUI(_game, Make("Canvas", _scene).transform);
        // Activating the root starts Awake and OnEnable on all active objects under it.
        _root.SetActive(true);
        return _game;
    }

    static void BuildUI(GameManager _game, Transform _canvas)
    {
        UIManager _ui = _game.uiManager;
        _ui.topBar = Make("TopBar", _canvas).transform;
        _ui.topBar.position = new Vector3(4.48f, 10, 0);
        _ui.topAnchor = Make("TopAnchor", _canvas).transform;
        _ui.topAnchor.position = new Vector3(4.48f, 10, 0);
        _ui.botBar = Make("BotBar", _canvas, false).transform;
        _ui.frame = Make("Frame", _canvas, false);
        _ui.titleAnimator = Add<Animator>("Title", _canvas);
        // An empty array: no bottom buttons exist in this scene.
        _ui.bottomButtons = new GameObject[0];
        _ui.restartButton = Make("RestartButton", _ui.botBar);
        _ui.pauseButton = Make("PauseButton", _ui.topBar);
        _ui.musicSprites = new[] { new Sprite("music_on"), new Sprite("music_off") };
        _ui.musicButton = Add<Image>("MusicButton", _ui.botBar).gameObject;
        _ui.textUiPool = Make("TextUIPool", _canvas).transform;
        // An inactive score text template with AutoHide, so each shown copy hides itself after its
        // set time.
        GameObject _scoreText = Make("Text", Make("ScoreTexts", _canvas).transform, false);
        _scoreText.AddComponent<Text>();
        _scoreText.AddComponent<AutoHide>();
        _game.score_TextObj = _scoreText;

        _ui.handTut = Add<Animator>("HandTut", _canvas, false).transform;
        Add<TextFxUGUI>("TutText", _ui.handTut);
        _ui.videoPanelTrans = Make("VideoPanel", _canvas, false).transform;
        Make("Panel", _ui.videoPanelTrans);

        _ui.newHighScorePanel = Make("NewHighScorePanel", _canvas, false).transform;
        _ui.congratTextTrans = Add<Image>("Congrat", _ui.newHighScorePanel, false).transform;
        Add<Image>("Text", _ui.congratTextTrans);
        _ui.bestCupTrans = Make("BestCup", _canvas, false).transform;
        GameObject _stars = Make("StarExplosion", _ui.bestCupTrans, false);
        _stars.AddComponent<AutoHide>();
        _stars.AddComponent<AudioSource>();
        _ui.newHighScoreObj = Make("NewHighScore", _canvas, false);
        _ui.newHighScoreObj.AddComponent<AutoHide>();
        Add<ParticleSystem>("Confetti", _ui.newHighScoreObj.transform);

        _ui.quitPopup = Make("QuitPopup", _canvas, false);
        Make("Panel", _ui.quitPopup.transform);
        _ui.ratePopup = Make("RatePopup", _canvas, false);
        Make("Panel", _ui.ratePopup.transform);

        _ui.scorePanel = Make("ScorePanel", _ui.topBar).transform;
        _ui.hightScore = Add<Text>("HightScore", _ui.scorePanel);
        _ui.score = Add<Text>("Score", _ui.scorePanel);
        Transform _bestPanel = Make("BestPanel", _ui.topBar).transform;
        _ui.hightScoreOnTop = Add<Text>("HighScoreOnTop", _bestPanel);
        Make("Image", _bestPanel);
        _ui.buttonsOnPause = new[] { Make("HomeButton", _ui.topBar).transform, Make("RestartOnPause", _ui.topBar).transform };
        // Scaled to zero, so the pause buttons start invisible though their objects are active.
        foreach (Transform _button in _ui.buttonsOnPause) _button.localScale = Vector3.zero;

        _ui.gameOverPanel = Add<AudioSource>("GameOverPanel", _canvas, false).transform;
        // Player.Show finds this panel and its "BestScoreTitle" child by name, so renaming either
        // breaks the screen report.
        Transform _main = Add<AudioSource>("Main_Panel", _ui.gameOverPanel).transform;
        Make("RateButton", _main);
        Add<Text>("BestScoreTitle", _main);
        _ui.gameOver_Score = Add<Text>("Score", _main);
        _ui.gameOver_HighScore = Add<Text>("HighScore", _main);

        GameObject _loading = Make("Loading", _canvas);
        _loading.AddComponent<Image>();
        _ui.loadingBar = Add<Image>("LoadingBar", _loading.transform).transform;
        // The loading bar starts empty.
        _ui.loadingBar.GetComponent<Image>().fillAmount = 0;
    }
}
