/*
 * Blocks carry a location inside a block stack, a back-reference to the stack that created them,
 * and a sequential ID that is unique within the process. Spatial tests such as IsInLineWith or
 * IsAdjacentTo pass both blocks' locations to BlockStackLocation. Move replaces the stored
 * location and then raises Moved with the kind of move. The three EventArgs classes carry a single
 * block, a move kind, or a block set paired with one of its blocks.
 */
using System;

namespace Fensania.Models {
	public class Block {
		/// <summary>
		/// Shared by every constructor so that concurrent block creation never hands out the same
		/// ID twice.
		/// </summary>
		private static readonly object _lock = new object();
		private static int lastObjectID = 0;

		private readonly int objectID;
		private readonly BlockStack owner;
		private BlockStackLocation location;

		public Block(BlockStack owner) {
			// (0,0,0) lies outside what BlockStack.IsInBounds accepts, because rows, cols and
			// levels start at 1 there.
			this.location = new BlockStackLocation(0, 0, 0);
			this.owner = owner;
			lock (_lock) {
				// Post-increment means the first block gets ID 0, the next gets 1, and so on.
				objectID = Block.lastObjectID++;
			}
		}

		public Block(BlockStack owner, int row, int col, int level) {
			this.location = new BlockStackLocation(row, col, level);
			this.owner = owner;
			lock (_lock) {
				objectID = Block.lastObjectID++;
			}
		}

		public BlockStack Owner {
			get{ return this.owner; }
		}

		public BlockStackLocation Location {
			get{ return this.location; }
		}

		public int ObjectID {
			get{ return this.objectID; }
		}

		public event EventHandler<BlockMoveEventArgs> Moved;

		public bool IsInLineWith(Block block) {
			return this.Location.IsInLineWith (block.Location);
		}

		public bool IsAdjacentTo(Block block) {
			return this.Location.IsAdjacentTo (block.Location);
		}

		public bool IsDirectlyBelow (Block block) {
			return this.Location.IsDirectlyBelow (block.Location);
		}

		public bool IsDirectlyAbove (Block block) {
			return this.Location.IsDirectlyAbove (block.Location);
		}

		/// <summary>
		/// Translates the current location, then defers to the location overload, so Moved is
		/// raised once per call.
		/// </summary>
		public void Move(BlockStackVector vector, BlockMoveKind blockMoveKind = BlockMoveKind.Relocate) {
			this.Move(this.Location.Translate(vector), blockMoveKind);
		}

		public void Move(BlockStackLocation location, BlockMoveKind blockMoveKind = BlockMoveKind.Relocate) {
			// Assigned before the event so handlers read the new Location; the old location is not
			// passed to them.
			this.location = location;

			if (this.Moved != null) {
				this.Moved (this, new BlockMoveEventArgs (blockMoveKind));
			}
		}
	}

	public class BlockEventArgs : EventArgs {
		private readonly Block block;

		public BlockEventArgs (Block block) {
			this.block = block;
		}

		public Block Block {
			get{ return this.block; }
		}
	}

	public class BlockMoveEventArgs : EventArgs {
		private readonly BlockMoveKind blockMoveKind;

		public BlockMoveEventArgs(BlockMoveKind blockMoveKind) {
			this.blockMoveKind = blockMoveKind;
		}

		public BlockMoveKind BlockMoveKind {
			get{ return this.blockMoveKind; }
		}
	}

	public class BlockSetEventArgs : EventArgs {
		private readonly BlockSet blockSet;
		private readonly Block block;

		public BlockSetEventArgs (BlockSet blockSet, Block block) {
			this.blockSet = blockSet;
			this.block = block;
		}

		public BlockSet BlockSet {
			get{ return this.blockSet; }
		}

		public Block Block {
			get{ return this.block; }
		}
	}
}
