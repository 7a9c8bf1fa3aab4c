/*
 * Plays the title-screen sequence as a chain of states: a block drops from above onto its resting
 * spot, the hero walks in from off-screen, climbs on top, holds a pose, then shows randomly chosen
 * idle animations one after another. Update ticks the state manager, whose StateStarted and
 * StateEnded events set up path animations and animator flags. The block's and hero's PathAnimator
 * Ended and WaypointReached events end one state and begin the next. SetToInitialState recomputes
 * all positions from screen orientation, and the sequence restarts on each enable or screen-size
 * change.
 */
using LanroRex.Orchestration;
using LanroRex.Unity.Animation;
using LanroRex.Unity.Events;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// States in play order; HeroWaiting keeps recurring after HeroPosing ends.
/// </summary>
public enum TitleAnimationStateKind
{
    BlockFalling = 0,
    HeroWalking = 1,
    HeroClimbing = 2,
    HeroPosing = 3,
    HeroWaiting = 4
}

public class TitleAnimationOrchestrator : MonoBehaviour
{
    public GameObject titleAnimationPanel;
    public GameObject hero;
    public GameObject block;
    /// <summary>
    /// Seconds that the pose and each waiting spell last, passed as the delay to their EndState
    /// calls.
    /// </summary>
    public float idleDuration = 5.0f;
    /// <summary>
    /// Delay passed to BlockFalling's BeginState on every restart.
    /// </summary>
    public float animationStartDelaySeconds;

    private System.Random random = new System.Random();

    private RectTransform rtHero;
    private Animator animatorHero;

    private RectTransform rtBlock;

    /// <summary>
    /// Set by OnEnable and consumed by the next Update, which performs the restart.
    /// </summary>
    private bool gameObjectActiveToggled;

    /// <summary>
    /// Screen size at the last layout; any change triggers a restart with fresh positions.
    /// </summary>
    private int lastScreenWidth;
    private int lastScreenHeight;

    /// <summary>
    /// Anchored positions for the three moves, all derived in SetToInitialState; the climb starts
    /// where the walk ends.
    /// </summary>
    private float blockFallStartingX;
    private float blockFallStartingY;
    private float blockFallEndingX;
    private float blockFallEndingY;

    private float heroWalkStartingX;
    private float heroWalkStartingY;
    private float heroWalkEndingX;
    private float heroWalkEndingY;

    private float heroClimbStartingX;
    private float heroClimbStartingY;
    private float heroClimbEndingX;
    private float heroClimbEndingY;

    private StateManager<TitleAnimationStateKind> stateManager = new StateManager<TitleAnimationStateKind>();

    /// <summary>
    /// Once the block has landed, the hero's walk begins with no delay.
    /// </summary>
    private void OnBlockPathAnimatorEnded(object sender, EventArgs e)
    {
        this.stateManager.EndState(TitleAnimationStateKind.BlockFalling, 0.0f);
        this.stateManager.BeginState(TitleAnimationStateKind.HeroWalking, 0.0f);
    }

    /// <summary>
    /// Switches the hero from climbing to walking at the waypoint that has reached the climb's
    /// final height but not its final x, so the last horizontal step onto the block shows walking.
    /// The exact float comparison relies on SetClimbPath copying heroClimbEndingY into that
    /// waypoint's y unchanged.
    /// </summary>
    private void OnHeroPathAnimatorWaypointReached(object sender, WaypointEventArgs e)
    {
        if (this.stateManager.States.Contains(TitleAnimationStateKind.HeroClimbing))
        {
            if (e.Waypoint.y == this.heroClimbEndingY)
            {
                if (e.Waypoint.x != this.heroClimbEndingX)
                {
                    this.animatorHero.SetBool("IsClimbing", false);
                    this.animatorHero.SetBool("IsWalking", true);
                }
            }
        }
    }

    /// <summary>
    /// The hero's single PathAnimator drives both the walk and the climb, so the active state
    /// decides what follows: a finished walk starts the climb, and a finished climb starts the pose
    /// now and schedules its end idleDuration seconds later.
    /// </summary>
    private void OnHeroPathAnimatorEnded(object sender, EventArgs e)
    {
        if (this.stateManager.States.Contains(TitleAnimationStateKind.HeroWalking))
        {
            this.stateManager.EndState(TitleAnimationStateKind.HeroWalking, 0.0f);
            this.stateManager.BeginState(TitleAnimationStateKind.HeroClimbing, 0.0f);
        }
        else if (this.stateManager.States.Contains(TitleAnimationStateKind.HeroClimbing))
        {
            this.stateManager.EndState(TitleAnimationStateKind.HeroClimbing, 0.0f);
            this.stateManager.BeginState(TitleAnimationStateKind.HeroPosing, 0.0f);
            this.stateManager.EndState(TitleAnimationStateKind.HeroPosing, this.idleDuration);
        }
    }

