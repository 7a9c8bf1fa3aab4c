/*
 * Builds new game pieces for a block stack. A weighted random size is narrowed by board width and
 * hero step count into a list of shapes, and one shape is picked. Its blocks are laid out around
 * an origin, and the piece is rotated into a random or requested plane. It is then placed at a
 * random row and column that keeps every block on the board and out of the hero's columns.
 * Placement starts high above the ground, and the piece is then bumped back down onto the stack.
 * One shared random generator drives the size, shape, plane and location choices.
 */
using Fensania.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fensania.Core
{
    public static class PieceFactory
    {
        /// <summary>
        /// Height, in levels above the stack's ground level, at which every candidate start
        /// location is set before the piece is bumped down; with a ground level of 0, candidates
        /// sit at level 8.
        /// </summary>
        public static readonly int NEW_PIECE_OFFSET_LEVEL = 8;

        /// <summary>
        /// Single generator shared by every method here; within one GenerateRandomPiece call it
        /// picks size, kind, plane index and start location, in that order.
        /// </summary>
        private static System.Random random = new System.Random();
        /// <summary>
        /// Weighted table read by a uniform index: six Small, three Medium and one Large out of ten
        /// entries give chances of 60%, 30% and 10% before GetEligiblePieceKinds may downgrade the
        /// size.
        /// </summary>
        private static PieceSize[] pieceSizeDistribution =
            new PieceSize[] {
                 PieceSize.Small, PieceSize.Small, PieceSize.Small, PieceSize.Small, PieceSize.Small, PieceSize.Small,
                 PieceSize.Medium, PieceSize.Medium, PieceSize.Medium,
                 PieceSize.Large
            };

        /// <summary>
        /// Entry point for ordinary spawning: board width and the hero step count gate which sizes
        /// are allowed, and the final kind is drawn uniformly from the eligible list.
        /// </summary>
        public static Piece GenerateRandomPiece(BlockStack blockStack, int currentHeroSteps)
        {
            // The drawn size is only an upper bound, because GetEligiblePieceKinds can still lower
            // it.
            var pieceSize = GetRandomPieceSize();

            var eligiblePieceKinds = GetEligiblePieceKinds(blockStack, pieceSize, currentHeroSteps);
            // Next excludes its upper bound, so indexes run from 0 to Count - 1; the Small list
            // always holds at least OneBlock, and every size ends in a non-empty list, so this
            // never indexes an empty list.
            var pieceKind = eligiblePieceKinds[random.Next(0, eligiblePieceKinds.Count)];
            return GeneratePiece(pieceKind, blockStack);
        }

        /// <summary>
        /// Overload with no fixed start row/column and no fixed plane, so both are chosen at
        /// random.
        /// </summary>
        public static Piece GeneratePiece(PieceKind pieceKind, BlockStack blockStack)
        {
            return GeneratePiece(pieceKind, blockStack, pieceStartLocation: null, rotationPlane: null);
        }

        /// <summary>
        /// To support water-fall starting logic within BlockStackLauncher, I'm exposing the ability to
        /// generate a piece kind on a specific BlockStackLocation within the provided blockStack.  For now this
        /// is just a row/col request.
        /// 
        /// Similarly, to give BlockStackLauncher the ability to specify the plane/rotation of a waterfall
        /// starting piece, the rotationPlane int will map to the possible piece kinds and specify which plane is
        /// used for this generation.
        /// </summary>
        public static Piece GeneratePiece(PieceKind pieceKind, BlockStack blockStack, BlockStackLocation pieceStartLocation, int? rotationPlane)
        {
            // Blocks are first built around the origin (0, 0, 0) in the base plane; the later
            // rotation and move act on these relative positions, and several shapes use negative
            // offsets from the origin.
            Piece piece = new Piece();
            piece.Kind = pieceKind;
            piece.Plane = FensaniaPlane.Planes[0]; // Start with a known good plane so that GetRandomStartLocation works in a base-level plane.
            // Facing rotations start at 0 and are reset to 0 again after the plane change below.
            piece.FacingDirectionRotations = 0;

            BlockStackLocation startLocation = new BlockStackLocation(0, 0, 0);

            // Each case adds that kind's blocks; a kind with no case adds none and leaves an empty
            // piece, which still goes through rotation and placement.
            switch (pieceKind)
            {
                case PieceKind.OneBlock:
                    AddBlocks_OneBlock(blockStack, piece, startLocation);
                    break;
                case PieceKind.TwoBlockBar:
                    AddBlocks_TwoBlockBar(blockStack, piece, startLocation);
                    break;
                case PieceKind.ThreeBlockBar:
                    AddBlocks_ThreeBlockBar(blockStack, piece, startLocation);
                    break;
                case PieceKind.FourBlockPanel:
                    AddBlocks_FourBlockPanel(blockStack, piece, startLocation);
                    break;
                case PieceKind.SixBlockPanel:
                    AddBlocks_SixBlockPanel(blockStack, piece, startLocation);
                    break;
                case PieceKind.EightBlocks:
                    AddBlocks_EightBlocks(blockStack, piece, startLocation);
                    break;
                case PieceKind.Corner:
                    AddBlocks_Corner(blockStack, piece, startLocation);
                    break;
                case PieceKind.LShape:
                    AddBlocks_LShape(blockStack, piece, startLocation);
                    break;
                case PieceKind.TShape:
                    AddBlocks_TShape(blockStack, piece, startLocation);
                    break;
                case PieceKind.QBert:
                    AddBlocks_QBert(blockStack, piece, startLocation);
                    break;
                case PieceKind.MickeyMouse:
                    AddBlocks_MickeyMouse(blockStack, piece, startLocation);
                    break;
                case PieceKind.FourBlockTwist:
                    AddBlocks_FourBlockTwist(blockStack, piece, startLocation);
                    break;
                case PieceKind.SquareDoughnut:
                    AddBlocks_SquareDoughnut(blockStack, piece, startLocation);
                    break;
                case PieceKind.OpposingCorners:
                    AddBlocks_OpposingCorners(blockStack, piece, startLocation);
                    break;
                case PieceKind.TacklingDummy:
                    AddBlocks_TacklingDummy(blockStack, piece, startLocation);
                    break;
                case PieceKind.Flower:
                    AddBlocks_Flower(blockStack, piece, startLocation);
                    break;
                case PieceKind.Snake:
                    AddBlocks_Snake(blockStack, piece, startLocation);
                    break;
                case PieceKind.SmallAirplane:
                    AddBlocks_SmallAirplane(blockStack, piece, startLocation);
                    break;
                case PieceKind.UShape:
                    AddBlocks_UShape(blockStack, piece, startLocation);
                    break;
                case PieceKind.FidgetSpinner:
                    AddBlocks_FidgetSpinner(blockStack, piece, startLocation);
                    break;
                case PieceKind.TotemPole:
                    AddBlocks_TotemPole(blockStack, piece, startLocation);
                    break;
                case PieceKind.Gorilla:
                    AddBlocks_Gorilla(blockStack, piece, startLocation);
                    break;
                case PieceKind.Voltron:
                    AddBlocks_Voltron(blockStack, piece, startLocation);
                    break;
                case PieceKind.Duck:
                    AddBlocks_Duck(blockStack, piece, startLocation);
                    break;
            }

            // Plane Assignment
            var pieceKindPlanes = FensaniaPlane.GetPlanes(piece.Kind);
            int planeIndex = random.Next(0, pieceKindPlanes.Length); // Now that the piece is setup, we can randomize the plane/rotation that it will be in.
            // A requested plane overrides the random one; an index at or past the end of the
            // kind's plane list falls back to 0, so 5 with three planes uses plane 0.
            if (rotationPlane != null)
            {
                planeIndex = rotationPlane.Value;
                if (planeIndex >= pieceKindPlanes.Length)
                {
                    planeIndex = 0;
                }
            }
            FensaniaPlane targetPlane = pieceKindPlanes[planeIndex];

            // Rotate to the new plane.
            var targetPlaneRotations = FensaniaGeometry.GetRotations(piece.Plane, targetPlane).ToList();
            // Only the element at index 1 of the rotation sequence is applied, so GetRotations
            // must yield at least two entries or the list indexer throws; afterwards the piece
            // records the target plane and restarts its facing count.
            piece.Rotate(targetPlaneRotations[1]);
            piece.Plane = targetPlane;
            piece.FacingDirectionRotations = 0;

            // Finalize the location within the block stack that it will appear.
            // This method checks the validity of the target orientation so there's no need
            // to try multiple different orientations for animation sake within the launcher.
            startLocation = GetRandomStartLocation(piece, blockStack);
            // A caller-fixed location replaces only the row and column; the level still comes from
            // the random search (ground level plus NEW_PIECE_OFFSET_LEVEL), and the given row and
            // column bypass the bounds and hero checks the search performs.
            if (pieceStartLocation != null)
            {
                startLocation = new BlockStackLocation(pieceStartLocation.Row, pieceStartLocation.Col, startLocation.Level);
            }
            // Without a fixed row/column, this is the same position the rotated test clone passed
            // its checks at, so the bounds and hero results carry over to the real piece.
            piece.Move(startLocation, BlockMoveKind.Relocate);

            // The new piece starts high above the top of the blocks and is bumped back down onto the block stack,
            // which makes it look like the piece drops into place.
            piece.BumpBackToBlockStack();

            return piece;
        }

        /// <summary>
        /// Tries every board cell in random order without repeats, moving a clone of the piece to
        /// each one. It stops at the first cell that keeps all blocks inside rows 1..Rows and
        /// columns 1..Cols and shares no row/column with any hero block. If no cell passes both
        /// tests, it returns the last in-bounds cell tried even though that cell touches a hero
        /// column, or null if no cell was in bounds.
        /// </summary>
        private static BlockStackLocation GetRandomStartLocation(Piece piece, BlockStack blockStack)
        {
            // Stays null until some candidate keeps the piece on the board; each later in-bounds
            // candidate overwrites it, so it ends as the last in-bounds one tried.
            BlockStackLocation result = null;
            List<BlockStackLocation> eligibleLocations = new List<BlockStackLocation>();
            // Rows and columns are 1-based; a 4 x 5 stack yields 20 candidates, all at the same
            // raised level.
            for (int row = 1; row <= blockStack.Rows; row++)
            {
                for (int col = 1; col <= blockStack.Cols; col++)
                {
                    // We're going to assign any row/col.
                    // But, we'll stack this in the beginning high above the blockstack so we can bump it back in sequence (to make it look like a dropping piece.)
                    eligibleLocations.Add(new BlockStackLocation(row, col, blockStack.GroundLevel + NEW_PIECE_OFFSET_LEVEL));
                }
            }

            // Trial moves happen on a clone, so the real piece keeps its position until the caller
            // moves it.
            Piece testPiece = new Piece();
            testPiece.CloneFrom(piece);
            while (eligibleLocations.Count > 0)
            {
                // A failed index is removed after each try, so every cell is tried at most once
                // and the loop runs at most Rows x Cols times.
                int randomIndex = random.Next(0, eligibleLocations.Count);
                var eligibleLocation = eligibleLocations[randomIndex];

                testPiece.Move(eligibleLocation, BlockMoveKind.Relocate);

                // Check to see if this will allow all blocks to be on the BlockStack.
                bool allBlocksOnGameBoard = false;
                // Only row and column are bounds-checked, not level; on a 5-column board, a block
                // landing at column 6 or column 0 fails the test.
                if (testPiece.Blocks.All(block => block.Location.Row >= 1 &&
                                               block.Location.Row <= blockStack.Rows &&
                                               block.Location.Col >= 1 &&
                                               block.Location.Col <= blockStack.Cols))
                {
                    allBlocksOnGameBoard = true;
                    result = eligibleLocation;
                }

                // Check to see if any of these blocks overlap where the hero block sits.
                bool blockLocationInvalid = false;
                // The hero test compares row and column only, so any piece block in the same
                // column stack as a hero block fails, whatever its level.
                if (testPiece.Blocks.Any(block => blockStack.Hero.Blocks.Any(heroBlock => heroBlock.Location.Row == block.Location.Row && heroBlock.Location.Col == block.Location.Col)))
                {
                    blockLocationInvalid = true;
                }

                // Is this a valid solution for where this piece should go?
                if (allBlocksOnGameBoard && !blockLocationInvalid)
                {
                    // The first candidate that passes both tests wins at once, so no further cells
                    // are tried.
                    return eligibleLocation;
                }

                // Delete a piece and keep trying.
                eligibleLocations.RemoveAt(randomIndex);
            }

            // Null only when no candidate kept the rotated piece inside the board, for example a
            // shape three cells wide on a two-column stack.
            return result; // In this case there's no available real estate...
        }

        /// <summary>
        /// Uniform index into the ten-entry table, so Small comes back six times in ten on average.
        /// </summary>
        private static PieceSize GetRandomPieceSize()
        {
            int pieceSizeIndex = random.Next(0, pieceSizeDistribution.Length);
            return pieceSizeDistribution[pieceSizeIndex];
        }

        /// <summary>
        /// Lowers the size in up to two steps, then lists the kinds for the final size. Large needs
        /// at least 6 columns and 50 hero steps; Medium needs at least 5 columns and 25 steps. For
        /// example, Large with 7 columns and 30 steps becomes Medium, while Large with 7 columns
        /// and 10 steps ends as Small. The row count is never consulted.
        /// </summary>
        private static List<PieceKind> GetEligiblePieceKinds(BlockStack blockStack, PieceSize pieceSize, int currentHeroSteps)
        {
            if (pieceSize == PieceSize.Large &&
                (blockStack.Cols < 6 || currentHeroSteps < 50))
            {
                pieceSize = PieceSize.Medium;
            }

            // This runs after the Large check, so a size just demoted from Large is tested again
            // here and can fall all the way to Small.
            if (pieceSize == PieceSize.Medium &&
                (blockStack.Cols < 5 || currentHeroSteps < 25))
            {
                pieceSize = PieceSize.Small;
            }

            var result = new List<PieceKind>();
            switch (pieceSize)
            {
                case PieceSize.Small:
                    result.Add(PieceKind.OneBlock);
                    // Boards narrower than 3 columns get OneBlock only; otherwise six small kinds
                    // are equally likely, 1/6 each.
                    if (blockStack.Cols >= 3)
                    {
                        result.Add(PieceKind.TwoBlockBar);
                        result.Add(PieceKind.FourBlockPanel);
                        result.Add(PieceKind.Corner);
                        result.Add(PieceKind.QBert);
                        result.Add(PieceKind.FourBlockTwist);
                    }
                    break;
                // Nine kinds, each picked with chance 1/9 once Medium survives the downgrade
                // checks.
                case PieceSize.Medium:
                    result.Add(PieceKind.ThreeBlockBar);
                    result.Add(PieceKind.MickeyMouse);
                    result.Add(PieceKind.SixBlockPanel);
                    result.Add(PieceKind.OpposingCorners);
                    result.Add(PieceKind.TacklingDummy);
                    result.Add(PieceKind.SmallAirplane);
                    result.Add(PieceKind.UShape);
                    result.Add(PieceKind.TotemPole);
                    result.Add(PieceKind.FidgetSpinner);
                    break;
                // Eight kinds, each 1/8; only boards with at least 6 columns and heroes with at
                // least 50 steps reach this case.
                case PieceSize.Large:
                    result.Add(PieceKind.LShape);
                    result.Add(PieceKind.TShape);
                    result.Add(PieceKind.SquareDoughnut);
                    result.Add(PieceKind.Flower);
                    result.Add(PieceKind.Snake);
                    result.Add(PieceKind.Gorilla);
                    result.Add(PieceKind.Voltron);
                    result.Add(PieceKind.Duck);
                    break;
            }

            return result;
        }

        /// <summary>
        /// A lone block at the origin, the only kind offered on boards under 3 columns.
        /// </summary>
        private static void AddBlocks_OneBlock(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
        }

        /// <summary>
        /// Two blocks side by side along the column axis, at columns 0 and 1.
        /// </summary>
        private static void AddBlocks_TwoBlockBar(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
        }

        /// <summary>
        /// Straight line across columns 0, 1 and 2 at the origin level.
        /// </summary>
        private static void AddBlocks_ThreeBlockBar(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
        }

        /// <summary>
        /// A 2 x 2 square covering rows 0-1 and columns 0-1, all at the origin level.
        /// </summary>
        private static void AddBlocks_FourBlockPanel(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // 4 block panel
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
        }

        /// <summary>
        /// Three rows by two columns, lying flat at the origin level.
        /// </summary>
        private static void AddBlocks_SixBlockPanel(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // 6 block panel
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col + 1, startLocation.Level));
        }

        /// <summary>
        /// A full 2 x 2 x 2 cube: every combination of row 0-1, column 0-1 and level 0-1.
        /// </summary>
        private static void AddBlocks_EightBlocks(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // 8 block cube
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level + 1));
        }

        /// <summary>
        /// Three of the four cells of a 2 x 2 square, with the cell at row 1, column 1 left empty.
        /// </summary>
        private static void AddBlocks_Corner(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // 3 block corner
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
        }

        /// <summary>
        /// Row of three across columns 0-2, with a fourth block under column 0 in row 1.
        /// </summary>
        private static void AddBlocks_LShape(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // L shape
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
        }

        /// <summary>
        /// Bar across columns 0-2 on row 0, with a two-block stem under column 1 in rows 1 and 2.
        /// </summary>
        private static void AddBlocks_TShape(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // T shape
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col + 1, startLocation.Level));
        }

        /// <summary>
        /// Three blocks at (row, col, level) offsets (0,0,0), (0,1,+1) and (-1,1,0). Each pair
        /// differs in two coordinates, so no two blocks share a face, and the shape reaches one row
        /// before the origin.
        /// </summary>
        private static void AddBlocks_QBert(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Q*bert
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col + 1, startLocation.Level));
        }

        /// <summary>
        /// Outer blocks at columns 0 and 2 on the origin level, with the middle block one level
        /// lower, so each end touches the middle only along an edge.
        /// </summary>
        private static void AddBlocks_MickeyMouse(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Mickey Mouse
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level - 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
        }

        /// <summary>
        /// Flat pair along columns 0-1, with one block out to row -1 beside column 1 and one
        /// stacked above column 0, so the shape extends along all three axes.
        /// </summary>
        private static void AddBlocks_FourBlockTwist(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // 4 block twist
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
        }

        /// <summary>
        /// A 3 x 3 ring of eight blocks around an empty centre at row 1, column 1.
        /// </summary>
        private static void AddBlocks_SquareDoughnut(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Square Doughnut
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col + 2, startLocation.Level));
        }

        /// <summary>
        /// Two three-block corners one level apart: on the origin level, cells (0,0), (0,1) and
        /// (-1,1); one level up, cells (0,1), (1,1) and (0,2). They join where row 0, column 1 is
        /// filled on both levels.
        /// </summary>
        private static void AddBlocks_OpposingCorners(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Opposing Corners
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level + 1));
        }

        /// <summary>
        /// Row 1 is filled across columns 0-2, row 0 only at columns 0 and 2, and one block sits
        /// above the middle of row 1.
        /// </summary>
        private static void AddBlocks_TacklingDummy(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Tackling Dummy
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level + 1));
        }

        /// <summary>
        /// Four blocks around cell (0,1) on the origin level; that cell itself is empty there and
        /// filled one level up instead.
        /// </summary>
        private static void AddBlocks_Flower(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Flower
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level + 1));
        }

        /// <summary>
        /// A column three levels tall at the origin cell, with one block reaching to row +1 at the
        /// bottom and one to row -1 at the top.
        /// </summary>
        private static void AddBlocks_Snake(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Snake
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 2));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col, startLocation.Level + 2));
        }

        /// <summary>
        /// A two-block body along rows -1 and 0 on the origin level, with a three-block crossbar
        /// one level up across columns -1 to +1, centred over the origin.
        /// </summary>
        private static void AddBlocks_SmallAirplane(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // SmallAirplane
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col - 1, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level + 1));
        }

        /// <summary>
        /// Row of three on the origin level, with posts one level up at columns 0 and 2, forming a
        /// U in the column/level plane.
        /// </summary>
        private static void AddBlocks_UShape(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // UShape
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level + 1));
        }        

        /// <summary>
        /// Four blocks around an empty centre at (0,1), one on each side; neighbours touch only at
        /// corners and none share a face.
        /// </summary>
        private static void AddBlocks_FidgetSpinner(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Fidget Spinner
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col + 1, startLocation.Level));
        }

        /// <summary>
        /// A column three levels tall at the origin cell, with arms at the middle level reaching to
        /// column -1 and row -1.
        /// </summary>
        private static void AddBlocks_TotemPole(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Totem Pole
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 2));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col - 1, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row - 1, startLocation.Col, startLocation.Level + 1));
        }

        /// <summary>
        /// Two-level legs at columns 0 and 2, with one block at level 2 over column 1, leaving
        /// column 1 empty on levels 0 and 1.
        /// </summary>
        private static void AddBlocks_Gorilla(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Gorilla
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level + 2));
        }

        /// <summary>
        /// A row of three along columns 0-2 and a column of three along rows 0-2 meet at the
        /// origin, with a raised block one level up at each far end, (0,2) and (2,0).
        /// </summary>
        private static void AddBlocks_Voltron(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Voltron
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level + 1));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col, startLocation.Level + 1));
        }

        /// <summary>
        /// Same layout as the T shape, with the bar on row 0 and the stem under column 1, plus one
        /// block on top of the stem's far end at row 2.
        /// </summary>
        private static void AddBlocks_Duck(BlockStack blockStack, Piece piece, BlockStackLocation startLocation)
        {
            // Duck
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row, startLocation.Col + 2, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 1, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col + 1, startLocation.Level));
            piece.AddBlock(new Block(blockStack, startLocation.Row + 2, startLocation.Col + 1, startLocation.Level + 1));
        }
    }
}
