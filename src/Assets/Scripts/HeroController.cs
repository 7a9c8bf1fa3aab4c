using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

using Fensania.Models;
using LanroRex.Unity.Animation;

/// <summary>
/// Keeps one spawned GameObject per block of the model hero. It passes model events on to those
/// objects and runs the idle-animation lottery.
/// </summary>
public class HeroController : MonoBehaviour {

  internal class HeroBlock {

    public HeroBlock(Block block, GameObject gameObject) {
      this.Block = block;
      this.GameObject = gameObject;
    }

    public Block Block { get; set; }
    public GameObject GameObject { get; set; }
  }

  private GameState gameState;

  /// <summary>
  /// A block is in at most one of these lists. FallHeroBlock moves it from heroBlocks to
  /// detachedBlocks, where it waits to be destroyed.
  /// </summary>
  private List<HeroBlock> heroBlocks = new List<HeroBlock>();
  private List<HeroBlock> detachedBlocks = new List<HeroBlock>();
  private float cumulativeRotation = 0;
  private int cumulativeFlips = 0;
  private bool fensaniaFacingForward = true; // start off facing forward
  private System.Random random = new System.Random();
  private float timeSinceLastMovement = 0;
  private float timeSinceLastIdleLottery = 0;
  private bool celebrateNextIdle = false;

  private static readonly float IDLE_LOTTERY_INTERVAL_SECONDS = 1;
  private static readonly int IDLE_LOTTERY_ODDS = 4;
  private static readonly float IMPATIENT_TRIGGER_SECONDS = 5;

  public GameObject game;
  public GameObject prefabHero;

  private HeroBlock GetHeroBlock(Block block) {
    // Matches blocks with ==. Returns null when there is no match and throws when two entries
    // share the same Block.
    return this.heroBlocks.Where((HeroBlock b) => b.Block == block).SingleOrDefault();
  } // GetHeroBlock()

  /// <summary>
  /// Values are written unquoted. With no blocks the result is { "HeroBlocks" : [  ] }.
  /// </summary>
  public string HeroBlocksToJSON() {
    StringBuilder heroJSON = new StringBuilder();

    heroJSON.Append("{ ");
    heroJSON.Append("\"HeroBlocks\" : [ ");

    bool isFirst = true;
    foreach (HeroBlock heroBlock in this.heroBlocks) {
      if (isFirst) {
        isFirst = false;
      } else {
        heroJSON.Append(", ");
      }

      heroJSON.Append("{ ");
      heroJSON.Append("\"ObjectID\" : " + heroBlock.Block.ObjectID + ", ");
      heroJSON.Append("\"Location\" : ");
      heroJSON.Append("{ ");
      heroJSON.Append("\"Row\" : " + heroBlock.Block.Location.Row + ", ");
      heroJSON.Append("\"Col\" : " + heroBlock.Block.Location.Col + ", ");
      heroJSON.Append("\"Level\" : " + heroBlock.Block.Location.Level + " ");
      heroJSON.Append("} ");
      heroJSON.Append("}");
    }

    heroJSON.Append(" ] ");
    heroJSON.Append("}");

    return heroJSON.ToString();
  } // HeroBlocksToJSON()

  // Event handler for when the block stack controller raises
  // its BlockAdded event.
  private void OnBlockAdded(object sender, BlockEventArgs eventArgs) {
    this.SpawnHeroBlock(eventArgs.Block);
    // Only the flag resets; blocks already spawned are not turned back.
    this.fensaniaFacingForward = true;
  }

  // Event handler for when the block stack controller raises
  // its BlockRemoved event.
  private void OnBlockRemoved(object sender, BlockEventArgs eventArgs) {
    this.DeleteHeroBlock(eventArgs.Block);
  }