    private void OnStateStarted(object sender, StateEventArgs<TitleAnimationStateKind> e)
    {
        if (e.StateKind == TitleAnimationStateKind.BlockFalling)
        {
            this.block.SetActive(true);

            Vector2 blockFallStartingPosition = new Vector2(this.blockFallStartingX, this.blockFallStartingY);
            Vector2 blockFallEndingPosition = new Vector2(this.blockFallEndingX, this.blockFallEndingY);
            // The block is placed at its start before the path runs, so it drops from 1000 units
            // above its resting spot.
            this.rtBlock.anchoredPosition = blockFallStartingPosition;

            PathAnimator paBlock = this.block.GetComponent<PathAnimator>();
            paBlock.SetPath(PathDirect.GetPath(new Vector3(blockFallStartingPosition.x, blockFallStartingPosition.y, 0.0f), new Vector3(blockFallEndingPosition.x, blockFallEndingPosition.y, 0.0f)));
            paBlock.StartAnimation();
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroWalking)
        {
            this.hero.SetActive(true);

            Vector2 heroWalkStartingPosition = new Vector2(this.heroWalkStartingX, this.heroWalkStartingY);
            Vector2 heroWalkEndingPosition = new Vector2(this.heroWalkEndingX, this.heroWalkEndingY);
            this.rtHero.anchoredPosition = heroWalkStartingPosition;

            // Clears every flag first, so only walking is set whatever pose or idle was showing
            // before the restart.
            this.ReturnToDefaultIdle();
            this.animatorHero.SetBool("IsWalking", true);

            PathAnimator paHero = this.hero.GetComponent<PathAnimator>();
            paHero.SetPath(PathDirect.GetPath(new Vector3(heroWalkStartingPosition.x, heroWalkStartingPosition.y, 0.0f), new Vector3(heroWalkEndingPosition.x, heroWalkEndingPosition.y, 0.0f)));
            paHero.StartAnimation();
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroClimbing)
        {
            Vector2 heroClimbStartingPosition = new Vector2(this.heroClimbStartingX, this.heroClimbStartingY);
            Vector2 heroClimbEndingPosition = new Vector2(this.heroClimbEndingX, this.heroClimbEndingY);

            this.animatorHero.SetBool("IsClimbing", true);

            PathAnimator paHero = this.hero.GetComponent<PathAnimator>();
            // Speed 0.5 doubles every per-waypoint value SetClimbPath passes.
            SetClimbPath(paHero, heroClimbStartingPosition, heroClimbEndingPosition, 0.5f);
            paHero.StartAnimation();
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroPosing)
        {
            this.animatorHero.SetBool("IsIdle1", true);
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroWaiting)
        {
            // Next(0, 7) returns 0 to 6, one value per idle flag; 6 falls through to the else
            // branch and sets IsIdle7.
            int animationIdx = this.random.Next(0, 7);

            if (animationIdx == 0)
            {
                this.animatorHero.SetBool("IsIdle1", true);
            }
            else if (animationIdx == 1)
            {
                this.animatorHero.SetBool("IsIdle2", true);
            }
            else if (animationIdx == 2)
            {
                this.animatorHero.SetBool("IsIdle3", true);
            }
            else if (animationIdx == 3)
            {
                this.animatorHero.SetBool("IsIdle4", true);
            }
            else if (animationIdx == 4)
            {
                this.animatorHero.SetBool("IsIdle5", true);
            }
            else if (animationIdx == 5)
            {
                this.animatorHero.SetBool("IsIdle6", true);
            }
            else
            {
                this.animatorHero.SetBool("IsIdle7", true);
            }
        }
    }

    private void OnStateEnded(object sender, StateEventArgs<TitleAnimationStateKind> e)
    {
        if (e.StateKind == TitleAnimationStateKind.BlockFalling)
        {
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroWalking)
        {
            this.animatorHero.SetBool("IsWalking", false);
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroClimbing)
        {
            // Clears walking, which the waypoint handler switched on for the final step of the
            // climb.
            this.animatorHero.SetBool("IsWalking", false);
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroPosing)
        {
            // Clears the pose flag, so the next waiting spell starts with no flags set.
            this.ReturnToDefaultIdle();
        }
        else if (e.StateKind == TitleAnimationStateKind.HeroWaiting)
        {
            this.ReturnToDefaultIdle();
        }
    }

