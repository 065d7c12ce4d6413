using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules that play rests on: full lines, the spawn rules, where a block fits, the bonus, the saved dock.
public class RuleTests
{
    /// <summary>
    /// The grid is indexed [x][y], and any nonzero value counts as filled.
    /// </summary>
    static int[][] Filled(IEnumerable<(int x, int y)> _cells)
    {
        int[][] _grid = Enumerable.Range(0, 8).Select(_x => new int[8]).ToArray();
        foreach ((int _x, int _y) in _cells) _grid[_x][_y] = 3;
        return _grid;
    }

    static IEnumerable<(int, int)> Row(int _y, int _skip = -1) => Enumerable.Range(0, 8).Where(_x => _x != _skip).Select(_x => (_x, _y));
    static IEnumerable<(int, int)> Column(int _x) => Enumerable.Range(0, 8).Select(_y => (_x, _y));

    [Fact]
    public void FullRowsAndColumnsAreFoundAndACrossingCellCountsOnce()
    {
        GridManager _grid = new GameObject("Grid").AddComponent<GridManager>();

        // A row with one gap at x = 5 clears nothing.
        Assert.Empty(_grid.CheckGrid(Filled(Row(2, 5))));
        int[][] _row = Filled(Row(2));
        Assert.Equal(8, _grid.CheckGridRow(_row).Count);
        Assert.Empty(_grid.CheckGridColumn(_row));
        // A full row yields its 8 cells, all at y = 2.
        Assert.All(_grid.CheckGrid(_row), _c => Assert.Equal(2, _c.y));

        int[][] _column = Filled(Column(6));
        Assert.Equal(8, _grid.CheckGridColumn(_column).Count);
        Assert.Empty(_grid.CheckGridRow(_column));

        int[][] _cross = Filled(Row(2).Concat(Column(6)));
        List<Vector2> _cleared = _grid.CheckGrid(_cross);
        // A full row and column share (6, 2): 8 + 8 - 1 = 15 distinct cells.
        Assert.Equal(15, _cleared.Count);
        Assert.Equal(15, _cleared.Distinct().Count());
    }

    [Fact]
    public void BestFitTriesEveryTurnOfARotatableBlock()
    {
        // The gap is three cells: (3, 4), (3, 5) and (4, 5). Best fit must turn a block to find
        // one that fills it.
        GameManager _game = Play.Start("11111111/11111111/111..111/111.1111/11111111/11111111/11111111/11111111", "1,1,1");

        Assert.Equal(12, _game.spawnManager.FindBestFitBlock());
    }

    [Fact]
    public void RuleFilterGivesAConfiguredBlockForEverySlotAtEverySpawnCountAndLoopsBack()
    {
        // Reset clears the static state that the spawn config reads.
        Host.Reset();
        SpawnManager _spawn = new GameObject("Spawn").AddComponent<SpawnManager>();
        _spawn.ConfigRule();
        HashSet<int> _blockIds = _spawn.blockConfig_Data.Select(_b => _b.id).ToHashSet();
        Assert.Contains(1, _blockIds);
        int _lastEnd = _spawn.loopConfig_Data.Max(_l => _l.end);
        Assert.True(_spawn.loopConfig_Data.Any(_l => _l.end == -1), "the last entry loops back");

        // Counting five past the last end checks that the count wraps back into the configured
        // range.
        for (int _count = 1; _count <= _lastEnd + 5; _count++)
        {
            for (int _slot = 1; _slot <= 3; _slot++)
            {
                _spawn.spawnCount = _count;
                int _id = _spawn.RuleFilter(_slot);
                Assert.True(_blockIds.Contains(_id), "spawn " + _count + " slot " + _slot + " gave " + _id);
                if (_count > _lastEnd) Assert.True(_spawn.spawnCount <= _lastEnd, "past the last entry the count goes back");
            }
        }
    }
}