  // Event handler for when a block's position changes.
  private void OnBlockMoved(object sender, BlockMoveEventArgs eventArgs) {
    // Any move restarts the impatience timer used by the idle lottery.
    this.timeSinceLastMovement = 0;
    // The sender must be a Block, or the cast throws.
    Block block = (Block)sender;

    if (eventArgs.BlockMoveKind == BlockMoveKind.RelocateContinueAnimation) {
      this.RelocateContinueAnimationHeroBlock(block);
    } else if (eventArgs.BlockMoveKind == BlockMoveKind.Animate) {
      this.AnimateHeroBlock(block);
    } else {
      this.DrawHeroBlock(block);
    }
  }

  // Event handler for Hero.Walked
  private void OnHeroWalked(object sender, EventArgs e) {
  }

  // Event handler for Hero.Climbed
  private void OnHeroClimbed(object sender, EventArgs e) {
  }

  // Event handler for Hero.Jumped
  private void OnHeroJumped(object sender, EventArgs e) {
  }

  // Event handler for Hero.Crushed
  private void OnHeroCrushed(object sender, EventArgs e) {
    foreach (Block block in this.gameState.Controller.BlockStack.Hero.Blocks) {
      this.CrushHeroBlock(block);
    }
  }

  // Event handler for Hero.Fell
  private void OnHeroFell(object sender, EventArgs e) {
    foreach (Block block in this.gameState.Controller.BlockStack.Hero.Blocks) {
      this.FallHeroBlock(block);
    }
  }

  // Event handler for Hero.Celebrated
  private void OnHeroCelebrated(object sender, EventArgs e) {
    this.celebrateNextIdle = true;
  }

  // Event handler for when Controller detects need to spin the entire Fensania
  // to compensate for rotated camera position.
  private void OnCameraRotated(object sender, CameraEventArgs e) {
    // Every block turns about its own y axis, not about a shared centre.
    this.cumulativeRotation += e.RotationAngle;
    foreach (Block block in this.gameState.Controller.BlockStack.Hero.Blocks) {
      this.RotateHeroBlock(e.RotationAngle, block);
    }
  }

  // Event handler for when the Controller detects need to rotate Fensania to
  // line up with pointed animation to the Right, or away from Fensania
  // (really omnidirectional, but the hero is a block, not an artist's model of
  // a climber).
  private void OnRotateFensaniaForCorrectAnimation(object sender,
    HeroFacingDirectionChangeEventArgs e) {

    bool newDirectionFacesForward =
        gameState.DoesFensaniaFaceForwardForMoveVector(e.BSV);

    // Turns the blocks only when the facing actually changes, by 180° each time.
    if (newDirectionFacesForward != this.fensaniaFacingForward) {
      cumulativeFlips++;
      this.fensaniaFacingForward = newDirectionFacesForward;

      foreach (Block block in
        gameState.Controller.BlockStack.Hero.Blocks) {

        this.RotateHeroBlock(180, block);
      }
    }

  }

  private void OnGameStart(object sender, EventArgs e) {
    // Clears blocks still falling from the previous game.
    this.DestroyAllDetachedBlocks();
  }

  // Start is called before the first frame update
  private void Start() {
    gameState = game.GetComponent<GameState>();

    // Destroy the specimen objects that are in the prefab.
    for (int i = 1; i <= 1; ++i) {
      Destroy(GameObject.Find("HeroBlock" + i));
    }

    // Destroy silly model billboards that are other specimen.
    Destroy(GameObject.Find("Fensania2D"));

    // Register event handlers.
    this.gameState.Controller.GameStart += OnGameStart;
    this.gameState.Controller.BlockStack.Hero.BlockAdded += OnBlockAdded;
    this.gameState.Controller.BlockStack.Hero.BlockRemoved += OnBlockRemoved;
    this.gameState.Controller.HeroWalked += OnHeroWalked;
    this.gameState.Controller.HeroClimbed += OnHeroClimbed;
    this.gameState.Controller.HeroJumped += OnHeroJumped;
    this.gameState.Controller.HeroCrushed += OnHeroCrushed;
    this.gameState.Controller.HeroFell += OnHeroFell;
    this.gameState.Controller.HeroCelebrated += OnHeroCelebrated;
    this.gameState.Controller.HeroRotationRequired += OnCameraRotated;
    this.gameState.Controller.HeroRotationRequiredForCorrectAnimation +=
      OnRotateFensaniaForCorrectAnimation;

    return;
  } // Start()