    private void Start()
    {
        // Handlers are subscribed here, before Update's first restart begins a state that depends
        // on them.
        this.stateManager.StateStarted += OnStateStarted;
        this.stateManager.StateEnded += OnStateEnded;

        this.rtHero = this.hero.GetComponent<RectTransform>();
        this.animatorHero = this.hero.GetComponent<Animator>();

        this.rtBlock = this.block.GetComponent<RectTransform>();

        PathAnimator paBlock = this.block.GetComponent<PathAnimator>();
        paBlock.Ended += OnBlockPathAnimatorEnded;

        PathAnimator paHero = this.hero.GetComponent<PathAnimator>();
        paHero.WaypointReached += OnHeroPathAnimatorWaypointReached;
        paHero.Ended += OnHeroPathAnimatorEnded;

        // Hides hero and block and computes positions for the current orientation.
        this.SetToInitialState();

        this.lastScreenWidth = Screen.width;
        this.lastScreenHeight = Screen.height;
    }

    private void Update()
    {
        // OnEnable runs before Start on first activation, so the restart is deferred to here,
        // after Start has subscribed handlers and fetched components.
        if (this.gameObjectActiveToggled == true)
        {
            this.gameObjectActiveToggled = false;
            this.RestartAnimation();
        }

        // Positions depend on orientation, so any size change replays the sequence with a fresh
        // layout.
        if (this.lastScreenWidth != Screen.width || this.lastScreenHeight != Screen.height)
        {
            this.lastScreenWidth = Screen.width;
            this.lastScreenHeight = Screen.height;
            this.RestartAnimation();
        }

        this.stateManager.Tick(Time.deltaTime);
        this.ProcessCurrentTitleAnimationStates();
    }

    private void OnEnable()
    {
        this.gameObjectActiveToggled = true;
    }

    /// <summary>
    /// Resetting on disable means the next enable starts from a hidden block and hero.
    /// </summary>
    private void OnDisable()
    {
        this.SetToInitialState();
    }

    /// <summary>
    /// Whenever the state manager reports idle, this queues one waiting spell, so after the pose a
    /// new random idle animation plays every idleDuration seconds.
    /// </summary>
    private void ProcessCurrentTitleAnimationStates()
    {
        if (this.stateManager.IsIdle() == true)
        {
            this.QueueHeroWaiting(0.0f);
        }
    }

    /// <summary>
    /// Landscape results: the block falls from (650, 700) to (650, -300), the walk runs from (-735,
    /// -320) to (515, -320) and the climb ends at (645, -125). Portrait results: the block falls
    /// from (250, 500) to (250, -500), the walk runs from (-735, -520) to (115, -520) and the climb
    /// ends at (245, -325).
    /// </summary>
    private void SetToInitialState()
    {
        this.stateManager.Clear();

        this.hero.SetActive(false);
        this.block.SetActive(false);

        float offScreenDistance;

        // A square screen counts as landscape.
        if (Screen.width >= Screen.height)
        {
            // landscape
            this.blockFallEndingX = 650.0f;
            this.blockFallEndingY = -300.0f;
            offScreenDistance = -1250.0f;
        }
        else
        {
            // portrait
            this.blockFallEndingX = 250.0f;
            this.blockFallEndingY = -500.0f;
            offScreenDistance = -850.0f;
        }

        this.blockFallStartingX = this.blockFallEndingX;
        this.blockFallStartingY = this.blockFallEndingY + 1000.0f;

        // The hero stops 135 units left of and 20 below the block's spot, and starts
        // offScreenDistance further left.
        this.heroWalkEndingX = this.blockFallEndingX - 135.0f;
        this.heroWalkEndingY = this.blockFallEndingY - 20.0f;
        this.heroWalkStartingX = this.heroWalkEndingX + offScreenDistance;
        this.heroWalkStartingY = this.heroWalkEndingY;

        this.heroClimbStartingX = this.heroWalkEndingX;
        this.heroClimbStartingY = this.heroWalkEndingY;
        this.heroClimbEndingX = this.heroClimbStartingX + 130.0f;
        this.heroClimbEndingY = this.heroClimbStartingY + 195.0f;
    }

