/*
 * Holds blocks that move and turn as one unit and answers questions about their levels. List order
 * matters: the first block is the anchor that Move to a location, Rotate and BumpBackToBlockStack
 * measure from, so those need at least one block. BlockAdded and BlockRemoved come only from
 * AddBlock and RemoveBlock; CloneFrom and Fuse change the list silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensania.Core;

namespace Fensania.Models {
	public class BlockSet {
		private List<Block> blocks = new List<Block>();

		public IEnumerable<Block> Blocks {
			get{ return this.blocks; }
		}

		public event EventHandler<BlockEventArgs> BlockAdded;
		public event EventHandler<BlockEventArgs> BlockRemoved;

		public void AddBlock(Block block) {
			this.blocks.Add(block);

			if (this.BlockAdded != null) {
				this.BlockAdded(this, new BlockEventArgs(block));
			}
		}

		public void RemoveBlock(Block block) {
			// BlockRemoved is raised even when the block was not in the set.
			this.blocks.Remove(block);

			if (this.BlockRemoved != null) {
				this.BlockRemoved(this, new BlockEventArgs(block));
			}
		}

		public void CloneFrom(BlockSet blockSet) {
			// The copies are new Block objects with the same owner and coordinates, so the two
			// sets share no Block objects.
			this.blocks = blockSet.Blocks.Select(block => new Block(block.Owner, block.Location.Row, block.Location.Col, block.Location.Level)).ToList();
		}

		public void Move(BlockStackVector vector, BlockMoveKind blockMoveKind = BlockMoveKind.Relocate) {
			foreach (Block block in this.blocks) {
				block.Move(vector, blockMoveKind);
			}
		}

		public void Move(BlockStackLocation location, BlockMoveKind blockMoveKind = BlockMoveKind.Relocate) {
			// Example: first block at row 2, col 3, level 4 and a target at the same row and col
			// on level 7 give the vector (0, 0, 3) for every block.
			this.Move(location.Subtract(this.blocks[0].Location), blockMoveKind);
		}

		public void Rotate(BlockStackRotation rotation) {
			// The first block turns onto itself, so it stays the pivot for the blocks after it.
			foreach (Block block in this.blocks) {
				BlockStackVector offset = block.Location.Subtract(this.blocks[0].Location);
				int row = offset.RowTranslation;
				int col = offset.ColTranslation;
				int level = offset.LevelTranslation;

				// A row turn swaps col and level once per quarter turn; a negative count passes
				// the pair reversed to turn the other way. Col turns work on row and level, level
				// turns on row and col, applied in that order.
				for (int i = 0; i < rotation.RowRotations; i++) {
					FensaniaUtil.SwapAndInvertSecond(ref col, ref level);
				}

				for (int i = 0; i > rotation.RowRotations; i--) {
					FensaniaUtil.SwapAndInvertSecond(ref level, ref col);
				}

				for (int i = 0; i < rotation.ColRotations; i++) {
					FensaniaUtil.SwapAndInvertSecond(ref row, ref level);
				}

				for (int i = 0; i > rotation.ColRotations; i--) {
					FensaniaUtil.SwapAndInvertSecond(ref level, ref row);
				}

				for (int i = 0; i < rotation.LevelRotations; i++) {
					FensaniaUtil.SwapAndInvertSecond(ref row, ref col);
				}

				for (int i = 0; i > rotation.LevelRotations; i--) {
					FensaniaUtil.SwapAndInvertSecond(ref col, ref row);
				}

				block.Move(this.blocks[0].Location.Translate(new BlockStackVector(row, col, level)));
			}
		}

		public bool Intersects(BlockSet blockSet) {
			return this.blocks.Any(block => blockSet.Blocks.Any(other => other.Location.Equals(block.Location)));
		}

		public bool FullyIntersects(BlockSet blockSet) {
			// True when both sets cover exactly the same locations, however many blocks share one.
			return this.blocks.All(block => blockSet.Blocks.Any(other => other.Location.Equals(block.Location))) &&
				blockSet.Blocks.All(other => this.blocks.Any(block => block.Location.Equals(other.Location)));
		}

		public void Fuse(BlockSet pile) {
			// Takes in, down to the first gap, the pile blocks under each block, without raising BlockAdded.
			foreach (Block block in this.blocks.ToList()) {
				BlockStackLocation below = block.Location.Translate(new BlockStackVector(0, 0, -1));
				Block pileBlock = pile.Blocks.FirstOrDefault(other => other.Location.Equals(below));

				while (pileBlock != null) {
					this.blocks.Add(pileBlock);
					below = below.Translate(new BlockStackVector(0, 0, -1));
					pileBlock = pile.Blocks.FirstOrDefault(other => other.Location.Equals(below));
				}
			}
		}

		public void Merge(BlockSet blockSet) {
			// The snapshot lets RemoveBlock change the source list mid-loop; a block already here
			// leaves the source but is not added twice.
			foreach (Block block in blockSet.Blocks.ToList()) {
				blockSet.RemoveBlock(block);

				if (!this.blocks.Contains(block)) {
					this.AddBlock(block);
				}
			}
		}

		public int GetHeight() {
			if (this.blocks.Count == 0) {
				return 0;
			}

			// Gaps count: levels 2 and 5 give a height of 4.
			return this.blocks.Max(block => block.Location.Level) - this.blocks.Min(block => block.Location.Level) + 1;
		}

		/// <summary>
		/// For each row and col column, a run of consecutive levels that reaches the length adds
		/// all its blocks at once, then each later block of the run singly. Length 3 with levels 1,
		/// 2, 3, 4, 6 returns 1, 2, 3 and 4. A length of 0 or less returns every block.
		/// </summary>
		public IEnumerable<Block> GetBlocksInSequence(int length) {
			List<Block> blocksInSequence = new List<Block>();

			foreach (var column in this.blocks.GroupBy(block => new { block.Location.Row, block.Location.Col })) {
				List<Block> run = new List<Block>();

				foreach (Block block in column.OrderBy(block => block.Location.Level)) {
					if (run.Count > 0 && block.Location.Level != run[run.Count - 1].Location.Level + 1) {
						run.Clear();
					}

					run.Add(block);

					if (run.Count == length) {
						blocksInSequence.AddRange(run);
					} else if (run.Count > length) {
						blocksInSequence.Add(block);
					}
				}
			}

			return blocksInSequence;
		}

		public int GetMaxLevel() {
			// An empty set gives 0, the same as a set whose top block is at level 0.
			return this.blocks.Select(block => block.Location.Level).DefaultIfEmpty(0).Max();
		}

		public int GetMaxLevel(int row, int col) {
			return this.blocks.Where(block => block.Location.Row == row && block.Location.Col == col).Select(block => block.Location.Level).DefaultIfEmpty(0).Max();
		}

		public int GetMaxLevel(int row, int col, int level) {
			return this.blocks.Where(block => block.Location.Row == row && block.Location.Col == col && block.Location.Level < level).Select(block => block.Location.Level).DefaultIfEmpty(0).Max();
		}

		public IEnumerable<Block> GetFoundationBlocks() {
			int minLevel = this.blocks.Select(block => block.Location.Level).DefaultIfEmpty(0).Min();

			return this.blocks.Where(block => block.Location.Level == minLevel).ToList();
		}

		public void BumpBackToBlockStack() {
			BlockStack owner = this.blocks[0].Owner;

			// Shifts the set so its top block lands at the owner's GroundLevel plus Rows: with 0
			// and 5 and a top at level 8, the vector is (0, 0, -3).
			this.Move(new BlockStackVector(0, 0, owner.GroundLevel + owner.Rows - this.GetMaxLevel()));
		}
	}
}