  // Update is called once per frame.
  private void Update() {
    if (this.gameState.IsGameInProgress) {
      // In debug mode the route is followed only when debugAutoMove is set.
      if ((!this.gameState.isDebugMode) || this.gameState.debugAutoMove) {
        this.UpdateDestination();
      }
      this.timeSinceLastMovement += Time.deltaTime;
      this.PlayIdleLottery();
    }
    
    // These are out here because we want to clean up blocks
    // that are falling/fell, because that happened on the last level.
    this.DestroyReadyForDestroyBlocks();
  } // Update()

  private void SpawnHeroBlock(Block block) {
    // Lookup whether new block is in list of known hero blocks; add new one
    // if necessary.
    HeroBlock heroBlock = this.GetHeroBlock(block);
    // A block seen again is only redrawn. That keeps a single Moved subscription and a single
    // GameObject per block.
    if (heroBlock == null) {
      GameObject gameObject = Instantiate(this.prefabHero, this.gameObject.transform);
      heroBlock = new HeroBlock(block, gameObject);
      this.heroBlocks.Add(heroBlock);

      // It's critical that we register for animation, which is continual,
      // in addition to Relocation, which is not.
      block.Moved += OnBlockMoved;
    }

    this.DrawHeroBlock(block);
  } // SpawnHeroBlock()

  private void DrawHeroBlock(Block block) {
    // Expects the block to be in heroBlocks; a block that is not listed fails on heroBlock.Block.
    // The same holds for AnimateHeroBlock and RelocateContinueAnimationHeroBlock.
    HeroBlock heroBlock = this.GetHeroBlock(block);

    Vector3 destinationVector =
      gameState.BlockStackLocationToGlobal(heroBlock.Block.Location, true);

    // Get a reference to the animator that moves this block in 3-space.
    PathAnimator pathAnimator = heroBlock.GameObject.GetComponent<PathAnimator>();

    // Relocate to the destination.
    pathAnimator.Relocate(destinationVector);
  } // DrawHeroBlock()

