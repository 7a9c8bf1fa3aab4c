/*
 * Builds a fixed 10×10×15 grid from a block collection so that later lookups index an array
 * instead of scanning every block. Rows and cols are 1-based, and levels are rebased to the lowest
 * level present in the input.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Fensania.Models {
  public class BlockSetIndex {
    private static readonly int MAX_ROWS = 10;
    private static readonly int MAX_COLS = 10;
    private static readonly int MAX_LEVELS = 15;

    private Block[,,] blocks = new Block[MAX_ROWS, MAX_COLS, MAX_LEVELS];
    /// <summary>
    /// Remains 0 when the input is empty, and every cell of the grid is then null.
    /// </summary>
    private int minLevel;

    public BlockSetIndex (IEnumerable<Block> blocks) {
      if (blocks.Count() > 0) {
        minLevel = blocks.Min(block => block.Location.Level);

        foreach (Block block in blocks) {
          // For example, with levels 3 to 5 and a block at (1,2,4), the block lands at [0,1,1]. A
          // later block at the same location overwrites an earlier one.
          this.blocks[block.Location.Row - 1, block.Location.Col - 1, block.Location.Level - minLevel] = block;
        }
      }
    }

    public Block GetBlock (int row, int col, int level) {
      // Applies the same shift as the constructor. If the position falls outside the grid, the
      // method returns null, so IsLocationEmpty reports that position as empty.
      row--;
      col--;
      level -= minLevel;

      if (row < 0 || row >= BlockSetIndex.MAX_ROWS ||
          col < 0 || col >= BlockSetIndex.MAX_COLS ||
          level < 0 || level >= BlockSetIndex.MAX_LEVELS) {
        return null;
      }

      return this.blocks[row, col, level];
    }

    public bool IsLocationEmpty(int row, int col, int level) {
      return this.GetBlock(row, col, level) == null;
    }
  }
}
