/*
 * Checks the game's rules on the models, the controller and the managers directly, with no scene
 * or frame loop. Block-set tests build sets with Set and compare locations as strings through
 * Locations. Controller tests start a real FensaniaController through Game, which makes only
 * one-block pieces, so Land can steer the single block and push it down until it joins the pile.
 * Tutorial tests feed small XML documents built by Xml to a TutorialManager, then drive it by hand
 * with NextEvent, SetEventConditionComplete and Stop. The last tests check the high-score list and
 * the state manager's delayed transitions on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensania.Core;
using Fensania.Models;
using Fensania.Tutorial;
using LanroRex.Orchestration;
using Xunit;

namespace Fensania.Tests
{
    // The rules the game rests on, checked on the models, the controller and the managers without the scene.
    public class ModelTests
    {
        /// <summary>
        /// One level straight down with no row or col change; each MovePiece(Down) is one step of a
        /// fall.
        /// </summary>
        private static readonly BlockStackVector Down = new BlockStackVector(0, 0, -1);

        /// <summary>
        /// Tuples go in the order given, and the rotation test relies on that: the first tuple is
        /// its pivot.
        /// </summary>
        private static BlockSet Set(params (int Row, int Col, int Level)[] locations)
        {
            BlockSet set = new BlockSet();
            // Every block shares this one owner, whose 4 rows and ground level 10 decide where
            // BumpBackToBlockStack puts a set.
            BlockStack owner = new BlockStack(4, 6, 10);
            foreach ((int row, int col, int level) in locations)
            {
                set.AddBlock(new Block(owner, row, col, level));
            }
            return set;
        }

        /// <summary>
        /// Keeps the set's own order, so Assert.Equal also checks order; tests that don't care sort
        /// the result first.
        /// </summary>
        private static string[] Locations(IEnumerable<Block> blocks) => blocks.Select(block => block.Location.ToString()).ToArray();

        /// <summary>
        /// RandomPieceKind is false so that every piece is a single block, which Land's Single
        /// calls need. Start runs after both properties are set, so the first piece is already made
        /// with them.
        /// </summary>
        private static FensaniaController Game(TutorialManager tutorial = null)
        {
            FensaniaController game = new FensaniaController
            {
                TutorialMngr = tutorial ?? new TutorialManager("LinuxPlayer", false),
                RandomPieceKind = false
            };
            game.Start();
            return game;
        }

        // Steers the one block piece over row, col and lets it fall until the controller has dealt with its landing.
        private static void Land(FensaniaController game, int row, int col)
        {
            // Single throws unless the piece is one block, so Land only suits games made by Game.
            BlockStackLocation at = game.BlockStack.Piece.Blocks.Single().Location;
            // The difference from the current cell moves the block over the target in one call and
            // keeps its level.
            game.MovePiece(new BlockStackVector(row - at.Row, col - at.Col, 0));
            // The block object is kept because the piece then gets new blocks: once it has landed,
            // this block has left the piece and the loop stops. The cap of 12 only bounds the
            // loop.
            Block block = game.BlockStack.Piece.Blocks.Single();
            for (int i = 0; i < 12 && game.BlockStack.Piece.Blocks.Contains(block); i++)
            {
                game.MovePiece(Down);
            }
        }

        /// <summary>
        /// For example, Xml("type='command' action='A'") gives "&lt;tutorial&gt;&lt;event
        /// type='command' action='A' /&gt;&lt;/tutorial&gt;".
        /// </summary>
        private static string Xml(params string[] events) => "<tutorial>" + string.Concat(events.Select(e => "<event " + e + " />")) + "</tutorial>";

        [Fact]
        public void RotationTurnsAboutTheFirstBlockAndTheOppositeTurnUndoesIt()
        {
            // Five blocks spread over all three axes, with the pivot first, so that every turn
            // moves some block.
            BlockSet set = Set((3, 3, 5), (3, 4, 5), (4, 3, 5), (3, 3, 6), (2, 4, 7));
            string[] start = Locations(set.Blocks);
            Func<Block, int>[] axes = { block => block.Location.Row, block => block.Location.Col, block => block.Location.Level };
            for (int axis = 0; axis < 3; axis++)
            {
                for (int n = 1; n <= 3; n++)
                {
                    // Each n-step turn followed by its opposite must give back the exact start, in
                    // the same block order.
                    set.Rotate(new BlockStackRotation(axis == 0 ? n : 0, axis == 1 ? n : 0, axis == 2 ? n : 0));
                    set.Rotate(new BlockStackRotation(axis == 0 ? -n : 0, axis == 1 ? -n : 0, axis == 2 ? -n : 0));
                    Assert.Equal(start, Locations(set.Blocks));
                }
                // Coordinates on the turning axis must not change under a quarter turn about that
                // axis.
                int[] kept = set.Blocks.Select(axes[axis]).ToArray();
                BlockStackRotation quarter = new BlockStackRotation(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0);
                set.Rotate(quarter);
                Assert.Equal(kept, set.Blocks.Select(axes[axis]));
                Assert.Equal(start[0], Locations(set.Blocks)[0]);
                // The neighbour of the pivot along the next axis turns onto the third axis: a quarter, not a half turn.
                Block pivot = set.Blocks.First(), neighbour = set.Blocks.ElementAt(new[] { 1, 2, 2 }[axis]);
                Func<Block, int> from = axes[new[] { 1, 0, 0 }[axis]], to = axes[new[] { 2, 2, 1 }[axis]];
                Assert.Equal(from(pivot), from(neighbour));
                Assert.Equal(1, Math.Abs(to(neighbour) - to(pivot)));
                set.Rotate(quarter);
                set.Rotate(quarter);
                // Four quarter turns in all make a full turn, back to the start.
                set.Rotate(quarter);
                Assert.Equal(start, Locations(set.Blocks));
            }
        }

        /// <summary>
        /// Column 1, 1 of the pile has levels 3, 4, 6 and 7, with a gap at 5. Fuse takes in 6 and 7
        /// below the piece's 1, 1, 8 but not 3 and 4, and not 2, 2, 7 from another column. The
        /// merge then removes all four blocks from the piece, while the pile gains only the two
        /// blocks it did not already hold: 6 + 2 = 8 distinct blocks.
        /// </summary>
        [Fact]
        public void FuseTakesInThePileColumnDownToTheFirstGapAndMergeMovesEachBlockOnce()
        {
            BlockSet pile = Set((1, 1, 3), (1, 1, 4), (1, 1, 6), (1, 1, 7), (2, 2, 7), (5, 5, 3));
            BlockSet piece = Set((1, 1, 8), (1, 2, 8));
            int pieceAdded = 0, pileAdded = 0, pieceRemoved = 0;
            piece.BlockAdded += (sender, e) => pieceAdded++;
            piece.Fuse(pile);
            // Taking in pile blocks raises no BlockAdded on the piece.
            Assert.Equal(0, pieceAdded);
            Assert.Equal(new[] { "1, 1, 6", "1, 1, 7", "1, 1, 8", "1, 2, 8" }, Locations(piece.Blocks).OrderBy(l => l));
            // Height 3 is the column run 6, 7, 8, and that is also the only run of at least 3.
            Assert.Equal(3, piece.GetHeight());
            Assert.Equal(3, piece.GetBlocksInSequence(3).Count());
            Assert.Empty(piece.GetBlocksInSequence(4));

            pile.BlockAdded += (sender, e) => pileAdded++;
            piece.BlockRemoved += (sender, e) => pieceRemoved++;
            pile.Merge(piece);
            Assert.Empty(piece.Blocks);
            Assert.Equal(4, pieceRemoved);
            Assert.Equal(2, pileAdded);
            Assert.Equal(8, pile.Blocks.Count());
            Assert.Equal(8, pile.Blocks.Distinct().Count());
        }

        [Fact]
        public void SequencesAreUnbrokenColumnRunsAndTheFoundationIsTheLowestLevel()
        {
            // Column 1, 1 is given out of order to show the run is found by level, not by
            // insertion. Column 2, 2 holds two runs of 2 (3–4 and 6–7), and 3, 3 a run of 3 with a
            // lone block at 7.
            BlockSet set = Set((1, 1, 5), (1, 1, 3), (1, 1, 6), (1, 1, 4), (2, 2, 3), (2, 2, 4), (2, 2, 6), (2, 2, 7),
                (3, 3, 3), (3, 3, 4), (3, 3, 5), (3, 3, 7), (4, 4, 9));
            IEnumerable<Block> sequence = set.GetBlocksInSequence(3).ToList();
            Assert.Equal(new[] { "1, 1, 3", "1, 1, 4", "1, 1, 5", "1, 1, 6", "3, 3, 3", "3, 3, 4", "3, 3, 5" },
                Locations(sequence).OrderBy(l => l));
            // Only blocks on the lowest level of the set count as foundation, here level 3; 4, 4,
            // 9 and the higher blocks do not.
            Assert.Equal(new[] { "1, 1, 3", "2, 2, 3", "3, 3, 3" }, Locations(set.GetFoundationBlocks()));
        }

        [Fact]
        public void BumpBackPutsTheTopBlockAtGroundLevelPlusRows()
        {
            // The owner is 4 rows by 6 cols at ground level 10: the top goes to level 14.
            BlockSet high = Set((2, 3, 20), (2, 4, 21), (3, 3, 20));
            // The whole set shifts by one amount: the top 21 goes to 14, so every block moves down
            // 7 and 20 becomes 13.
            high.BumpBackToBlockStack();
            Assert.Equal(new[] { "2, 3, 13", "2, 4, 14", "3, 3, 13" }, Locations(high.Blocks));
            BlockSet low = Set((1, 1, 1), (1, 1, 2));
            // A low set shifts up instead: the top 2 goes to 14, a shift of 12, so 1 becomes 13.
            low.BumpBackToBlockStack();
            Assert.Equal(new[] { "1, 1, 13", "1, 1, 14" }, Locations(low.Blocks));
        }

        [Fact]
        public void GeneratedPiecesStayOnTheBoardAtTheTopAndOutOfTheHeroColumn()
        {
            // The hero sits in column 2, 2; with ground level 3 and 5 rows, every piece must top
            // out at level 8.
            BlockStack stack = new BlockStack(5, 5, 3);
            stack.AddToHero(2, 2, 4);
            List<Piece> pieces = new List<Piece>();
            // Every non-empty kind is made 10 times in each of its planes, then 300 random pieces,
            // to cover the random placement.
            foreach (PieceKind kind in Enum.GetValues<PieceKind>().Where(kind => kind != PieceKind.Empty))
            {
                for (int plane = 0; plane < FensaniaPlane.GetPlanes(kind).Length; plane++)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        pieces.Add(PieceFactory.GeneratePiece(kind, stack, null, plane));
                    }
                }
            }
            for (int i = 0; i < 300; i++)
            {
                pieces.Add(PieceFactory.GenerateRandomPiece(stack, i % 60));
            }
            foreach (Piece piece in pieces)
            {
                Assert.All(piece.Blocks, block => Assert.True(stack.IsInBounds(block.Location), piece.Kind + " " + block.Location));
                Assert.Equal(stack.GroundLevel + stack.Rows, piece.GetMaxLevel());
                Assert.DoesNotContain(piece.Blocks, block => block.Location.Row == 2 && block.Location.Col == 2);
            }
        }

        /// <summary>
        /// The starting pile has 25 blocks, so landing one more gives 26, and the block rests at 4,
        /// 4, 4.
        /// </summary>
        [Fact]
        public void ALandingPieceFusesWithThePileAndANewPieceComesAtTheTop()
        {
            FensaniaController game = Game();
            int generated = 0;
            game.PieceGenerated += (sender, e) => generated++;
            Land(game, 4, 4);
            Assert.Equal(1, generated);
            Assert.Equal(26, game.BlockStack.Pile.Blocks.Count());
            Assert.Contains(game.BlockStack.Pile.Blocks, block => block.Location.Equals(new BlockStackLocation(4, 4, 4)));
            Assert.Single(game.BlockStack.Piece.Blocks);
            // The new piece comes at the top, level 8, as in the generation test.
            Assert.Equal(8, game.BlockStack.Piece.GetMaxLevel());
        }

        [Fact]
        public void APileOverFiveLevelsLosesItsBottomLevelAndTheStackLevelRises()
        {
            FensaniaController game = Game();
            BlockStack stack = game.BlockStack;
            // Column 5, 5 gets levels 4 to 7 so that the landing block at 8 makes it too tall.
            for (int level = 4; level <= 7; level++)
            {
                stack.AddToPile(5, 5, level);
            }
            // The extra block under the hero keeps it standing once level 3 is removed; without it
            // the GameOver handler fails the test.
            stack.AddToPile(2, 2, 4);
            stack.Hero.Blocks.Single().Move(new BlockStackLocation(2, 2, 5));
            List<int> stackLevels = new List<int>();
            game.StackLevelChanged += (sender, e) => stackLevels.Add(game.CurrentStackLevel);
            game.GameOver += (sender, e) => Assert.Fail("game over: " + e.Reason);
            Land(game, 5, 5);
            // The stack level changes once, to 2. Level 3 is gone, so ground is 4 and the next
            // piece tops out at 4 + 5 = 9.
            Assert.Equal(new[] { 2 }, stackLevels);
            Assert.Equal(4, stack.GroundLevel);
            Assert.Equal(new[] { "2, 2, 4", "5, 5, 4", "5, 5, 5", "5, 5, 6", "5, 5, 7", "5, 5, 8" }, Locations(stack.Pile.Blocks).OrderBy(l => l));
            Assert.Equal(9, stack.Piece.GetMaxLevel());
        }

        [Fact]
        public void TheHeroRouteLeadsToTheHighestSpotItCanReach()
        {
            FensaniaController game = Game();
            foreach ((int row, int col, int level) in new[] { (4, 2, 4), (5, 2, 4), (5, 2, 5), (5, 5, 4), (5, 5, 5), (5, 5, 6) })
            {
                game.BlockStack.AddToPile(row, col, level);
            }
            // The top of 5, 5 is higher still, but two levels up from every side.
            game.UpdateHeroRoute();
            // From 2, 2, 4 the route climbs at most one level per step: over 4, 2, 4 to level 5,
            // then over 5, 2, 5 to level 6.
            Assert.Equal(new[] { "2, 2, 4", "3, 2, 4", "4, 2, 5", "5, 2, 6" }, game.HeroRoute.Paths.Select(path => path.ToString()));
        }

        [Fact]
        public void TheHeroFallsWhenItsFoundationBlockGoesAndTheGameEnds()
        {
            FensaniaController game = Game();
            List<string> events = new List<string>();
            game.HeroFell += (sender, e) => events.Add("fell");
            game.GameOver += (sender, e) => events.Add(e.Reason.ToString());
            // The 24 detaches leave only the block under the hero, and none of them raises an
            // event.
            for (int i = 0; i < 24; i++)
            {
                game.DetachRandomFoundationBlock();
            }
            Assert.Empty(events);
            Assert.Equal(new[] { "2, 2, 3" }, Locations(game.BlockStack.Pile.Blocks));
            game.DetachRandomFoundationBlock();
            // The hero falls before the game ends, and the events come in that order.
            Assert.Equal(new[] { "fell", nameof(GameOverReason.HeroFell) }, events);
        }

        [Fact]
        public void APieceMovedDownOntoTheHeroCrushesItButNotOneMovedSideways()
        {
            FensaniaController game = Game();
            List<string> events = new List<string>();
            game.HeroCrushed += (sender, e) => events.Add("crushed");
            game.GameOver += (sender, e) => events.Add(e.Reason.ToString());
            BlockStackLocation at = game.BlockStack.Piece.Blocks.Single().Location;
            // The piece is moved to 2, 3, 4, beside the hero at 2, 2, 4.
            game.MovePiece(new BlockStackVector(2 - at.Row, 3 - at.Col, 4 - at.Level));
            // West would enter the hero's cell; the piece stays put and nothing is crushed.
            game.MovePiece(BlockStackVector.West());
            Assert.Equal("2, 3, 4", game.BlockStack.Piece.Blocks.Single().Location.ToString());
            Assert.Empty(events);
            // This goes back one col and up one level, to right above the hero, so the next step
            // down lands on it.
            game.MovePiece(new BlockStackVector(0, -1, 1));
            game.MovePiece(Down);
            Assert.Equal(new[] { "crushed", nameof(GameOverReason.HeroCrushed) }, events);
        }

        [Fact]
        public void NoRoomForANewPieceEndsTheGameWithBlockStackFull()
        {
            FensaniaController game = Game();
            GameOverReason? reason = null;
            game.GameOver += (sender, e) => reason = e.Reason;
            // Filling level 8 over all 25 cells leaves no room at the top, where new pieces
            // appear.
            for (int row = 1; row <= 5; row++)
            {
                for (int col = 1; col <= 5; col++)
                {
                    game.BlockStack.AddToPile(row, col, 8);
                }
            }
            game.GeneratePiece();
            Assert.Equal(GameOverReason.BlockStackFull, reason);
        }

        [Fact]
        public void AFoundationBlockDetachesAfterTheIntervalSoonerAsTheHeroClimbs()
        {
            FensaniaController game = Game();
            // With these settings the interval falls by 4 s per hero level, down to a floor of 3
            // s.
            game.RandomDetachStartingIntervalSeconds = 10f;
            game.RandomDetachDecreaseSecondsOnLevelChange = 4f;
            game.RandomDetachMinimumSeconds = 3f;
            int detached = 0;
            game.BlockDetached += (sender, e) => detached++;
            // Level 1: 10 s; level 2: 6 s; level 3: 2 s, held at the 3 s minimum.
            float[] intervals = { 10f, 6f, 3f };
            for (int level = 1; level <= 3; level++)
            {
                Assert.Equal(level, game.CurrentHeroLevel);
                // Just under the interval nothing new detaches; 0.2 s more crosses it.
                game.Tick(intervals[level - 1] - 0.1f);
                Assert.Equal(level - 1, detached);
                game.Tick(0.2f);
                Assert.Equal(level, detached);
                // The column built east of the hero reaches one level above the hero's cell. On
                // level 1 it is the single block 2, 3, 4, so MoveHero(East) climbs onto it and the
                // hero level rises.
                for (int below = 4; below <= level + 3; below++)
                {
                    game.BlockStack.AddToPile(2, 2 + level, below);
                }
                game.MoveHero(BlockStackVector.East());
            }
        }

        [Fact]
        public void ARunningTutorialRestrictionBlocksForbiddenCommandsAndAllowedDetachesCompleteTheCondition()
        {
            TutorialManager tutorial = new TutorialManager("LinuxPlayer", false);
            FensaniaController game = Game(tutorial);
            // A two-block bar is used so that the turns below would change its locations.
            game.GeneratePiece(PieceKind.TwoBlockBar);
            BlockStackLocation at = game.BlockStack.Piece.Blocks.First().Location;
            game.MovePiece(new BlockStackVector(3 - at.Row, 3 - at.Col, 0));
            game.RandomDetachStartingIntervalSeconds = 1f;
            int detached = 0;
            game.BlockDetached += (sender, e) => detached++;
            // The first restriction allows only DROP_PIECE, the second only DETACH_BLOCK, and then
            // a condition waits for a detach.
            tutorial.LoadTutorialFromXml(Xml("type='restriction' cmds='DROP_PIECE'", "type='restriction' cmds='DETACH_BLOCK'", "type='condition' action='BLOCK_DETACHED'"));
            tutorial.Start();
            tutorial.NextEvent(0f);
            string[] start = Locations(game.BlockStack.Piece.Blocks);
            game.MovePiece(BlockStackVector.North());
            FensaniaPlane otherPlane = game.BlockStack.Piece.Plane == FensaniaPlane.ColRow ? FensaniaPlane.RowLevel : FensaniaPlane.ColRow;
            game.RotatePiece(1);
            game.RotatePiece(otherPlane);
            game.Tick(2f);
            // Moving north and both turns were refused, and the 2 s tick detached nothing although
            // the interval is 1 s.
            Assert.Equal(start, Locations(game.BlockStack.Piece.Blocks));
            Assert.Equal(0, detached);
            game.MovePiece(Down);
            // A move down counts as DROP_PIECE and goes through, so the top falls from 8 to 7.
            Assert.Equal(7, game.BlockStack.Piece.GetMaxLevel());

            tutorial.NextEvent(0f);
            tutorial.NextEvent(0f);
            Assert.True(tutorial.IsWaitingOnCondition);
            // Under DETACH_BLOCK the timer detaches one block, and that detach meets the waiting
            // condition.
            game.Tick(1.1f);
            Assert.Equal(1, detached);
            Assert.False(tutorial.IsWaitingOnCondition);
            tutorial.Stop();
            start = Locations(game.BlockStack.Piece.Blocks);
            // Once the tutorial is stopped, the plane turn refused earlier now changes the piece.
            game.RotatePiece(otherPlane);
            Assert.NotEqual(start, Locations(game.BlockStack.Piece.Blocks));
        }

        [Fact]
        public void TutorialEventsComeInOrderWithTheirAttributes()
        {
            TutorialManager tutorial = new TutorialManager("LinuxPlayer", false);
            tutorial.LoadTutorialFromXml(Xml(
                "type='command' action='GENERATE_PIECE' piecekind='Corner' rotationplane='2' row='4' col='3' level='7' text='Here' textJoystick='Stick'",
                "type='restriction' cmds='MOVE_PIECE,DROP_PIECE' text='Steer'",
                "type='condition' action='ROTATE_BOARD' conditionvalue='1'"));
            tutorial.Start();
            TutorialEvent command = tutorial.NextEvent(0f);
            // Action matching ignores case.
            Assert.True(command.isCommandAction("generate_piece"));
            Assert.Equal(("Corner", 2, 4, 3, 7, "Here", "Stick"),
                (command.PieceKindString, command.RotationPlane, command.Row, command.Col, command.Level, command.Text, command.TextJoystick));
            TutorialEventRestriction restriction = Assert.IsType<TutorialEventRestriction>(tutorial.NextEvent(0f));
            // The cmds attribute is split on commas into separate names.
            Assert.Equal(new[] { "MOVE_PIECE", "DROP_PIECE" }, restriction.RestrictionList);
            Assert.Equal("Steer", restriction.Text);
            TutorialEventCondition condition = Assert.IsType<TutorialEventCondition>(tutorial.NextEvent(0f));
            Assert.Equal(("ROTATE_BOARD", "1"), (condition.Action, condition.ConditionValue));
            // IsCondition ignores the action's case but needs the value to match: "-1" does not
            // meet "1".
            Assert.True(tutorial.IsCondition("rotate_board", "1"));
            Assert.False(tutorial.IsCondition("ROTATE_BOARD", "-1"));
        }

        [Fact]
        public void TutorialRestrictionsAllowOnlyTheirCommands()
        {
            TutorialManager tutorial = new TutorialManager("LinuxPlayer", false);
            tutorial.LoadTutorialFromXml(Xml("type='restriction' cmds='ROTATE_PIECE,MOVE_PIECE'", "type='condition' action='MERGE_WITH_PILE'", "type='restriction'"));
            tutorial.Start();
            // Before the first restriction, any command is allowed.
            Assert.True(tutorial.IsAllowableCmd("DROP_PIECE"));
            tutorial.NextEvent(0f);
            Assert.True(tutorial.IsAllowableCmd("MOVE_PIECE"));
            Assert.True(tutorial.IsAllowableCmd("ROTATE_PIECE"));
            Assert.False(tutorial.IsAllowableCmd("DROP_PIECE"));
            // Once a condition is met, only NO_CMD is allowed until the next restriction.
            tutorial.NextEvent(0f);
            tutorial.SetEventConditionComplete();
            Assert.False(tutorial.IsAllowableCmd("MOVE_PIECE"));
            Assert.True(tutorial.IsAllowableCmd("NO_CMD"));
            // A restriction with no commands of its own keeps the one before it.
            tutorial.NextEvent(0f);
            Assert.True(tutorial.IsAllowableCmd("MOVE_PIECE"));
            Assert.False(tutorial.IsAllowableCmd("DROP_PIECE"));
        }

        [Fact]
        public void TheNextTutorialEventWaitsForItsTimeAndForAConditionToBeMet()
        {
            TutorialManager tutorial = new TutorialManager("LinuxPlayer", false);
            tutorial.LoadTutorialFromXml(Xml("type='command' action='A' timeToNextEventSeconds='2'", "type='condition' action='MERGE_WITH_PILE'",
                "type='command' action='B'"));
            tutorial.Start();
            Assert.Equal("A", tutorial.NextEvent(0f).Action);
            // After A, its 2 s wait must pass first: 1.5 s gives null, and 0.5 s more brings the
            // condition.
            Assert.Null(tutorial.NextEvent(1.5f));
            Assert.True(tutorial.isWaitingForNextEvent());
            Assert.IsType<TutorialEventCondition>(tutorial.NextEvent(0.5f));
            // While the condition is unmet, no amount of time brings the next event.
            Assert.Null(tutorial.NextEvent(100f));
            Assert.True(tutorial.IsWaitingOnCondition);
            tutorial.SetEventConditionComplete();
            Assert.Equal("B", tutorial.NextEvent(0f).Action);
            // After the last event NextEvent returns null and the tutorial counts as complete.
            Assert.Null(tutorial.NextEvent(0f));
            Assert.True(tutorial.isTutorialComplete());
        }

        [Fact]
        public void TutorialEventsForAnotherPlatformOrForAJoystickAreSkipped()
        {
            // Platform takes a comma list with or without spaces. joystick='true' events come only
            // for a joystick manager, and an event without these attributes comes for every
            // manager. For example, LinuxPlayer without joystick skips A for its platform and B
            // for its joystick, which leaves C.
            string xml = Xml("type='command' action='A' Platform='IPhonePlayer, Android'", "type='command' action='B' joystick='true'",
                "type='command' action='C' Platform='Android,LinuxPlayer'");
            foreach ((string platform, bool joystick, string expected) in new[] { ("LinuxPlayer", false, "C"), ("LinuxPlayer", true, "BC"), ("Android", false, "AC") })
            {
                TutorialManager tutorial = new TutorialManager(platform, joystick);
                tutorial.LoadTutorialFromXml(xml);
                tutorial.Start();
                string actions = string.Empty;
                for (TutorialEvent e = tutorial.NextEvent(0f); e != null; e = tutorial.NextEvent(0f))
                {
                    actions += e.Action;
                }
                Assert.Equal(expected, actions);
            }
        }

        [Fact]
        public void TheShippedTutorialLoadsWithKnownCommandsPieceKindsAndConditions()
        {
            string known = "NO_CMD MOVE_PIECE DROP_PIECE ROTATE_PIECE ROTATE_BOARD DETACH_BLOCK GENERATE_PIECE GENERATE_TUTORIAL_PIECE " +
                "PIECE_IN_TUTORIAL_PIECE MERGE_WITH_PILE BLOCK_DETACHED GENERATE_PIECE_END";
            TutorialManager tutorial = new TutorialManager("LinuxPlayer", false);
            // Tutorial.xml is read from the test output folder, so it must be copied there.
            string xml = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Tutorial.xml"));
            tutorial.LoadTutorialFromXml(xml);
            tutorial.Start();
            List<TutorialEvent> events = new List<TutorialEvent>();
            // Each step passes 60 s and meets any waiting condition, so no wait holds the tutorial
            // back; the 100 limit stops a run that never completes.
            for (int i = 0; i < 100 && !tutorial.isTutorialComplete(); i++)
            {
                events.Add(tutorial.NextEvent(60f));
                if (tutorial.IsWaitingOnCondition)
                {
                    tutorial.SetEventConditionComplete();
                }
            }
            events.RemoveAll(e => e == null);
            Assert.StartsWith("Welcome", events[0].Text);
            // Null results are dropped; the remaining count must equal the count of event
            // elements, so no event of the file is skipped for LinuxPlayer without joystick.
            Assert.Equal(xml.Split("<event ").Length - 1, events.Count);
            foreach (TutorialEvent e in events)
            {
                // Every restriction's commands, and every other event's action, must be one of the
                // known names.
                Assert.All((e as TutorialEventRestriction)?.RestrictionList ?? new List<string> { e.Action }, name => Assert.Contains(name, known.Split(' ')));
                Assert.True(e.PieceKindString == null || Piece.StringToPieceKind(e.PieceKindString) != PieceKind.Empty, e.PieceKindString);
            }
        }

        [Fact]
        public void HighScoresKeepTheTopThreeSortedAndGiveTheNewIndex()
        {
            HighScoreList list = new HighScoreList();
            // On an empty list IsHighScore(0, 3) is false and IsHighScore(1, 3) is true.
            Assert.False(list.IsHighScore(0, 3));
            Assert.True(list.IsHighScore(1, 3));
            Assert.Equal(0, list.AddHighScore(1, "a", 10, 3));
            Assert.Equal(0, list.AddHighScore(2, "b", 5, 3));
            Assert.Equal(1, list.AddHighScore(3, "c", 7, 3));
            Assert.False(list.IsHighScore(5, 3));
            Assert.True(list.IsHighScore(6, 3));
            // The fourth entry leaves three in the list, with HeroSteps 7, 10, 20.
            Assert.Equal(2, list.AddHighScore(4, "d", 20, 3));
            Assert.Equal(new[] { 7, 10, 20 }, list.HighScores.Select(score => score.HeroSteps));
            // Entry e lands at index 0 with HeroSteps 8, and the list keeps 8, 10, 20.
            Assert.Equal(0, list.AddHighScore(5, "e", 8, 3));
            Assert.Equal(new[] { 8, 10, 20 }, list.HighScores.Select(score => score.HeroSteps));
        }

        [Fact]
        public void DelayedStateTransitionsHappenOnTheTickTheirTimeIsUp()
        {
            StateManager<HeroBlockStateKind> states = new StateManager<HeroBlockStateKind>();
            List<string> log = new List<string>();
            states.StateStarted += (sender, e) => log.Add("+" + e.StateKind);
            states.StateEnded += (sender, e) => log.Add("-" + e.StateKind);
            // Walked is due after 0.5 s. Climbed has no delay, yet the log shows it starting only
            // on the next Tick.
            states.BeginState(HeroBlockStateKind.Walked, 0.5f);
            states.BeginState(HeroBlockStateKind.Climbed);
            // Walked is set to end 1 s from now, which is four ticks of 0.25 s.
            states.EndState(HeroBlockStateKind.Walked, 1f);
            Assert.Empty(log);
            states.Tick(0.25f);
            Assert.Equal(new[] { "+Climbed" }, log);
            states.Tick(0.25f);
            Assert.Equal(new[] { "+Climbed", "+Walked" }, log);
            // States lists them in the order they started.
            Assert.Equal(new[] { HeroBlockStateKind.Climbed, HeroBlockStateKind.Walked }, states.States);
            states.Tick(0.25f);
            Assert.Equal(2, log.Count);
            states.Tick(0.25f);
            Assert.Equal("-Walked", log.Last());
            // Without a delay, EndState takes effect at once, before any Tick.
            states.EndState(HeroBlockStateKind.Climbed);
            Assert.Equal("-Climbed", log.Last());
            Assert.True(states.IsIdle());
        }
    }
}