    /// <summary>
    /// Both the begin and the end are scheduled from now, so the spell runs from occurInSeconds to
    /// occurInSeconds plus idleDuration.
    /// </summary>
    private void QueueHeroWaiting(float occurInSeconds)
    {
        this.stateManager.BeginState(TitleAnimationStateKind.HeroWaiting, occurInSeconds);
        this.stateManager.EndState(TitleAnimationStateKind.HeroWaiting, occurInSeconds + this.idleDuration);
    }

    /// <summary>
    /// Turns off all nine animator flags, so no movement or idle flag stays set.
    /// </summary>
    private void ReturnToDefaultIdle()
    {
        this.animatorHero.SetBool("IsWalking", false);
        this.animatorHero.SetBool("IsClimbing", false);
        this.animatorHero.SetBool("IsIdle1", false);
        this.animatorHero.SetBool("IsIdle2", false);
        this.animatorHero.SetBool("IsIdle3", false);
        this.animatorHero.SetBool("IsIdle4", false);
        this.animatorHero.SetBool("IsIdle5", false);
        this.animatorHero.SetBool("IsIdle6", false);
        this.animatorHero.SetBool("IsIdle7", false);
    }

    private void RestartAnimation()
    {
        this.SetToInitialState();
        this.stateManager.BeginState(TitleAnimationStateKind.BlockFalling, this.animationStartDelaySeconds);
    }

    /// <summary>
    /// Builds an eight-waypoint climb: y rises by 5%, 5%, 8%, 31%, 41% and 3% of the total (93%),
    /// then snaps to the end height, while x advances 21%, 23% and 23% (67%) in the middle steps,
    /// then snaps to the end x in a final horizontal step.
    /// </summary>
    private void SetClimbPath(PathAnimator pathAnimator, Vector2 startPosition, Vector2 endPosition, float animationSpeed)
    {
        // Landscape trace (deltas 130 and 195, start (515, -320)): the waypoints come to about
        // (515, -310.3), (515, -300.5), (542.3, -284.9), (572.2, -224.5), (602.1, -144.5), (602.1,
        // -138.7), (602.1, -125) and (645, -125).
        float xDelta = endPosition.x - startPosition.x;
        float yDelta = endPosition.y - startPosition.y;

        // Clearing first matters because this PathAnimator is reused from the walk.
        pathAnimator.ClearWaypoints();

        Vector3 position = new Vector3(startPosition.x, startPosition.y + (0.05f * yDelta), 0.0f);
        // Each fourth argument is divided by animationSpeed; at 0.5 they come to 0.1, 0.1, 0.233,
        // 0.567, 0.5, 0.333 and 0.167, and the last waypoint gets none.
        pathAnimator.AddWaypoint(position.x, position.y, position.z, 0.05f / animationSpeed);

        position = new Vector3(position.x, position.y + (0.05f * yDelta), position.z);
        pathAnimator.AddWaypoint(position.x, position.y, position.z, 0.05f / animationSpeed);

        position = new Vector3(position.x + (0.21f * xDelta), position.y + (0.08f * yDelta), position.z);
        pathAnimator.AddWaypoint(position.x, position.y, position.z, (0.35f/3.0f) / animationSpeed);

        position = new Vector3(position.x + (0.23f * xDelta), position.y + (0.31f * yDelta), position.z);
        pathAnimator.AddWaypoint(position.x, position.y, position.z, (0.85f/3.0f) / animationSpeed);

        position = new Vector3(position.x + (0.23f * xDelta), position.y + (0.41f * yDelta), position.z);
        pathAnimator.AddWaypoint(position.x, position.y, position.z, (0.75f/3.0f) / animationSpeed);

        position = new Vector3(position.x, position.y + (0.03f * yDelta), position.z);
        pathAnimator.AddWaypoint(position.x, position.y, position.z, (0.5f/3.0f) / animationSpeed);

        // This is the waypoint the waypoint handler matches: y exactly at the end height, x not
        // yet at the end.
        position = new Vector3(position.x, endPosition.y, position.z);
        pathAnimator.AddWaypoint(position.x, position.y, position.z, (0.25f/3.0f) / animationSpeed);

        position = new Vector3(endPosition.x, endPosition.y, position.z);
        // The final horizontal step covers the remaining third of xDelta.
        pathAnimator.AddWaypoint(position.x, position.y, position.z);
    }
}
