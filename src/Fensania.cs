/*
 * Runs the rules of a falling-block game in a three-dimensional block stack: a player piece is
 * moved, rotated and dropped onto a pile, while a hero walks over the pile toward higher levels.
 * Start lays the ground layer and places the hero and the first piece. After that, MovePiece,
 * RotatePiece, FlipPiece, MoveHero and Tick drive play, and most of them end by recomputing the
 * hero's best route through GetBestRoute. Stack level, hero level and the drop and detach
 * intervals are shared state, changed only through SetCurrentStackLevel and SetCurrentHeroLevel.
 * Results reach other code only through events, and every ending goes through EndGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fensania.Tutorial;
using Fensania.Models;

namespace Fensania.Core
{
    // Class handling core functionality and rules of the Fensania game.
    // This class should not contain any logic specific to the visuals/animation of the game and should work
    // independently of those details
	public class FensaniaController
    {
        /// <summary>
        /// Set through the TutorialMngr setter and read without a null check by Start (via
        /// GeneratePiece), Tick, DetachRandomFoundationBlock, GeneratePiece, MovePiece and both
        /// public RotatePiece overloads, so it must be assigned before any of them run.
        /// </summary>
        private TutorialManager tutorialMngr;
        private BlockStack blockStack;
        /// <summary>
        /// Starts at 1 and rises by one for each bottom level trimmed in MovePiece; the stack's
        /// ground level is kept at this value plus STACK_LEVEL_TO_GROUND_LEVEL_OFFSET.
        /// </summary>
        private int currentStackLevel;
        /// <summary>
        /// Counts from 1 and is derived from the hero block's absolute level in MoveHero; it feeds
        /// the drop speed, the random detach interval, random piece choice and celebrations.
        /// </summary>
        private int currentHeroLevel;
        private float pieceStartingDropSpeedSeconds;
        /// <summary>
        /// Derived from the starting value and the current hero level by SetPieceDropSpeedSeconds;
        /// only read from outside.
        /// </summary>
        private float pieceDropSpeedSeconds;
        private PathSet heroRoute;
        /// <summary>
        /// Null whenever no game is running; EndGame and GameRuntime use it as the running flag.
        /// </summary>
        private DateTime? gameStartTime;
        /// <summary>
        /// Seconds added up by Tick since the last automatic detach; reset to 0 by Start and
        /// whenever a detach falls due.
        /// </summary>
        private float timeSinceLastRandomDetach;
        /// <summary>
        /// Incremented by every call of the four-argument GeneratePiece, including calls that
        /// return early while a tutorial runs, and not reset by Start.
        /// </summary>
        private int piecesGenerated;

        /// <summary>
        /// Ground level equals stack level plus 2, so stack level 1 puts the ground at level 3;
        /// MoveHero subtracts this and 1 more to turn an absolute hero level back into a hero
        /// level.
        /// </summary>
        private readonly int STACK_LEVEL_TO_GROUND_LEVEL_OFFSET = 2;
        /// <summary>
        /// With 5, hero levels 6, 11, 16 and so on raise HeroCelebrated (see SetCurrentHeroLevel).
        /// </summary>
        private readonly int CELEBRATION_HERO_LEVELS = 5;

        /// <summary>
        /// Shared by random foundation detaches and the route tie-breaking coin flip.
        /// </summary>
        private Random random = new Random();
        private TimeSpan lastGameRuntime = TimeSpan.Zero;

        /// <summary>
        /// Hero levels already celebrated in the current game, so climbing back to a level after a
        /// jump does not celebrate it again; cleared by Start.
        /// </summary>
        private List<int> celebrations = new List<int>();

		/// <summary>
		/// The drop-speed setter runs SetPieceDropSpeedSeconds before the decrease and minimum are
		/// assigned, while the hero level is still 0; SetCurrentHeroLevel(1) at the end recomputes
		/// it with all three values, giving 1 second with these defaults. The three random-detach
		/// properties are not set here and keep their default of 0 until assigned.
		/// </summary>
		public FensaniaController()
        {
            RandomPieceKind = true;
            SequenceLength = 5;
            PieceStartingDropSpeedSeconds = 1f;
            PieceDropSpeedDecreaseSecondsOnLevelChange = 0.05f;
            PieceDropSpeedMinimumSeconds = 0.1f;
            heroRoute = null;

            // Five rows by five columns; the third argument is the ground level that stack level 1
            // produces, 1 + 2 = 3.
            blockStack = new BlockStack
                (
                    5,
                    5,
                    1 + STACK_LEVEL_TO_GROUND_LEVEL_OFFSET
                );

            // Called only after blockStack exists, because SetCurrentStackLevel writes its
            // GroundLevel; no handler can be attached yet, so the level events reach nobody here.
            SetCurrentStackLevel(1);
            SetCurrentHeroLevel(1);
        }

        public int PiecesGenerated => piecesGenerated;

        public TutorialManager TutorialMngr
        {
            set { tutorialMngr = value; }
        }

        public BlockStack BlockStack => blockStack;

        public int CurrentStackLevel => currentStackLevel;

        public int CurrentHeroLevel => currentHeroLevel;

        /// <summary>
        /// Hero level 1 gives 0 steps; passed to the random piece generator in GeneratePiece.
        /// </summary>
        public int CurrentHeroSteps => currentHeroLevel - 1;

        public bool RandomPieceKind { get; set; }

        public bool IsSequenceFeatureEnabled { get; set; }

        public int SequenceLength { get; set; }

        public float PieceStartingDropSpeedSeconds
        {
            get { return pieceStartingDropSpeedSeconds; }
            set
            {
                pieceStartingDropSpeedSeconds = value;
                // Setting the starting speed immediately recomputes the live drop speed for the
                // current hero level.
                SetPieceDropSpeedSeconds(CurrentHeroLevel);
            }
        }

        public float PieceDropSpeedSeconds => pieceDropSpeedSeconds;

        public float PieceDropSpeedDecreaseSecondsOnLevelChange { get; set; }

        public float PieceDropSpeedMinimumSeconds { get; set; }

        public float RandomDetachStartingIntervalSeconds { get; set; }

        public float RandomDetachDecreaseSecondsOnLevelChange { get; set; }

        public float RandomDetachMinimumSeconds { get; set; }

        public PathSet HeroRoute => heroRoute;

        /// <summary>
        /// Wall-clock time from DateTime.Now since Start; zero while no game is running.
        /// </summary>
        public TimeSpan GameRuntime
        {
            get
            {
                if (!gameStartTime.HasValue)
                {
                    return TimeSpan.Zero;
                }

                return DateTime.Now - gameStartTime.Value;
            }
        }

        public int GameRuntimeSeconds => GetRuntimeSeconds(GameRuntime);

        public string GameRuntimeFormatted => GetRuntimeFormatted(GameRuntime);

        /// <summary>
        /// Captured by EndGame, so it keeps the length of the finished game after gameStartTime is
        /// cleared.
        /// </summary>
        public TimeSpan LastGameRuntime => lastGameRuntime;

        public int LastGameRuntimeSeconds => GetRuntimeSeconds(LastGameRuntime);

        public string LastGameRuntimeFormatted => GetRuntimeFormatted(LastGameRuntime);

		/// <summary>
		/// Every event below is raised synchronously and only after a null check, so the rules run
		/// the same with no subscriber; some fire before the change they announce, such as
		/// BlockDetached before the block leaves the pile.
		/// </summary>
		public event EventHandler<BlockEventArgs> BlockInSequence;
		public event EventHandler<BlockEventArgs> BlockDetached;
		public event EventHandler<EventArgs> HeroWalked;
		public event EventHandler<EventArgs> HeroClimbed;
		public event EventHandler<EventArgs> HeroJumped;
		public event EventHandler<EventArgs> HeroFell;
		public event EventHandler<EventArgs> HeroCrushed;
		public event EventHandler<EventArgs> HeroCelebrated;
		public event EventHandler<CameraEventArgs> HeroRotationRequired;
		public event EventHandler<HeroFacingDirectionChangeEventArgs> HeroRotationRequiredForCorrectAnimation;
		public event EventHandler<LevelEventArgs> StackLevelChanged;
		public event EventHandler<LevelEventArgs> HeroLevelChanged;
		public event EventHandler<EventArgs> RouteUpdated;
		public event EventHandler<GameOverEventArgs> GameOver;
		public event EventHandler<EventArgs> GameStart;
		public event EventHandler<EventArgs> PieceGenerated;

		/// <summary>
		/// Resizes the stack and sets the sequence length without touching levels, hero or piece;
		/// Start lays those out again.
		/// </summary>
		public void ResizeBlockStack(int stackRows, int stackCols, int startLevel, int sequenceLength)
        {
            blockStack.Resize(stackRows, stackCols, startLevel);
            SequenceLength = sequenceLength;
        }

        /// <summary>
        /// The start time is set first so that an EndGame triggered by GeneratePiece finding no
        /// room is not ignored; then a full layer is laid at every row and column (both 1-based),
        /// levels go back to 1 with their change events, and hero, first piece and route are
        /// created before GameStart fires.
        /// </summary>
        public void Start()
        {
            gameStartTime = DateTime.Now;

            timeSinceLastRandomDetach = 0;

            blockStack.Clear();

            int groundLevel = blockStack.GroundLevel;

            for (int row = 1; row <= blockStack.Rows; row++)
            {
                for (int col = 1; col <= blockStack.Cols; col++)
                {
                    blockStack.AddToPile(row, col, groundLevel);
                }
            }

            SetCurrentStackLevel(1);
            SetCurrentHeroLevel(1);

            GenerateHero();
            GeneratePiece();

            // Cleared after the level reset; level 1 never celebrates, so nothing is lost by the
            // order.
            celebrations.Clear();

            UpdateHeroRoute();

            if (GameStart != null)
            {
                GameStart.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Acts only while a game is running, so a second call, or Stop after the game already
        /// ended, raises no further GameOver. The runtime is saved before the start time is
        /// cleared, because GameRuntime returns zero once it is null.
        /// </summary>
        public void EndGame(GameOverReason reason)
        {
            if (gameStartTime != null)
            {
                lastGameRuntime = GameRuntime;

                if (GameOver != null)
                {
                    GameOver.Invoke(this, new GameOverEventArgs(reason));
                }

                gameStartTime = null;
            }
        }

        public void Stop()
        {
            EndGame(GameOverReason.PlayerQuit);

            // Clears the blocks even when no game was running and EndGame did nothing.
            blockStack.Clear();
        }

        public void DetachRandomFoundationBlock()
        {
            DetachRandomFoundationBlock(false, null);
        }

        /// <summary>
        /// Passing isTutorialCommand true lets Tick or the tutorial detach while a tutorial runs.
        /// Foundation blocks under the hero are skipped; a locationToDetach that matches a
        /// remaining block picks it, otherwise the pick is random.
        /// </summary>
        public void DetachRandomFoundationBlock(bool isTutorialCommand, BlockStackLocation locationToDetach)
        {
            if (tutorialMngr.TutorialIsRunning && !isTutorialCommand)
            {
                return;
            }

            IEnumerable<Block> foundationBlocks = blockStack.Pile.GetFoundationBlocks();

            List<Block> detachableBlocks = new List<Block>();
            
            foreach (Block block in foundationBlocks)
            {
                if (blockStack.IsHeroOnBlock(block))
                {
                    continue;
                }

                detachableBlocks.Add(block);
            }

            // Example: if the hero stands on the only foundation block left, detachableBlocks
            // stays empty, so that block is taken anyway and CheckHeroFell below can end the game.
            if (detachableBlocks.Count() == 0 && foundationBlocks.Count() > 0)
            {
                detachableBlocks.Add(foundationBlocks.First());
            }
            
            if (detachableBlocks.Count > 0)
            {
                int indexToDetach = -1;

                if (locationToDetach != null)
                {
                    for (int i = 0; i < detachableBlocks.Count; i++)
                    {
                        var block = detachableBlocks[i];

                        // Only row and column are compared; the level of locationToDetach is not
                        // used.
                        if (block.Location.Row == locationToDetach.Row && block.Location.Col == locationToDetach.Col)
                        {
                            indexToDetach = i;
                            break;
                        }
                    }
                }

                if (indexToDetach < 0)
                {
                    // The upper bound of Next is exclusive, so the index ranges from 0 to Count -
                    // 1.
                    indexToDetach = random.Next(0, detachableBlocks.Count);
                }
                
                Block blockToDetach = detachableBlocks.Skip(indexToDetach).First(); // (Random) Get a random foundation block; could be heros block

                // Raised before removal, so handlers still see the block in the pile.
                if (BlockDetached != null)
                {
                    BlockDetached.Invoke(this, new BlockEventArgs(blockToDetach));
                }

                blockStack.RemoveFromPile(blockToDetach);

                // The route is recomputed before the fall check, so RouteUpdated fires even when
                // the hero is about to fall.
                UpdateHeroRoute();

                CheckHeroFell();
            }

            // Checked whether or not a block was detached, so a waiting BLOCK_DETACHED condition
            // also completes when the foundation was empty.
            if (tutorialMngr.TutorialIsRunning && tutorialMngr.IsWaitingOnCondition && tutorialMngr.IsCondition("BLOCK_DETACHED", string.Empty))
            {
                tutorialMngr.SetEventConditionComplete();
            }
        }
        /// <summary>
        /// Replaces the hero with a single block at row 2, column 2, one level above the ground, on
        /// top of the layer Start lays there.
        /// </summary>
        public void GenerateHero()
        {
            blockStack.ClearHero();

            int groundLevel = blockStack.GroundLevel;

            blockStack.AddToHero(2, 2, groundLevel + 1);
        }

        /// <summary>
        /// Builds a piece for the tutorial slot, defaulting to a one-block piece. Kind, plane and
        /// facing rotations are copied before the overlap test, while the blocks are replaced only
        /// when the piece does not overlap the pile; on overlap the previous blocks stay. No events
        /// are raised.
        /// </summary>
        public void GenerateTutorialPiece(BlockStackLocation startLocation, PieceKind? pieceKind = null, int? rotationPlane = null)
        {
            if (!pieceKind.HasValue)
            {
                pieceKind = PieceKind.OneBlock;
            }

            Piece piece = PieceFactory.GeneratePiece((PieceKind)pieceKind, blockStack, startLocation, rotationPlane);
            blockStack.TutorialPiece.Kind = piece.Kind;
            blockStack.TutorialPiece.Plane = piece.Plane;
            blockStack.TutorialPiece.FacingDirectionRotations = piece.FacingDirectionRotations;

            if (!piece.Intersects(blockStack.Pile))
            {
                blockStack.ClearTutorialPiece();

                foreach
                (
                    Block block
                    in
                    piece.Blocks
                )
                {
                    blockStack.AddToTutorialPiece(block.Location.Row, block.Location.Col, block.Location.Level);
                }
            }
        }

        public void GeneratePiece(PieceKind? pieceKind = null)
        {
            GeneratePiece(false, null, pieceKind);
        }

        /// <summary>
        /// A piece is built one of three ways: during a tutorial with location, kind and rotation
        /// plane all given, exactly there; with RandomPieceKind on and no kind given, a random
        /// piece built with CurrentHeroSteps; otherwise the given kind, or OneBlock, at the
        /// factory's default place. A piece that overlaps the pile means no room, and the game ends
        /// with BlockStackFull.
        /// </summary>
        public void GeneratePiece(bool calledByTutorial, BlockStackLocation startLocation, PieceKind? pieceKind = null, int? rotationPlane = null)
        {
            piecesGenerated++;

            if (tutorialMngr.TutorialIsRunning && !calledByTutorial)
            {
                return;
            }

            Piece piece;

            if (tutorialMngr.TutorialIsRunning && startLocation != null && pieceKind != null && rotationPlane != null)
            {
                piece = PieceFactory.GeneratePiece((PieceKind)pieceKind, blockStack, startLocation, rotationPlane);
            }
            else if (RandomPieceKind && pieceKind == null)
            {
                piece = PieceFactory.GenerateRandomPiece(blockStack, CurrentHeroSteps);
            }
            else
            {
                if (pieceKind == null)
                {
                    pieceKind = PieceKind.OneBlock;
                }

                piece = PieceFactory.GeneratePiece((PieceKind)pieceKind, blockStack);
            }

            blockStack.Piece.Kind = piece.Kind;
            blockStack.Piece.Plane = piece.Plane;
            blockStack.Piece.FacingDirectionRotations = piece.FacingDirectionRotations;

            // Completed before the overlap test, so a waiting GENERATE_PIECE_END condition
            // completes even when the new piece ends the game.
            if (tutorialMngr.TutorialIsRunning && tutorialMngr.IsCondition("GENERATE_PIECE_END", string.Empty))
            {
                tutorialMngr.SetEventConditionComplete();
            }

            if (!piece.Intersects(blockStack.Pile))
            {
                blockStack.ClearPiece();

                foreach
                (
                    Block block
                    in
                    piece.Blocks
                )
                {
                    blockStack.AddToPiece(block.Location.Row, block.Location.Col, block.Location.Level);
                }

                if (PieceGenerated != null)
                {
                    PieceGenerated.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                EndGame(GameOverReason.BlockStackFull);
            }
        }

        public void MovePiece(BlockStackVector vector, BlockMoveKind blockMoveKind = BlockMoveKind.Relocate, Func<Block, BlockStackVector, bool> blockMovementValidator = null)
        {
            // Without MOVE_PIECE any row or column component cancels the whole move, and without
            // DROP_PIECE any level component does, even when the other part would be allowed.
            if (tutorialMngr.TutorialIsRunning)
            {
                if (!tutorialMngr.IsAllowableCmd("MOVE_PIECE"))
                {
                    if (vector.RowTranslation != 0 || vector.ColTranslation != 0)
                    {
                        return;
                    }
                }

                if (!tutorialMngr.IsAllowableCmd("DROP_PIECE"))
                {
                    if (vector.LevelTranslation != 0)
                    {
                        return;
                    }
                }
            }

            // The move is tried on a clone so the live piece changes only once the outcome is
            // known; the clone always uses Relocate whatever blockMoveKind asks for.
            BlockSet set = new BlockSet();
            set.CloneFrom(blockStack.Piece);
            set.Move(vector, BlockMoveKind.Relocate);

            // Out-of-bounds targets cancel the move silently, with no event and no route update.
            if (set.Blocks.Any(block => !blockStack.IsInBounds(block.Location)))
            {
                return;
            }

            // If the piece's new location intersects with the current pile of blocks, the piece fuses with the pile
            if (set.Intersects(blockStack.Pile))
            {
                // A move with no level component into the pile is simply refused; only a move with
                // a level component fuses.
                if (vector.LevelTranslation == 0)
                {
                    return;
                }

                List<Block> detachableBlocks = new List<Block>();

                blockStack.Piece.Fuse(blockStack.Pile);

                // Runs only when the feature is on and the piece's GetHeight reaches
                // SequenceLength. Each block in a sequence raises BlockInSequence, and those with
                // no block under them in the same row and column anywhere in blockStack.Blocks are
                // queued for detachment.
                if (IsSequenceFeatureEnabled && blockStack.Piece.GetHeight() >= SequenceLength)
                {
                    IEnumerable<Block> blocksInSequence = blockStack.Piece.GetBlocksInSequence(SequenceLength);

                    foreach (Block block in blocksInSequence)
                    {
                        if (BlockInSequence != null)
                        {
                            BlockInSequence.Invoke(this, new BlockEventArgs(block));
                        }

                        int blocksBelow = blockStack.Blocks.Where(other => other.Location.Row == block.Location.Row && other.Location.Col == block.Location.Col && other.Location.Level < block.Location.Level).Count();

                        if (blocksBelow == 0)
                        {
                            if (!detachableBlocks.Contains(block))
                            {
                                detachableBlocks.Add(block);
                            }
                        }
                    }
                }

                // Merged before the level trim so the piece's blocks count toward GetMaxLevel and
                // are removed together with the rest of the pile.
                blockStack.Pile.Merge(blockStack.Piece);

                if (tutorialMngr.TutorialIsRunning && tutorialMngr.IsCondition("MERGE_WITH_PILE", string.Empty))
                {
                    tutorialMngr.SetEventConditionComplete();
                }

                int groundLevel = blockStack.GroundLevel;
                int pileMaxLevel = blockStack.Pile.GetMaxLevel();
                // Levels kept above the ground equal the column count, capped at 5 below.
                int maxDetachableLevels = blockStack.Cols;

                if (maxDetachableLevels > 5) // With a 5x5x5 stack the player can never win if the column height is greater than 5; force the player to clean bottom levels
                {
                    maxDetachableLevels = 5;
                }

                // Example: ground 3, top pile level 8, 5 columns gives (8 - 3) + 1 - 5 = 1, so
                // blocks on level 3 go and the stack level rises once, moving the ground to 4. A
                // pile five levels tall or less gives 0 or less, so only blocks below the ground
                // could qualify and the level loop does not run.
                int levelsToDetach = (pileMaxLevel - groundLevel) + 1 - maxDetachableLevels;

                foreach (Block block in blockStack.Pile.Blocks)
                {
                    if (block.Location.Level < (groundLevel + levelsToDetach) && !detachableBlocks.Contains(block))
                    {
                        detachableBlocks.Add(block); // Blocks on or near the ground level need to be detached
                    }
                }

                // Sequence blocks and trimmed-level blocks share this one detach path; the
                // Contains checks above keep each block in the list once.
                foreach (Block block in detachableBlocks)
                {
                    if (BlockDetached != null)
                    {
                        BlockDetached.Invoke(this, new BlockEventArgs(block));
                    }

                    blockStack.RemoveFromPile(block);
                }

                // Each step raises StackLevelChanged and lifts the ground level by one.
                for (int i = 0; i < levelsToDetach; i++)
                {
                    SetCurrentStackLevel(currentStackLevel + 1);
                }

                // A hero with no support ends the game, so no new piece is made and the method
                // returns before the route update.
                if (CheckHeroFell())
                {
                    return;
                }

                GeneratePiece();
            }
            else if (set.Intersects(blockStack.Hero)) // If the piece's new location intersects with the hero...
            {
                // Sideways or upward moves into the hero are refused; only a downward move crushes
                // it.
                if (vector.LevelTranslation >= 0)
                {
                    return;
                }

                if (HeroCrushed != null)
                {
                    HeroCrushed.Invoke(this, EventArgs.Empty);
                }

                EndGame(GameOverReason.HeroCrushed);
                return;
            }

            // If the piece's new location is below the ground level
            else if (set.Blocks.Any(block => block.Location.Level < blockStack.GroundLevel))
            {
                // The piece's blocks are listed before Merge so the list holds exactly them once
                // they sit among the pile's; each is then announced and taken out through
                // RemoveFromPile like any detached block, and a fresh piece follows.
                List<Block> detachableBlocks = new List<Block>();
                
                foreach (Block block in blockStack.Piece.Blocks)
                {
                    detachableBlocks.Add(block); // Pieces that fall below the ground level are removed
                }

                blockStack.Pile.Merge(blockStack.Piece);

                foreach (Block block in detachableBlocks)
                {
                    if (BlockDetached != null)
                    {
                        BlockDetached.Invoke(this, new BlockEventArgs(block));
                    }

                    blockStack.RemoveFromPile(block);
                }

                GeneratePiece();
            }
            else // The piece doesn't intersect with the pile or the hero...
            {
                // The validator sees each block with the full requested vector and one refusal
                // cancels the move; it runs only for plain moves, not for moves that fuse, crush
                // or go below the ground.
                if (blockMovementValidator != null)
                {
                    foreach (Block block in blockStack.Piece.Blocks)
                    {
                        if (!blockMovementValidator(block, vector))
                        {
                            return;
                        }
                    }
                }

                blockStack.Piece.Move(vector, blockMoveKind);
            }

            // Reached after a fuse that leaves the hero standing, a drop below the ground, or a
            // plain move.
            UpdateHeroRoute();
        }

        /// <summary>
        /// Only raises HeroRotationRequired with the angle; no game state changes.
        /// </summary>
        public void RotateHero(float rotationAngle)
        {
            if (HeroRotationRequired != null)
            {
                HeroRotationRequired.Invoke(this, new CameraEventArgs(rotationAngle));
            }
        }

        /// <summary>
        /// Calls the private rotation directly, skipping the tutorial check and leaving plane and
        /// facing rotation count unchanged.
        /// </summary>
        public bool DebugRotatePiece(BlockStackRotation rotation)
        {
            return RotatePiece(rotation);
        }

        /// <summary>
        /// Any non-negative direction becomes 1 and any negative one -1, and the rotation has only
        /// its third component set. Only when it is applied does the facing count follow, through
        /// GetNextFacingDirectionRotations; a refused rotation leaves the piece unchanged.
        /// </summary>
        public void RotatePiece(int direction, Func<Block, BlockStackVector, bool> blockMovementValidator = null)
        {
            if (tutorialMngr.TutorialIsRunning && !tutorialMngr.IsAllowableCmd("ROTATE_PIECE"))
            {
                return;
            }

            if (direction >= 0)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }

            if (RotatePiece(new BlockStackRotation(0, 0, direction), blockMovementValidator))
            {
                blockStack.Piece.FacingDirectionRotations = blockStack.Piece.GetNextFacingDirectionRotations(direction);
            }
        }

        /// <summary>
        /// Changes plane in steps: undo the facing rotations, apply the first rotation from
        /// GetRotations, apply the second to reach the target plane, then reapply the saved facing
        /// count. Example: a count of 2 means (0, 0, -2) first and (0, 0, 2) last. The list must
        /// hold at least two rotations because index 1 is read.
        /// </summary>
        public void RotatePiece(FensaniaPlane plane, Func<Block, BlockStackVector, bool> blockMovementValidator = null)
        {
            if (tutorialMngr.TutorialIsRunning && !tutorialMngr.IsAllowableCmd("ROTATE_PIECE"))
            {
                return;
            }

            int pieceFacingDirectionRotations = blockStack.Piece.FacingDirectionRotations;

            if (RotatePiece(new BlockStackRotation(0, 0, -blockStack.Piece.FacingDirectionRotations), blockMovementValidator))
            {
                blockStack.Piece.FacingDirectionRotations = 0;

                List<BlockStackRotation> rotations = FensaniaGeometry.GetRotations(blockStack.Piece.Plane, plane).ToList();
                BlockStackRotation rotation = rotations[0];

                if (RotatePiece(rotation, blockMovementValidator))
                {
                    // Recorded as ColRow after the first rotation, so if the second is refused
                    // Plane describes that in-between orientation; the facing count is restored
                    // either way.
                    blockStack.Piece.Plane = FensaniaPlane.ColRow;
                    rotation = rotations[1];

                    if (RotatePiece(rotation, blockMovementValidator))
                    {
                        blockStack.Piece.Plane = plane;
                    }

                    if (RotatePiece(new BlockStackRotation(0, 0, pieceFacingDirectionRotations), blockMovementValidator))
                    {
                        blockStack.Piece.FacingDirectionRotations = pieceFacingDirectionRotations;
                    }
                }
            }
        }
		/// <summary>
		/// Picks the next plane for the piece kind in the given direction and reuses the plane
		/// change above, including its tutorial check.
		/// </summary>
		public void FlipPiece(int direction, Func<Block, BlockStackVector, bool> blockMovementValidator = null)
        {
            FensaniaPlane plane = FensaniaGeometry.GetNextPieceFlipPlane(blockStack.Piece.Kind, blockStack.Piece.Plane, direction);
            RotatePiece(plane, blockMovementValidator);
        }
        
        /// <summary>
        /// The facing event fires first, even if nothing ends up moving. Each hero block moves on
        /// its own to the location GetWalkableToLocation returns, and a null result leaves it in
        /// place. The three flags are reassigned per block, so each moved block counts as exactly
        /// one of walk, climb or jump.
        /// </summary>
        public void MoveHero(BlockStackVector vector, BlockMoveKind blockMoveKind = BlockMoveKind.Relocate)
        {
            if (HeroRotationRequiredForCorrectAnimation != null)
            {
                HeroRotationRequiredForCorrectAnimation.Invoke(this, new HeroFacingDirectionChangeEventArgs(vector));
            }

            BlockStackIndex blockStackIndex = new BlockStackIndex(blockStack);

            bool didWalk = false;
            bool didClimb = false;
            bool didJump = false;

            foreach (Block block in blockStack.Hero.Blocks)
            {
                BlockStackLocation targetLocation = blockStack.GetWalkableToLocation(block.Location, vector, blockStackIndex);

                if (targetLocation == null)
                {
                    continue;
                }

                didWalk = targetLocation.Level == block.Location.Level;
                didClimb = targetLocation.Level > block.Location.Level;
                didJump = targetLocation.Level < block.Location.Level;

                block.Move(targetLocation, BlockMoveKind.Animate);

                if (didWalk && HeroWalked != null)
                {
                    HeroWalked.Invoke(this, EventArgs.Empty);
                }

                if (didClimb)
                {
                    if (HeroClimbed != null)
                    {
                        HeroClimbed.Invoke(this, EventArgs.Empty);
                    }

                    // Example: a target at absolute level 5 gives hero level 5 - 2 - 1 = 2;
                    // walking leaves the hero level as it is.
                    SetCurrentHeroLevel(targetLocation.Level - STACK_LEVEL_TO_GROUND_LEVEL_OFFSET - 1);
                }

                if (didJump)
                {
                    if (HeroJumped != null)
                    {
                        HeroJumped.Invoke(this, EventArgs.Empty);
                    }

                    SetCurrentHeroLevel(targetLocation.Level - STACK_LEVEL_TO_GROUND_LEVEL_OFFSET - 1);
                }
            }

            UpdateHeroRoute();
        }

        /// <summary>
        /// Returns a route from the hero to the highest reachable walkable path, or null if the
        /// hero has no path or no candidate is reached. For each candidate in turn, a breadth-first
        /// search from the hero stores step counts in Distance, then the route is built backward
        /// from the target; the first candidate whose walk back reaches the hero wins.
        /// </summary>
        public PathSet GetBestRoute()
        {
            PathSet route = null;

            BlockStackIndex blockStackIndex = new BlockStackIndex(blockStack);
            PathSet masterPathSet = blockStack.GetWalkablePaths(blockStackIndex);

            // Only the hero's first block is used as the start; GenerateHero makes the hero from
            // one block.
            Block heroBlock = BlockStack.Hero.Blocks.First();
            Path start = masterPathSet.GetPath(heroBlock.Location.Row, heroBlock.Location.Col, heroBlock.Location.Level);

            if (start != null)
            {
                IEnumerable<Path> candidateDestinations = GetCandidateDestinations(start, masterPathSet);

                foreach(Path destination in candidateDestinations)
                {
                    // Distances are reset for each candidate so values from an earlier search
                    // cannot pose as short cuts to GetNextPathIfShorter, which ignores -1.
                    foreach (Path path in masterPathSet.Paths)
                    {
                        path.Distance = -1;
                    }

                    Path origin = start;
                    Path target = destination;

                    List<Path> queue = new List<Path>();

                    origin.Distance = 0;
                    queue.Add(origin);

                    bool targetFound = false;

                    // The queue is a list read by index while ExplorePath appends to it, which
                    // gives the breadth-first order; the search stops when the target is dequeued,
                    // so paths farther out can keep -1.
                    for (int i = 0; i < queue.Count; i++)
                    {
                        Path path = queue[i];

                        if (path == target)
                        {
                            targetFound = true;
                            break;
                        }

                        ExplorePath(path, path.North, queue);
                        ExplorePath(path, path.South, queue);
                        ExplorePath(path, path.East, queue);
                        ExplorePath(path, path.West, queue);
                    }

                    if (targetFound)
                    {
                        route = new PathSet();
                        Path current = target;
                        route.AddPath(current);
                        int guard = 1;
                        bool done = false;

                        while (!done)
                        {
                            Path next = null;

                            // Each direction looks at the locations that can walk into current
                            // from that side and keeps the nearest one closer than current; since
                            // the distance drops at every step, the walk reaches the origin
                            // (distance 0) within the target's distance, unless no neighbour
                            // qualifies.
                            next = GetNextPathIfShorter(next, masterPathSet, current, BlockStackVector.North(), blockStackIndex);
                            next = GetNextPathIfShorter(next, masterPathSet, current, BlockStackVector.South(), blockStackIndex);
                            next = GetNextPathIfShorter(next, masterPathSet, current, BlockStackVector.East(), blockStackIndex);
                            next = GetNextPathIfShorter(next, masterPathSet, current, BlockStackVector.West(), blockStackIndex);

                            if (next == null)
                            {
                                break;
                            }

                            current = next;
                            route.InsertPath(current);

                            // Caps the route at 100 paths and throws rather than looping on.
                            if (++guard > 100)
                            {
                                throw new Exception("Bug found! Too many paths added to route. Most likely caught in an infinite loop.");
                            }

                            if (current == origin)
                            {
                                done = true;
                            }
                        }

                        if (done)
                        {
                            break;
                        }
                    }
                }
            }

            return route;
        }

        /// <summary>
        /// Raises RouteUpdated even when GetBestRoute returns null, so handlers must cope with no
        /// route.
        /// </summary>
        public void UpdateHeroRoute()
        {
            heroRoute = GetBestRoute();

            if (RouteUpdated != null)
            {
                RouteUpdated.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The counter is set to 0 rather than reduced by the interval, so any overshoot is
        /// dropped; with an interval of 3 and ticks of 0.5 a detach falls on every sixth tick.
        /// During a tutorial it detaches only when DETACH_BLOCK is allowed, passing true to get
        /// past the guard in DetachRandomFoundationBlock.
        /// </summary>
        public void Tick(float tickInterval)
        {
            timeSinceLastRandomDetach += tickInterval;

            if (timeSinceLastRandomDetach >= GetRandomDetachSeconds())
            {
                timeSinceLastRandomDetach = 0;

                if (tutorialMngr.TutorialIsRunning)
                {
                    if (tutorialMngr.IsAllowableCmd("DETACH_BLOCK"))
                    {
                        DetachRandomFoundationBlock(true, null);
                    }
                }
                else
                {
                    DetachRandomFoundationBlock();
                }
            }
        }

        /// <summary>
        /// Raises StackLevelChanged on every call, including the resets in Start and the
        /// constructor.
        /// </summary>
        private void SetCurrentStackLevel(int level)
        {
            currentStackLevel = level;

            blockStack.GroundLevel = level + STACK_LEVEL_TO_GROUND_LEVEL_OFFSET;

            if (StackLevelChanged != null)
            {
                StackLevelChanged.Invoke(this, new LevelEventArgs(currentStackLevel));
            }
        }

        /// <summary>
        /// The drop speed is recomputed before HeroLevelChanged so handlers see the new speed. A
        /// level is recorded as celebrated only when a HeroCelebrated handler is attached, so a
        /// level reached with no subscriber can still be celebrated later.
        /// </summary>
        private void SetCurrentHeroLevel(int level)
        {
            currentHeroLevel = level;

            SetPieceDropSpeedSeconds(level);

            if (HeroLevelChanged != null)
            {
                HeroLevelChanged.Invoke(this, new LevelEventArgs(currentHeroLevel));
            }

            // Example: level 6 gives (6 - 1) % 5 = 0 and celebrates, level 7 gives 1 and does not,
            // and level 1 is excluded by level > 1.
            if (level > 1 && (level - 1) % CELEBRATION_HERO_LEVELS == 0) // Do not celebrate on first level or levels not evenly divisible by the required amount
            {
                if (HeroCelebrated != null)
                {
                    if (!celebrations.Contains(level))
                    {
                        celebrations.Add(level);

                        HeroCelebrated.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }
        
        /// <summary>
        /// Linear decrease clamped at the minimum; with the defaults 1, 0.05 and 0.1, level 5 gives
        /// 1 - 4 * 0.05 = 0.8, and level 20 gives 0.05, raised to 0.1.
        /// </summary>
        private void SetPieceDropSpeedSeconds(int level)
        {
            pieceDropSpeedSeconds = PieceStartingDropSpeedSeconds - ((level - 1) * PieceDropSpeedDecreaseSecondsOnLevelChange);

            if (pieceDropSpeedSeconds < PieceDropSpeedMinimumSeconds)
            {
                pieceDropSpeedSeconds = PieceDropSpeedMinimumSeconds;
            }
        }

        private bool FlipCoin()
        {
            // The upper bound is exclusive, so Next returns 0 or 1.
            return random.Next(0, 2) == 1;
        }

        /// <summary>
        /// Keeps only paths strictly above the hero, highest first, ties by row distance and then
        /// column distance; with the hero at row 2, column 2, level 4, any level-6 path outranks
        /// every level-5 path, and among level-6 paths row 2, column 5 comes before row 3, column
        /// 2.
        /// </summary>
        private IEnumerable<Path> GetCandidateDestinations(Path origin, PathSet pathSet)
        {
            return pathSet.Paths
                .Where(path => path.Level > origin.Level)
                .OrderByDescending(path => path.Level)
                .ThenBy(path => Math.Abs(path.Row - origin.Row))
                .ThenBy(path => Math.Abs(path.Col - origin.Col));
        }

        /// <summary>
        /// A path counts as visited once it is in the queue, not by its Distance; the origin is
        /// queued before exploring so it is never added again. Each newly reached neighbour gets
        /// one step more than the path it was reached from.
        /// </summary>
        private void ExplorePath(Path current, Path explore, List<Path> queue)
        {
            if (explore != null)
            {
                if (!queue.Contains(explore))
                {
                    explore.Distance = current.Distance + 1;
                    queue.Add(explore);
                }
            }
        }

        /// <summary>
        /// Only paths with a search distance (0 or more) strictly below the current one qualify,
        /// and a smaller distance replaces the held choice. next is carried across the four
        /// direction calls, so the choice is made over all directions together.
        /// </summary>
        private Path GetNextPathIfShorter(Path next, PathSet pathSet, Path current, BlockStackVector direction, BlockStackIndex blockStackIndex)
        {
            IEnumerable<BlockStackLocation> locations = blockStack.GetWalkableFromLocations(current, direction, blockStackIndex);

            foreach (BlockStackLocation location in locations)
            {
                Path pathToLocation = pathSet.GetPath(location.Row, location.Col, location.Level);

                if (pathToLocation != null)
                {
                    if (pathToLocation.Distance >= 0 && pathToLocation.Distance < current.Distance)
                    {
                        if (next == null || pathToLocation.Distance < next.Distance)
                        {
                            next = pathToLocation;
                        }
                        else if (next != null && pathToLocation.Distance == next.Distance)
                        {
                            // When several walkable paths are equally far from the destination,
                            // a coin flip chooses which one the hero follows.
                            if (FlipCoin())
                            {
                                next = pathToLocation;
                            }
                        }
                    }
                }
            }

            return next;
        }

        /// <summary>
        /// Example: start 10, decrease 0.5 and minimum 2 give 10 - 0.5 * 4 = 8 at hero level 5, and
        /// 0.5, raised to 2, at level 20. With all three left at 0 the interval is 0 and every Tick
        /// detaches.
        /// </summary>
        private float GetRandomDetachSeconds()
        {
            float result = RandomDetachStartingIntervalSeconds - (RandomDetachDecreaseSecondsOnLevelChange * (CurrentHeroLevel - 1));

            if (result < RandomDetachMinimumSeconds)
            {
                result = RandomDetachMinimumSeconds;
            }

            return result;
        }

        private int GetRuntimeSeconds(TimeSpan runtime)
        {
            // Math.Round rounds halves to even by default: 90.6 gives 91 and 2.5 gives 2.
            return Convert.ToInt32(Math.Round(runtime.TotalSeconds));
        }

        private string GetRuntimeFormatted(TimeSpan runtime)
        {
            // The hours component is followed by zero-padded minutes and seconds, so 1 h 2 min 5 s
            // prints as 1:02:05.
            return String.Format("{0}:{1:00}:{2:00}", runtime.Hours, runtime.Minutes, runtime.Seconds);
        }

        /// <summary>
        /// All or nothing: the rotated clone is checked for bounds, pile, hero and validator before
        /// any live block moves. The validator gets each block's displacement, found by pairing the
        /// i-th piece block with the i-th clone block.
        /// </summary>
        private bool RotatePiece(BlockStackRotation rotation, Func<Block, BlockStackVector, bool> blockMovementValidator = null)
        {
            BlockSet set = new BlockSet();
            set.CloneFrom(blockStack.Piece);

            set.Rotate(rotation);

            if (set.Blocks.Any(block => !blockStack.IsInBounds(block.Location)))
            {
                return false;
            }

            if (set.Intersects(blockStack.Pile))
            {
                return false;
            }

            if (set.Intersects(blockStack.Hero))
            {
                return false;
            }

            List<Block> pieceBlocks = blockStack.Piece.Blocks.ToList();
            List<Block> setBlocks = set.Blocks.ToList();

            if (blockMovementValidator != null)
		    {
                for (int i = 0; i < pieceBlocks.Count; i++)
                {
                    Block block = pieceBlocks[i];
                    Block rotatedBlock = setBlocks[i];
                    BlockStackVector difference = new BlockStackVector(rotatedBlock.Location.Row - block.Location.Row, rotatedBlock.Location.Col - block.Location.Col, rotatedBlock.Location.Level - block.Location.Level);

                    if (!blockMovementValidator(block, difference))
                    {
                        return false;
                    }
                }
            }

            for (int i = 0; i < pieceBlocks.Count; i++)
            {
                Block block = pieceBlocks[i];
                Block rotatedBlock = setBlocks[i];
                
                block.Move(rotatedBlock.Location, BlockMoveKind.RelocateContinueAnimation);
            }

            return true;
        }

        /// <summary>
        /// The hero has fallen when none of its blocks has a pile block directly below; the falling
        /// piece does not count. HeroFell is raised before EndGame, while the game still counts as
        /// running.
        /// </summary>
        private bool CheckHeroFell()
        {
            bool heroFell = blockStack.Hero.Blocks.All(heroBlock => !blockStack.Pile.Blocks.Any(pileBlock => pileBlock.IsDirectlyBelow(heroBlock)));

            if (heroFell)
            {
                if (HeroFell != null)
                {
                    HeroFell.Invoke(this, EventArgs.Empty);
                }

                EndGame(GameOverReason.HeroFell);
            }

            return heroFell;
        }
	}
}
