/*
 * Drives one hero block's animation from timed states held in a StateManager, which Update
 * advances by each frame's elapsed time. Public actions such as Walk, Fall or SetIdleState begin
 * and end states, some at time offsets. The manager's start and end events then set or clear
 * Animator bool flags, or push the Rigidbody for a fall. PathAnimator waypoint events start a
 * walk, climb or jump by height and end it on arrival. The active states are exposed so the hero
 * controller can find ReadyForDestroy blocks, or hold back idle animations while any state is
 * active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using LanroRex.Orchestration;
using LanroRex.Unity.Animation;
using LanroRex.Unity.Events;

public class HeroBlockController : MonoBehaviour {

  private Animator animator;
  private PathAnimator pathAnimator;

  private StateManager<HeroBlockStateKind> stateManager =
    new StateManager<HeroBlockStateKind>();

  /// <summary>
  /// Seconds that Fall and SetIdleState add to the offsets they pass to the state manager.
  /// </summary>
  public float fallWarnDuration = 1F; // seconds
  public float fallDuration = 5F; // seconds
  public float idleDuration = 5F;  // seconds

  /// <summary>
  /// HeroController treats any entry here as busy and destroys a detached block once
  /// ReadyForDestroy appears.
  /// </summary>
  public IEnumerable<HeroBlockStateKind> BlockStates {
    get {
      return stateManager.States;
    } // get
  } // BlockStates

  /// <summary>
  /// Walk, climb and jump stay active until the matching End call, which OnWaypointReached makes on
  /// arrival.
  /// </summary>
  public void Walk() {
    stateManager.BeginState(HeroBlockStateKind.Walked);
  } // Walk()

  public void EndWalk() {
    stateManager.EndState(HeroBlockStateKind.Walked);
  } // EndWalk()

  public void Climb() {
    stateManager.BeginState(HeroBlockStateKind.Climbed);
  } // Climb()

  public void EndClimb() {
    stateManager.EndState(HeroBlockStateKind.Climbed);
  } // EndClimb()

  public void Jump() {
    stateManager.BeginState(HeroBlockStateKind.Jumped);
  } // Jump()

  public void EndJump() {
    stateManager.EndState(HeroBlockStateKind.Jumped);
  } // EndJump()

  /// <summary>
  /// Crushed has no matching end call in this class.
  /// </summary>
  public void Crush() {
    stateManager.BeginState(HeroBlockStateKind.Crushed);
  } // Crush()

  public void Fall() {
    // The whole fall is scheduled at once from accumulated offsets: with the defaults FellWarned
    // starts at 0, Fell starts at 1, Fell ends at 6 and ReadyForDestroy starts at 6.
    float startInterval = 0F;
    this.stateManager.BeginState(HeroBlockStateKind.FellWarned, startInterval);
    startInterval += this.fallWarnDuration;
    this.stateManager.BeginState(HeroBlockStateKind.Fell, startInterval);
    startInterval += this.fallDuration;
    this.stateManager.EndState(HeroBlockStateKind.Fell, startInterval);
    this.stateManager.BeginState(HeroBlockStateKind.ReadyForDestroy, startInterval);
  } // Fall()

  public void SetIdleState(HeroBlockStateKind blockStateKind) {
    // Only the seven idle kinds are accepted; any other kind throws before anything is scheduled.
    if ((blockStateKind != HeroBlockStateKind.Idle1) &&
      (blockStateKind != HeroBlockStateKind.Idle2) &&
      (blockStateKind != HeroBlockStateKind.Idle3) &&
      (blockStateKind != HeroBlockStateKind.Idle4) &&
      (blockStateKind != HeroBlockStateKind.Idle5) &&
      (blockStateKind != HeroBlockStateKind.Idle6) &&
      (blockStateKind != HeroBlockStateKind.Idle7)) {
      throw new Exception("Specified HeroBlockStateKind is not one of the" +
        " idle states.");
    }

    // The idle state begins now and is set to end idleDuration later, 5 seconds by default, when
    // its flag is cleared.
    float startInterval = 0F;
    this.stateManager.BeginState(blockStateKind, startInterval);
    startInterval += this.idleDuration;
    this.stateManager.EndState(blockStateKind, startInterval);
  } // SetIdleState()

  private void OnStateStarted(object sender, StateEventArgs<HeroBlockStateKind> e) {
    // Each flag-setting case first clears the walk, climb, jump and idle flags, so the new flag is
    // the only one of those set.
    switch (e.StateKind) {
      case HeroBlockStateKind.Walked:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsWalking", true);
        break;

      case HeroBlockStateKind.Climbed:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsClimbing", true);
        break;

      case HeroBlockStateKind.Jumped:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsJumping", true);
        break;

      case HeroBlockStateKind.Crushed:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsCrushing", true);
        break;

      case HeroBlockStateKind.FellWarned:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsFalling", true);
        break;

      case HeroBlockStateKind.Fell:
        // Fell sets no flag; a downward impulse of 1 on the Rigidbody starts the physical drop, so
        // the object needs a Rigidbody.
        Rigidbody thisRigidBody = this.GetComponent<Rigidbody>();
        thisRigidBody.AddForce(new Vector3(0, -1, 0), ForceMode.Impulse);
        break;

      case HeroBlockStateKind.Idle1:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle1", true);
        break;

      case HeroBlockStateKind.Idle2:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle2", true);
        break;

      case HeroBlockStateKind.Idle3:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle3", true);
        break;

      case HeroBlockStateKind.Idle4:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle4", true);
        break;

      case HeroBlockStateKind.Idle5:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle5", true);
        break;

      case HeroBlockStateKind.Idle6:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle6", true);
        break;

      case HeroBlockStateKind.Idle7:
        this.ReturnToDefaultIdle();
        this.animator.SetBool("IsIdle7", true);
        break;

      // ReadyForDestroy lands here and only marks the block for the hero controller.
      default:
        // None.
        break;
    } // switch
  } // OnStateStarted()

  private void OnStateEnded(object sender, StateEventArgs<HeroBlockStateKind> e) {
    switch (e.StateKind) {
      case HeroBlockStateKind.Walked:
        this.animator.SetBool("IsWalking", false);
        break;

      case HeroBlockStateKind.Climbed:
        this.animator.SetBool("IsClimbing", false);
        break;

      case HeroBlockStateKind.Jumped:
        this.animator.SetBool("IsJumping", false);
        break;

      // Crushed and Fell end without clearing a flag; FellWarned and ReadyForDestroy fall to the
      // default case.
      case HeroBlockStateKind.Crushed:
      case HeroBlockStateKind.Fell:
        break;

      case HeroBlockStateKind.Idle1:
        this.animator.SetBool("IsIdle1", false);
        break;

      case HeroBlockStateKind.Idle2:
        this.animator.SetBool("IsIdle2", false);
        break;

      case HeroBlockStateKind.Idle3:
        this.animator.SetBool("IsIdle3", false);
        break;

      case HeroBlockStateKind.Idle4:
        this.animator.SetBool("IsIdle4", false);
        break;

      case HeroBlockStateKind.Idle5:
        this.animator.SetBool("IsIdle5", false);
        break;

      case HeroBlockStateKind.Idle6:
        this.animator.SetBool("IsIdle6", false);
        break;

      case HeroBlockStateKind.Idle7:
        this.animator.SetBool("IsIdle7", false);
        break;

      default:
        // None.
        break;
    } // switch
  } // OnStateEnded()

  // Start is called before the first frame update
  private void Start() {
    // The Animator and PathAnimator must be on this same object, since both lookups expect them
    // here.
    this.animator = this.GetComponent<Animator>();

    // Get reference to PathAnimator, and register event handlers.
    this.pathAnimator = this.GetComponent<PathAnimator>();
    this.pathAnimator.WaypointSet +=
      this.OnWaypointSet;
    this.pathAnimator.WaypointReached +=
      this.OnWaypointReached;

    this.stateManager.StateStarted += this.OnStateStarted;
    this.stateManager.StateEnded += this.OnStateEnded;
  } // Start()

  // Update is called once per frame.
  private void Update() {
    // Passes each frame's elapsed seconds to the state manager, the same unit as the durations
    // above.
    this.stateManager.Tick(Time.deltaTime);
  } // Update()

  private void OnWaypointSet(object sender, WaypointEventArgs eventArgs) {
    // An exact float comparison of the waypoint height with the current height picks one movement:
    // equal walks, higher climbs, lower jumps.
    if (eventArgs.Waypoint.y == this.gameObject.transform.position.y) {
      this.Walk();
    }

    if (eventArgs.Waypoint.y > this.gameObject.transform.position.y) {
      this.Climb();
    }

    if (eventArgs.Waypoint.y < this.gameObject.transform.position.y) {
      this.Jump();
    }
  } // OnWaypointSet()

  private void OnWaypointReached(object sender, WaypointEventArgs eventArgs) {
    // This ends whichever movement states are active, so arrival clears the walk, climb and jump
    // flags alike.
    if (this.stateManager.States.Contains(HeroBlockStateKind.Walked)) {
      this.EndWalk();
    }

    if (this.stateManager.States.Contains(HeroBlockStateKind.Climbed)) {
      this.EndClimb();
    }

    if (this.stateManager.States.Contains(HeroBlockStateKind.Jumped)) {
      this.EndJump();
    }
  } // OnWaypointReached()

  /// <summary>
  /// Leaves IsCrushing and IsFalling untouched; only the walk, climb, jump and seven idle flags are
  /// reset.
  /// </summary>
  private void ReturnToDefaultIdle() {
    this.animator.SetBool("IsWalking", false);
    this.animator.SetBool("IsClimbing", false);
    this.animator.SetBool("IsJumping", false);
    this.animator.SetBool("IsIdle1", false);
    this.animator.SetBool("IsIdle2", false);
    this.animator.SetBool("IsIdle3", false);
    this.animator.SetBool("IsIdle4", false);
    this.animator.SetBool("IsIdle5", false);
    this.animator.SetBool("IsIdle6", false);
    this.animator.SetBool("IsIdle7", false);
  } // ReturnToDefaultIdle()
}
