// The host's part: the player's input on the phone (a drag from the dock, a tap on a button, the back key, leaving the app), and what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Player
{
    /// <summary>
    /// Maps a tap name to its handler; the string is the command's optional number, which only
    /// "star" reads, and Do passes "0" when none is given, so the int.Parse there always gets
    /// digits.
    /// </summary>
    static readonly Dictionary<string, Action<GameManager, string>> buttons = new Dictionary<string, Action<GameManager, string>>
    {
        ["pause"] = (_g, _a) => _g.controllerManager.OnClickPause(),
        ["restart"] = (_g, _a) => _g.controllerManager.OnClickRestart(),
        ["gameover-restart"] = (_g, _a) => _g.controllerManager.OnClick_GameOverRestart(),
        ["music"] = (_g, _a) => _g.uiManager.OnClickMusic(),
        ["quit"] = (_g, _a) => _g.controllerManager.OnClickQuit(),
        ["quit-yes"] = (_g, _a) => _g.controllerManager.OnClickQuitYes(),
        ["rate"] = (_g, _a) => _g.controllerManager.OnClickRateGG(),
        ["star"] = (_g, _a) => _g.uiManager.OnClickStar(int.Parse(_a)),
        ["not-now"] = (_g, _a) => _g.uiManager.OnClickNotNowRate(),
        ["share"] = (_g, _a) => _g.controllerManager.OnClickShareFB(),
        ["leaderboard"] = (_g, _a) => _g.controllerManager.OnClickLeaderboard(),
        ["video"] = (_g, _a) => _g.uiManager.OnClickVideoToContinue(),
        ["no-video"] = (_g, _a) => _g.DoNotContinue(),
        ["privacy"] = (_g, _a) => _g.uiManager.OnClickPrivacyPolicy(),
    };

    public const string usage = "commands: drag SLOT COL ROW | tap " + "pause|restart|gameover-restart|music|quit|quit-yes|rate|star N|not-now|share|leaderboard|video|no-video|privacy" + " | escape | focus | wait SECONDS";

    // Runs one typed command, lets the game run about a second, and returns what the screen shows then.
    public static string Do(string _line)
    {
        GameManager _game = GameManager.instance;
        // Runs of spaces are ignored; a blank line only shows the screen, with no frames run.
        string[] _words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (_words.Length == 0) return Show();
        string _held = string.Empty;
        switch (_words[0])
        {
            // Exactly three integers are needed; a slot out of range still passes here and Drag
            // then does nothing.
            case "drag" when _words.Length == 4 && _words.Skip(1).All(_w => int.TryParse(_w, out _)):
                _held = Drag(int.Parse(_words[1]), int.Parse(_words[2]), int.Parse(_words[3]));
                break;
            // The name must be known and a third word, if any, an integer; words after it are
            // ignored, and "tap star" without a number acts as star 0.
            case "tap" when _words.Length >= 2 && buttons.ContainsKey(_words[1]) && (_words.Length == 2 || int.TryParse(_words[2], out _)):
                buttons[_words[1]](_game, _words.Length > 2 ? _words[2] : "0");
                break;
            case "escape":
                Host.PressKey(KeyCode.Escape);
                break;
            case "focus":
                // The app loses focus for one frame and gets it back, as when the player leaves
                // the app and returns.
                Host.SendFocus(false);
                Host.Frame();
                Host.SendFocus(true);
                break;
            // Parsed with the invariant culture, so "0.5" reads the same on every machine.
            case "wait" when _words.Length == 2 && float.TryParse(_words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float _seconds):
                Host.Run(_seconds);
                break;
            // A malformed or unknown command runs no frames and changes nothing.
            default:
                return usage + "\n";
        }
        // Every accepted command gets one more second, so "wait 2" runs three seconds in all.
        Host.Run(1);
        return _held + Show();
    }

    /// <summary>
    /// The last point set, in world units; Drag corrects from it.
    /// </summary>
    static Vector3 pointer;

    // The finger on the screen, in world units (the camera turns it into screen pixels).
    static void PointAt(Vector3 _world)
    {
        pointer = _world;
        Camera _camera = GameManager.instance.mainCam;
        // An orthographic size is half the view's height in world units, so this is world units
        // per pixel: size 5 on a 1000 pixel high screen gives 0.01, and a point 1 unit right of
        // the camera lands 100 pixels right of the centre.
        float _unit = 2 * _camera.orthographicSize / Screen.height;
        Vector3 _offset = _world - _camera.transform.position;
        Input.mousePosition = new Vector3(Screen.width / 2f + _offset.x / _unit, Screen.height / 2f + _offset.y / _unit, 0);
    }

    // Press the dock slot, move the finger until the block's first element is over the cell, release; returns the board as it is while held.
    public static string Drag(int _slot, int _column, int _row)
    {
        GameManager _game = GameManager.instance;
        // An empty slot number gives no touch and an empty board; Do still runs its second and
        // shows the screen.
        if (_slot < 0 || _slot >= _game.spawnManager.GetBottomBlocksCount()) return string.Empty;
        Transform _block = _game.spawnManager.PickBlockWithId(_slot).transform;
        // The cell's centre from cell (0, 0) and the cell pitch: with scaleCellSize 0.1, column 2
        // and row 3 lie 2.2 and 3.3 units away.
        Vector3 _cell = _game.gridManager.GetLowestGridObj(new Vector2(0, 0)).transform.position + new Vector3(_column, _row, 0) * (1 + _game.gridManager.scaleCellSize);
        PointAt(_block.position);
        _game.controllerManager.OnBeginTouch_Select_Block(_slot);
        Host.Run(0.1f);
        PointAt(_cell);
        // The game may hold the block off the finger, so each pass measures where the first
        // element landed and moves the finger by the gap; three half-second passes let the block
        // settle over the cell.
        for (int _pass = 0; _pass < 3; _pass++)
        {
            Host.Run(0.5f);
            Vector3 _first = _block.GetComponent<Block>().GetBlockElements()[0].transform.position;
            PointAt(pointer + new Vector3(_cell.x - _first.x, _cell.y - _first.y, 0));
        }
        Host.Run(0.5f);
        // Taken before release, so the ghost and hint marks of the held block show.
        string _held = "held over " + _column + "," + _row + ":\n" + Board();
        _game.controllerManager.OnEndTouch();
        return _held;
    }

    static string Board()
    {
        GameManager _game = GameManager.instance;
        if (_game.gridManager.GetAllGrid() == null) return string.Empty;
        StringBuilder _out = new StringBuilder();
        // Rows are printed from the top, so row 0 ends at the bottom as on screen.
        for (int _row = _game.gridManager.row - 1; _row >= 0; _row--)
        {
            _out.Append(_row).Append(" |");
            for (int _column = 0; _column < _game.gridManager.column; _column++)
            {
                int _value = _game.gridManager.GetGridValue(_column, _row);
                Transform _ghost = _game.gridManager.grid_Highest_Manager.gridTransforms[_column][_row];
                // A blank mark is no ghost, "h" a ghost drawn with the hint sprite, "g" any other
                // ghost.
                string _mark = !_ghost.gameObject.activeSelf ? " " : _ghost.GetComponent<SpriteRenderer>().sprite == _game.spawnManager.recommendSprite ? "h" : "g";
                _out.Append(' ').Append(_value > 0 ? _value.ToString() : ".").Append(_mark);
            }
            _out.Append('\n');
        }
        // The column labels are fixed at 0 to 7 and do not follow gridManager.column.
        return _out.Append("    0  1  2  3  4  5  6  7   (g ghost, h hint)\n").ToString();
    }

    public static string Show()
    {
        GameManager _game = GameManager.instance;
        UIManager _ui = _game.uiManager;
        StringBuilder _out = new StringBuilder(Board());
        List<string> _slots = new List<string>();
        for (int _i = 0; _i < _game.spawnManager.GetBottomBlocksCount(); _i++)
        {
            GameObject _block = _game.spawnManager.PickBlockWithId(_i);
            Block _bl = _block.GetComponent<Block>();
            // Element offsets are cut to whole cells; a slot whose block is inactive shows "used".
            _slots.Add(_i + ": " + (_block.activeSelf ? "block " + _bl.blockId + " " + string.Join(" ", _bl.localPosOfBlockElements.Select(_p => (int)_p.x + "|" + (int)_p.y)) : "used"));
        }
        _out.Append("dock  ").Append(string.Join("   ", _slots)).Append('\n');
        _out.Append("score ").Append(_ui.score.text).Append("   best ").Append(_ui.hightScoreOnTop.text).Append("   state ").Append(_game.gameState).Append("   ").Append(_ui.musicButton.GetComponent<UnityEngine.UI.Image>().sprite.name).Append('\n');
        List<string> _panels = new List<string>();
        if (_ui.handTut.gameObject.activeSelf) _panels.Add("tutorial hand");
        if (_game.controllerManager.isPauseClicked) _panels.Add("pause");
        if (_ui.quitPopup.activeSelf) _panels.Add("quit popup");
        if (_ui.ratePopup.activeSelf) _panels.Add("rate popup");
        if (_ui.videoPanelTrans.gameObject.activeSelf) _panels.Add("video panel");
        if (_ui.newHighScorePanel.gameObject.activeSelf) _panels.Add("new high score");
        if (_ui.gameOverPanel.gameObject.activeSelf)
        {
            Transform _main = _ui.gameOverPanel.Find("Main_Panel");
            _panels.Add("game over [" + _main.Find("BestScoreTitle").GetComponent<UnityEngine.UI.Text>().text + ": " + _ui.gameOver_HighScore.text + ", score " + _ui.gameOver_Score.text + "]");
        }
        _out.Append("panels ").Append(_panels.Count > 0 ? string.Join(", ", _panels) : "none").Append('\n');
        foreach (string _report in Host.reports) _out.Append("host: ").Append(_report).Append('\n');
        // Reports are cleared once printed, so each appears in one screen only.
        Host.reports.Clear();
        return _out.ToString();
    }
}