  private void AnimateHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);

    Vector3 destinationVector =
      gameState.BlockStackLocationToGlobal(heroBlock.Block.Location, true);

    // Up and Over
    IEnumerable<Vector3> path = null;
    // The path shape is chosen by height alone: up first when rising, down last when dropping,
    // direct when level.
    if (destinationVector.y > heroBlock.GameObject.transform.position.y) {
      path = PathUpAndOver.GetPath(
        heroBlock.GameObject.transform.position, destinationVector);
    } // Up&Over

    // Over and Down
    else if (destinationVector.y < heroBlock.GameObject.transform.position.y) {
      path = PathOverAndDown.GetPath(
        heroBlock.GameObject.transform.position, destinationVector);
    } // Over&Down

    // Direct
    else {
      path = PathDirect.GetPath(
        heroBlock.GameObject.transform.position, destinationVector);
    } // Direct

    // Get a reference to the animator that moves this block in 3-space.
    PathAnimator pathAnimator = heroBlock.GameObject.GetComponent<PathAnimator>();

    // Animate to the destination.
    pathAnimator.Animate(path);
  } // AnimateHeroBlock()

  private void RelocateContinueAnimationHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);

    Vector3 destinationVector =
      gameState.BlockStackLocationToGlobal(heroBlock.Block.Location, true);

    // Get a reference to the animator that moves this block in 3-space.
    PathAnimator pathAnimator = heroBlock.GameObject.GetComponent<PathAnimator>();

    // Relocate to the destination.
    pathAnimator.RelocateContinueAnimation(destinationVector);
  } // RelocateContinueAnimationHeroBlock()

  private void DeleteHeroBlock(Block block) {
    // Lookup block in list of known hero blocks; destroy it if it's found.
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      Destroy(heroBlock.GameObject);
      this.heroBlocks.Remove(heroBlock);

      // Unsubscribed so that later moves of a removed block never reach a lookup that returns
      // null.
      block.Moved -= OnBlockMoved;
    }
  } // DeleteHeroBlock()

  private void ClimbHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      HeroBlockController heroBlockController =
        heroBlock.GameObject.GetComponent<HeroBlockController>();

      heroBlockController.Climb();
    }
  }

  private void EndClimbHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      HeroBlockController heroBlockController =
        heroBlock.GameObject.GetComponent<HeroBlockController>();

      heroBlockController.EndClimb();
    }
  }

  private void JumpHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      HeroBlockController heroBlockController =
        heroBlock.GameObject.GetComponent<HeroBlockController>();

      heroBlockController.Jump();
    }
  }

  private void EndJumpHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      HeroBlockController heroBlockController =
        heroBlock.GameObject.GetComponent<HeroBlockController>();

      heroBlockController.EndJump();
    }
  }

  private void CrushHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      HeroBlockController heroBlockController =
        heroBlock.GameObject.GetComponent<HeroBlockController>();

      heroBlockController.Crush();
    }
  }

  private void FallHeroBlock(Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      HeroBlockController heroBlockController =
        heroBlock.GameObject.GetComponent<HeroBlockController>();

      heroBlockController.Fall();

      // Once detached, the block is no longer drawn, rotated or given idle states. Its Moved
      // events also stop reaching the draw methods.
      this.heroBlocks.Remove(heroBlock);
      this.detachedBlocks.Add(heroBlock);

      block.Moved -= OnBlockMoved;
    }
  }

  private void RotateHeroBlock(float angle, Block block) {
    HeroBlock heroBlock = this.GetHeroBlock(block);
    if (heroBlock != null) {
      heroBlock.GameObject.transform.Rotate(new Vector3(0.0F, 1.0F, 0.0F), angle);
    }
  } // RotateHeroBlock()

  private bool IsMoveAnimationInProgress() {
    foreach (HeroBlock block in heroBlocks) {
      PathAnimator pathAnimator = block.GameObject.GetComponent<PathAnimator>();
      // Any attached block still animating holds back the next route step for all of them.
      if (pathAnimator.IsAnimating == true) {
        return true;
      }
    }

    return false;
  }

  private void UpdateDestination() {
    if (this.IsMoveAnimationInProgress()) {
      return;
    }

    if (this.gameState.Controller.HeroRoute != null) {

      // If our block is not necessarily moving, which is to say
      // it's idle-walking, or else jumping up or down.
      Path nextPath = this.gameState.Controller.HeroRoute.Paths.Skip(1).FirstOrDefault();

      // The final move has an END alone, and has no following paths.
      if (nextPath != null) {
        // Throws if the hero has no blocks.
        Block hero = this.gameState.Controller.BlockStack.Hero.Blocks.First();
        BlockStackVector destinationVector = nextPath.Subtract(hero.Location);
        // Animate is used so that IsMoveAnimationInProgress gates the next step until this one
        // finishes.
        this.gameState.Controller.MoveHero(destinationVector, BlockMoveKind.Animate);
      }
    }
  } // UpdateDestination()

  private void DestroyAllDetachedBlocks() {
    foreach (HeroBlock block in this.detachedBlocks) {
      Destroy(block.GameObject);
    }
    this.detachedBlocks.Clear();

    return;
  } // DestroyAllDetachedBlocks()

  private void DestroyReadyForDestroyBlocks() {
    List<HeroBlock> blocksToBeRemoved = new List<HeroBlock>();
    foreach (HeroBlock block in this.detachedBlocks) {
      HeroBlockController heroBlockController =
        block.GameObject.GetComponent<HeroBlockController>();

      if (heroBlockController.BlockStates.Contains(
        HeroBlockStateKind.ReadyForDestroy)) {

        Destroy(block.GameObject);
        blocksToBeRemoved.Add(block);
      }
    } // foreach.

    // Removal happens after the loop because changing a List during foreach throws.
    foreach (HeroBlock block in blocksToBeRemoved) {
      this.detachedBlocks.Remove(block);
    } // foreach.

    return;
  }

  private void PlayIdleLottery() {
    this.timeSinceLastIdleLottery += Time.deltaTime;

    if (this.timeSinceLastIdleLottery >= IDLE_LOTTERY_INTERVAL_SECONDS) {
      // Reset to zero rather than reduced by the interval, so any time past one second is dropped.
      this.timeSinceLastIdleLottery = 0;

      // Next(0, 4) returns 0–3, so the roll wins 1 time in 4, at most once a second.
      int lottery = this.random.Next(0, IDLE_LOTTERY_ODDS);

      if ((lottery == 0) || (this.celebrateNextIdle)) {
        // Only play idle animation for this block if no other animation
        // states are currently underway for this block.
        // The problem is, since these HeroBlock tasks are not synchronized,
        // it it's theoretically possible that the idle animation is set to
        // a state while another block is climbing.
        bool idleAnimationPermitted = true;
        foreach (HeroBlock block in this.heroBlocks) {
          HeroBlockController heroBlockController =
            block.GameObject.GetComponent<HeroBlockController>();

          // Any active state on any attached block vetoes idling for all blocks, keeping them in
          // step. A running idle state also blocks the next one until idleDuration passes.
          if (heroBlockController.BlockStates.Count() > 0) {
            idleAnimationPermitted = false;
            break;
          }
        } // foreach

        if (idleAnimationPermitted) {
          // Derive an idle state style. Initialize to the idle state,
          // and add an "impatient" trigger. The character will only
          // drop into impatient style if the player has been not moved
          // the character for a sufficient number of seconds.
          HeroBlockStateKind idleAnimationStateKind =
            HeroBlockStateKind.Idle1;

          // Celebration overrides random state.
          if (this.celebrateNextIdle) {
            // Cleared only once idling is permitted. A pending celebration therefore waits for
            // every block to be free and skips the roll meanwhile.
            this.celebrateNextIdle = false;

            // Get a celebration state.
            int celebrationState = this.random.Next(0, 2);
            if (celebrationState == 0) {
              idleAnimationStateKind = HeroBlockStateKind.Idle5;
            } else {
              idleAnimationStateKind = HeroBlockStateKind.Idle6;
            }
          } else {
            // In impatient state; roll for idle state.
            if (this.timeSinceLastMovement >= IMPATIENT_TRIGGER_SECONDS) {
              int idleAnimationRandomNum = this.random.Next(0, 5);
              if (idleAnimationRandomNum == 0) {
                idleAnimationStateKind = HeroBlockStateKind.Idle1;
              } else if (idleAnimationRandomNum == 1) {
                idleAnimationStateKind = HeroBlockStateKind.Idle2;
              } else if (idleAnimationRandomNum == 2) {
                idleAnimationStateKind = HeroBlockStateKind.Idle3;
              } else if (idleAnimationRandomNum == 3) {
                idleAnimationStateKind = HeroBlockStateKind.Idle4;
              } else  { // (idleAnimationRandomNum == 4)
                idleAnimationStateKind = HeroBlockStateKind.Idle7;
              }
            }
          }

          foreach (HeroBlock block in this.heroBlocks) {
            HeroBlockController heroBlockController =
              block.GameObject.GetComponent<HeroBlockController>();

            // Every attached block gets the same idle state.
            heroBlockController.SetIdleState(idleAnimationStateKind);
          } // foreach
        } // if
      } // if lottery
    }
  } // PlayIdleLottery()
} // class HeroController
