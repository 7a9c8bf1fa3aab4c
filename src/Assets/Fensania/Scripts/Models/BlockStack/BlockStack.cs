/*
 * Keeps every block in one master list and also in one of four block sets: pile, piece, tutorial
 * piece or hero. All additions and removals go through AddBlock and RemoveBlock so the list and
 * the sets change together, and each change raises a creation or deletion event for listeners.
 * Adding a block to the piece or the tutorial piece also creates a ShadowQuad, placed at the
 * pile's maximum level in that block's column. The walkability queries read a caller-supplied
 * BlockStackIndex and combine into GetWalkablePaths, which links standable cells in four
 * directions. ToJSON writes the blocks and the dimensions out as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fensania.Models;

namespace Fensania.Models {
	public class BlockStack {
        /// <summary>
        /// Master list that holds every block from all four sets; the emptiness and search methods
        /// below scan it.
        /// </summary>
        private List<Block> blocks;
		private BlockSet pile;
		private Piece piece;
		private Piece tutorialPiece;
		private BlockSet hero;
		private int rows;
		private int cols;
        /// <summary>
        /// Quads for piece blocks only. Tutorial-piece quads live in the separate list below, so
        /// each list can be cleared on its own.
        /// </summary>
        private List<ShadowQuad> shadowQuads;
        private List<ShadowQuad> tutorialShadowQuads;

		public BlockStack (int rows, int cols, int groundLevel) {
			this.blocks = new List<Block>();
			this.pile = new BlockSet ();
			this.piece = new Piece ();
			this.hero = new BlockSet ();
			this.tutorialPiece = new Piece();
			this.shadowQuads = new List<ShadowQuad> ();
			this.tutorialShadowQuads = new List<ShadowQuad> ();
			this.rows = rows;
			this.cols = cols;
			this.GroundLevel = groundLevel;
		}

        public IEnumerable<Block> Blocks {
			get{ return this.blocks; }
		}

		public BlockSet Pile {
			get{ return this.pile; }
		}

		public Piece Piece {
			get{ return this.piece; }
		}

		public Piece TutorialPiece {
			get{ return this.tutorialPiece; }
		}

		public BlockSet Hero {
			get{ return this.hero; }
		}

		public int Rows {
			get{ return this.rows; }
		}

		public int Cols {
			get{ return this.cols; }
		}

		public int GroundLevel {
			get;
			set;
		}

		public event EventHandler<BlockSetEventArgs> BlockCreated;
		public event EventHandler<BlockSetEventArgs> BlockDeleted;

		public event EventHandler<ShadowQuadEventArgs> ShadowQuadCreated;
		public event EventHandler<ShadowQuadEventArgs> ShadowQuadDeleted;

		public bool DoesPieceFullyIntersectTutorialPiece() {
			if (this.TutorialPiece != null && this.Piece != null)
				return this.TutorialPiece.FullyIntersects(this.Piece);
			else
				return false;
		}

		/// <summary>
		/// Clear runs first, so delete events fire for the old contents before the dimensions
		/// change.
		/// </summary>
		public void Resize (int rows, int cols, int groundLevel) {
			this.Clear ();
			this.rows = rows;
			this.cols = cols;
			this.GroundLevel = groundLevel;
		}

		public ShadowQuad GetShadowQuad(Block block) {
			// Searches only the piece quads. SingleOrDefault throws if two quads reference the
			// same block.
			return this.shadowQuads.Where (q => q.Block == block).SingleOrDefault();
		}

		public IEnumerable<Block> GetBlocks(int row, int col, int level) {
			// Linear scan of every block in every set for an exact match.
			return this.blocks.Where (block => block.Location.Row == row && block.Location.Col == col && block.Location.Level == level);
		}

		public bool IsLocationEmpty(int row, int col, int level) {
			foreach (Block block in this.Blocks) {
				if (block.Location.Row == row && block.Location.Col == col && block.Location.Level == level) {
					return false;
				}
			}

			return true;
		}

		public IEnumerable<Block> GetBlocks(int? row, int? col, int? level) {
			// A null coordinate acts as a wildcard. For example, GetBlocks(null, 3, null) returns
			// every block whose Col is 3, at any row and level.
			return this.blocks.Where (block => (row == null || (block.Location.Row == row && row != null)) &&
				(col == null || (block.Location.Col == col && col != null)) &&
				(level == null || (block.Location.Level == level && level != null)));
		}			

		public Block AddToPile (int row, int col, int level) {
			return this.AddBlock (this.Pile, row, col, level);
		}

		public void RemoveFromPile (Block block) {
			this.RemoveBlock (this.Pile, block);
		}

		public void ClearPile () {
			this.ClearBlockSet (this.Pile);
		}

		public Block AddToPiece (int row, int col, int level) {
			return this.AddBlock (this.Piece, row, col, level);
		}

		public Block AddToTutorialPiece(int row, int col, int level) {
			return this.AddBlock (this.TutorialPiece, row, col, level);
		}

		/// <summary>
		/// Removes only the block; its shadow quad remains until ClearPiece runs.
		/// </summary>
		public void RemoveFromPiece (Block block) {
			this.RemoveBlock (this.Piece, block);
		}

		public void ClearPiece () {
			this.ClearBlockSet (this.Piece);
			this.ClearShadowQuads ();
		}

		public void RemoveFromTutorialPiece (Block block) {
			this.RemoveBlock (this.TutorialPiece, block);
		}

		public void ClearTutorialPiece () {
			this.ClearBlockSet (this.TutorialPiece);
			this.ClearTutorialShadowQuads ();
		}

		public Block AddToHero (int row, int col, int level) {
			return this.AddBlock (this.Hero, row, col, level);
		}

		public void RemoveFromHero (Block block) {
			this.RemoveBlock (this.Hero, block);
		}

		public void ClearHero () {
			this.ClearBlockSet (this.Hero);
		}

		public void Clear () {
			this.ClearPile ();
			this.ClearPiece ();
			this.ClearHero ();
			this.ClearTutorialPiece ();
		}

		public bool IsInBounds (BlockStackLocation location) {
			// Rows and cols must lie within 1..Rows and 1..Cols. Levels need only be at least 1
			// and have no upper limit here.
			return location.Row >= 1 && location.Row <= this.Rows &&
				location.Col >= 1 && location.Col <= this.Cols &&
				location.Level >= 1;
		}

		public bool IsWalkable (BlockStackLocation location, BlockStackIndex blockStackIndex) {
			// A cell is standable when it is free or holds the hero, and a pile block sits
			// directly beneath it. For example, a pile block at (2,3,1) makes (2,3,2) walkable
			// unless something else occupies that cell.
			bool locationIsEmpty = blockStackIndex.IsLocationEmpty (location.Row, location.Col, location.Level);
			bool locationContainsHero = !blockStackIndex.HeroIndex.IsLocationEmpty (location.Row, location.Col, location.Level);
			bool locationContainsTerrain = !blockStackIndex.PileIndex.IsLocationEmpty (location.Row, location.Col, location.Level - 1);

			return (locationIsEmpty || locationContainsHero) && locationContainsTerrain;
		}

		public BlockStackLocation GetWalkableToLocation (BlockStackLocation startLocation, BlockStackVector direction, BlockStackIndex blockStackIndex) {
			// The direction is raised by one level so the search starts one step above the start
			// in the neighbouring column. With a flat direction (dr,dc,0) from level 3, the first
			// candidate is at level 4.
			direction = new BlockStackVector(direction.RowTranslation, direction.ColTranslation, direction.LevelTranslation + 1);
			BlockStackLocation nextLocation = startLocation.Translate (direction);

			if (!IsInBounds (nextLocation)) {
				return null;
			}

			// Descends one level at a time down to GroundLevel+1 and returns the first walkable
			// cell, which is the highest reachable one.
			for (; nextLocation.Level > this.GroundLevel; nextLocation = nextLocation.Translate(new BlockStackVector(0, 0, -1))) {
				bool locationIsEmpty = blockStackIndex.IsLocationEmpty (nextLocation.Row, nextLocation.Col, nextLocation.Level);
				bool locationContainsHero = !blockStackIndex.HeroIndex.IsLocationEmpty (nextLocation.Row, nextLocation.Col, nextLocation.Level);

				// Climbing is blocked when the cell above the start is occupied, and dropping is
				// blocked when the neighbouring cell at the start's level is occupied. At equal
				// levels neither test applies.
				bool isIntersectingOtherBlock =
					nextLocation.Level > startLocation.Level && !blockStackIndex.IsLocationEmpty(startLocation.Row, startLocation.Col, startLocation.Level + 1) ||
					nextLocation.Level < startLocation.Level && !blockStackIndex.IsLocationEmpty(startLocation.Row + direction.RowTranslation, startLocation.Col + direction.ColTranslation, startLocation.Level);

				if ((locationIsEmpty || locationContainsHero) && !isIntersectingOtherBlock) {
					if (this.IsWalkable (nextLocation, blockStackIndex)) {
						return nextLocation;
					}
				}
			}

			// Reached when no level in the neighbouring column qualifies.
			return null;
		}

		public IEnumerable<BlockStackLocation> GetWalkableFromLocations (BlockStackLocation endLocation, BlockStackVector direction, BlockStackIndex blockStackIndex) {
			List<BlockStackLocation> walkableLocations = new List<BlockStackLocation> ();

			// The reverse of GetWalkableToLocation: it starts one level below the end in the
			// neighbouring column and climbs upward.
			direction = new BlockStackVector(direction.RowTranslation, direction.ColTranslation, direction.LevelTranslation - 1);
			BlockStackLocation nextLocation = endLocation.Translate (direction);

			if (IsInBounds (nextLocation)) {
				// The pile must not be empty, because Max over an empty sequence throws. The bound
				// is recalculated on every iteration, and the scan stops one level above the
				// highest pile block.
				for (; nextLocation.Level <= this.Pile.Blocks.Max(block => block.Location.Level) + 1; nextLocation = nextLocation.Translate(new BlockStackVector(0, 0, 1))) {
					bool locationIsEmpty = blockStackIndex.IsLocationEmpty (nextLocation.Row, nextLocation.Col, nextLocation.Level);
					bool locationContainsHero = !blockStackIndex.HeroIndex.IsLocationEmpty (nextLocation.Row, nextLocation.Col, nextLocation.Level);

					bool isIntersectingOtherBlock =
						nextLocation.Level > endLocation.Level && !blockStackIndex.IsLocationEmpty(endLocation.Row, endLocation.Col, endLocation.Level + 1) ||
						nextLocation.Level < endLocation.Level && !blockStackIndex.IsLocationEmpty(endLocation.Row + direction.RowTranslation, endLocation.Col + direction.ColTranslation, endLocation.Level);

					if ((locationIsEmpty || locationContainsHero) && !isIntersectingOtherBlock) {
						if (this.IsWalkable (nextLocation, blockStackIndex)) {
							// Unlike GetWalkableToLocation, this collects every qualifying level
							// rather than stopping at the first.
							walkableLocations.Add (nextLocation);
						}
					}
				}
			}

			return walkableLocations;
		}

		public PathSet GetWalkablePaths (BlockStackIndex blockStackIndex) {
			PathSet pathSet = new PathSet ();

			foreach (Block block in this.Pile.Blocks) {
				// The cell on top of each pile block is the only candidate, since IsWalkable
				// requires pile directly below.
				BlockStackLocation walkableLocation = new BlockStackLocation(block.Location.Row, block.Location.Col, block.Location.Level + 1);

				// Verify That a Human Can Stand at the Location
				if (this.IsWalkable (walkableLocation, blockStackIndex)) {
					// Resolve Current Path
					Path path = pathSet.GetOrCreatePath (walkableLocation);

					// Resolve And Update Walkable Locations in Each Direction
					path.North = pathSet.GetOrCreatePath (this.GetWalkableToLocation (path, BlockStackVector.North (), blockStackIndex));
					// Each direction reuses the same path as its start location, because the path
					// is passed where a BlockStackLocation is expected.
					path.South = pathSet.GetOrCreatePath (this.GetWalkableToLocation (path, BlockStackVector.South (), blockStackIndex));
					path.East = pathSet.GetOrCreatePath (this.GetWalkableToLocation (path, BlockStackVector.East (), blockStackIndex));
					path.West = pathSet.GetOrCreatePath (this.GetWalkableToLocation (path, BlockStackVector.West (), blockStackIndex));
				}
			}

			return pathSet;
		}

		public bool IsHeroOnBlock (Block block) {
			// True when any hero block sits exactly one level above the given block in the same
			// row and col.
			foreach (Block heroBlock in this.hero.Blocks) {
				if (heroBlock.Location.Row == block.Location.Row && heroBlock.Location.Col == block.Location.Col && heroBlock.Location.Level == (block.Location.Level + 1)) {
					return true;
				}
			}

			return false;
		}

		public string ToJSON () {
			// The JSON is assembled by hand; only integers are written, so no string escaping
			// arises. The "Blocks" array holds every block, so pile and piece blocks appear again
			// in their own arrays. Hero and tutorial blocks appear only in "Blocks", and shadow
			// quads are not written.
			StringBuilder builder = new StringBuilder ();
		
			builder.Append ("{ ");

			builder.Append ("\"Blocks\" : [ ");
			// This flag puts ", " between entries only, never before the first one.
			bool isFirst = true;

			foreach (Block block in this.Blocks) {
				if (isFirst) {
					isFirst = false;
				} else {
					builder.Append(", ");
				}

				builder.Append ("{ ");
				builder.Append ("\"ObjectID\" : " + block.ObjectID + ", ");
				builder.Append ("\"Location\" : ");
				builder.Append ("{ ");
				builder.Append ("\"Row\" : " + block.Location.Row + ", ");
				builder.Append ("\"Col\" : " + block.Location.Col + ", ");
				builder.Append ("\"Level\" : " + block.Location.Level + " ");
				builder.Append ("} ");
				builder.Append ("}");
			}

			builder.Append (" ] ");

			builder.Append (", \"Pile\" : [ ");
			isFirst = true;

			foreach (Block block in this.Pile.Blocks) {
				if (isFirst) {
					isFirst = false;
				} else {
					builder.Append(", ");
				}

				builder.Append ("{ ");
				builder.Append ("\"ObjectID\" : " + block.ObjectID + ", ");
				builder.Append ("\"Location\" : ");
				builder.Append ("{ ");
				builder.Append ("\"Row\" : " + block.Location.Row + ", ");
				builder.Append ("\"Col\" : " + block.Location.Col + ", ");
				builder.Append ("\"Level\" : " + block.Location.Level + " ");
				builder.Append ("} ");
				builder.Append ("}");
			}

			builder.Append (" ] ");

			builder.Append (", \"Piece\" : [ ");
			isFirst = true;

			foreach (Block block in this.Piece.Blocks) {
				if (isFirst) {
					isFirst = false;
				} else {
					builder.Append(", ");
				}

				builder.Append ("{ ");
				builder.Append ("\"ObjectID\" : " + block.ObjectID + ", ");
				builder.Append ("\"Location\" : ");
				builder.Append ("{ ");
				builder.Append ("\"Row\" : " + block.Location.Row + ", ");
				builder.Append ("\"Col\" : " + block.Location.Col + ", ");
				builder.Append ("\"Level\" : " + block.Location.Level + " ");
				builder.Append ("} ");
				builder.Append ("}");
			}

			builder.Append (" ] ");

			// Output ends in the form , "Rows" : 10, "Cols" : 10, "GroundLevel" : 1}.
			builder.Append (", \"Rows\" : " + this.Rows + ", ");
			builder.Append ("\"Cols\" : " + this.Cols + ", ");
			builder.Append ("\"GroundLevel\" : " + this.GroundLevel);

			builder.Append( "}" );
			return builder.ToString ();
		}

		private Block AddBlock(BlockSet blockSet, int row, int col, int level) {
			// The block is added to the master list before its set, and BlockCreated fires before
			// any shadow quad exists, so listeners see the block first.
			Block block = new Block (this, row, col, level);
            this.blocks.Add(block);
			blockSet.AddBlock (block);

			if (this.BlockCreated != null) {
				this.BlockCreated (this, new BlockSetEventArgs (blockSet, block));
			}

			if (blockSet == this.Piece) {
				ShadowQuad quad = this.GetShadowQuad (block);

				if (quad == null) {
					// The quad sits at the level GetMaxLevel reports for the pile in this block's
					// row and col.
					int pileMaxLevel = this.pile.GetMaxLevel(block.Location.Row, block.Location.Col);
					BlockStackLocation shadowQuadLocation = new BlockStackLocation(block.Location.Row, block.Location.Col, pileMaxLevel);
					quad = new ShadowQuad (this, block, shadowQuadLocation);
					this.shadowQuads.Add (quad);

					if (this.ShadowQuadCreated != null) {
						this.ShadowQuadCreated (this, new ShadowQuadEventArgs (quad));
					}
				}
			} else if (blockSet == this.TutorialPiece) {
				// GetShadowQuad searches only the piece quads, so this lookup never finds a
				// tutorial quad.
				ShadowQuad quad = this.GetShadowQuad (block);

				if (quad == null) {
					int pileMaxLevel = this.pile.GetMaxLevel(block.Location.Row, block.Location.Col);
					BlockStackLocation shadowQuadLocation = new BlockStackLocation(block.Location.Row, block.Location.Col, pileMaxLevel);
					quad = new ShadowQuad (this, block, shadowQuadLocation);
					this.tutorialShadowQuads.Add (quad);

					if (this.ShadowQuadCreated != null) {
						this.ShadowQuadCreated (this, new ShadowQuadEventArgs (quad));
					}
				}
			}

			return block;
		}

		private void RemoveBlock (BlockSet blockSet, Block block) {
			// The block's shadow quad, if it has one, is left in place here.
			blockSet.RemoveBlock (block);
            this.blocks.Remove(block);

			if (this.BlockDeleted != null) {
				this.BlockDeleted (this, new BlockSetEventArgs (blockSet, block));
			}
		}

		private void ClearBlockSet (BlockSet blockSet) {
			// Copies the blocks first so that RemoveBlock does not change the collection being
			// enumerated.
			List<Block> blocksToRemove = new List<Block> ();

			foreach (Block block in blockSet.Blocks) {
				blocksToRemove.Add (block);
			}

			foreach (Block block in blocksToRemove) {
				this.RemoveBlock (blockSet, block);
			}
		}

		private void ClearShadowQuads () {
			// Delete events fire before the list is cleared, so handlers can still find the quad
			// through GetShadowQuad.
			foreach (ShadowQuad quad in this.shadowQuads) {
				if (this.ShadowQuadDeleted != null) {
					this.ShadowQuadDeleted (this, new ShadowQuadEventArgs (quad));
				}
			}

			this.shadowQuads.Clear ();
		}

		private void ClearTutorialShadowQuads () {
			// Mirrors ClearShadowQuads for the tutorial list.
			foreach (ShadowQuad quad in this.tutorialShadowQuads) {
				if (this.ShadowQuadDeleted != null) {
					this.ShadowQuadDeleted (this, new ShadowQuadEventArgs (quad));
				}
			}

			this.tutorialShadowQuads.Clear ();
		}
	}
}
