using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game in the scene that the example builds, as a player would find it.
static class Play
{
    public static GameManager game => GameManager.instance;

    // A saved game: rows from 7 down to 0, '.' an empty cell or a sprite id; the dock's block ids and used slots.
    public static GameManager Start(string _rows = null, string _dock = null, string _used = "", int _score = 0, string _prefsFile = null, bool _tutorialPassed = true, params (string key, int value)[] _prefs)
    {
        // Reset first, since it clears the preferences set below.
        Host.Reset(_prefsFile);
        if (_tutorialPassed) PlayerPrefs.SetInt(ConstantKey.TUTORIAL_01_PASSED, 1);
        foreach ((string _key, int _value) in _prefs) PlayerPrefs.SetInt(_key, _value);
        if (_rows != null)
        {
            string[] _lines = _rows.Split('/');
            PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, string.Concat(Enumerable.Range(0, 64).Select(_i => Cell(_lines[7 - _i % 8][_i / 8]) + ",")));
            PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, _dock);
            PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, _used);
            PlayerPrefs.SetInt(ConstantKey.CURRENT_SCORE, _score);
        }
        // Preferences are all written before the scene is built, so the game loads them on start.
        Scene.Build();
        // Three seconds of frames let start-up reach the playing state.
        Host.Run(3);
        return game;
    }

    // Runs frames until the condition holds (what other threads hand to the game reaches it in a frame), for five seconds at most.
    public static bool Until(Func<bool> _condition) => SpinWait.SpinUntil(() => { Host.Frame(); return _condition(); }, 5000);

    static string Cell(char _c) => _c == '.' ? "0" : _c.ToString();

    public static string Rows()
    {
        // The first line is the top row, y = 7, matching the layout Start takes.
        return string.Join("/", Enumerable.Range(0, 8).Select(_r => string.Concat(Enumerable.Range(0, 8).Select(_x => Value(_x, 7 - _r)))));
    }

    static string Value(int _x, int _y) => game.gridManager.GetGridValue(_x, _y) == 0 ? "." : game.gridManager.GetGridValue(_x, _y).ToString();

    public static Block Dock(int _slot) => game.spawnManager.PickBlockWithId(_slot).GetComponent<Block>();

    public static bool Active(Transform _t) => _t.gameObject.activeSelf;

    public const string Empty = "......../......../......../......../......../......../......../........";
    /// <summary>
    /// No two empty cells touch side by side or one above the other.
    /// </summary>
    public const string Checker = "1.1.1.1./.1.1.1.1/1.1.1.1./.1.1.1.1/1.1.1.1./.1.1.1.1/1.1.1.1./.1.1.1.1";
}
