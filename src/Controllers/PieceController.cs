/*
 * Mirrors the model's falling piece, and a separate tutorial piece drawn with the wireframe
 * prefab, as scene objects. Objects are created and destroyed on the model's BlockAdded and
 * BlockRemoved events and repositioned on each block's Moved event. Normal piece objects move
 * through their PathAnimator: they are snapped, animated along a direct path, or relocated while
 * the animation continues, depending on BlockMoveKind. Each frame, Update sets every animator's
 * speed from the drop setting. It then requests the next automatic move once no block is
 * animating. IsPieceBlockMovementValid checks a proposed move against the pile's colliders through
 * PileController.
 */
using Fensania.Models;
using LanroRex.Unity.Animation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PieceController : MonoBehaviour {
	private GameState gameState;
	public GameObject game;
	public GameObject prefabBlock;
	public GameObject prefabWireFrameBlock;

	/// <summary>
	/// The two lists are kept apart so that lookups, Moved handlers and cleanup for the normal
	/// piece never touch tutorial objects, and the reverse.
	/// </summary>
	private List<PieceBlock> pieceBlocks = new List<PieceBlock>();
	private List<PieceBlock> tutorialPieceBlocks = new List<PieceBlock>();

	internal class PieceBlock {
		public PieceBlock(Block block, GameObject gameObject) {
			this.Block = block;
			this.GameObject = gameObject;
		}

		public Block Block { get; set; }
		public GameObject GameObject { get; set; }
	}

	private PieceBlock GetPieceBlock(Block block) {
		// This returns null for a block that has no object here, and throws if two entries hold
		// the same block. SpawnPieceBlock avoids that by checking before it adds.
		return pieceBlocks.Where(b => b.Block == block).SingleOrDefault();
	}

	private PieceBlock GetTutorialPieceBlock(Block block) {
		return tutorialPieceBlocks.Where(b => b.Block == block).SingleOrDefault();
	}

	/// <summary>
	/// Searches only normal piece objects, so tutorial and pile objects return null, as does a null
	/// argument.
	/// </summary>
	public Block GetBlockMatchingGameObject(GameObject gameObj) {
		Block foundBlock = null;
		if (gameObj == null) {
			return null;
		}

		foreach (var pieceBlock in pieceBlocks) {
			if (pieceBlock.GameObject == gameObj) {
				foundBlock = pieceBlock.Block;
				break;
			}
		}

		return foundBlock;
	}

	/// <summary>
	/// Returns the block of the first piece object carrying the tag. An empty tag returns null, and
	/// a null tag throws at the Length check.
	/// </summary>
	public Block GetBlockMatchingGameObjectTag(String tag) {
		Block foundBlock = null;
		if (tag.Length == 0) {
			return null;
		}

		foreach (var pieceBlock in pieceBlocks) {
			if (pieceBlock.GameObject.CompareTag(tag)) {
				foundBlock = pieceBlock.Block;
				break;
			}
		}

		return foundBlock;
	}

	/// <summary>
	/// The block must have an object in pieceBlocks. The test shifts the target by the gap between
	/// the block's logical world position and where its object currently is, so an object that is
	/// still animating is tested where it would actually land. For example, logical y 2.0 with the
	/// object at 2.4 gives offsetY -0.4, so a target at y 1.0 is tested at y 1.4.
	/// </summary>
	public bool IsPieceBlockMovementValid(Block block, BlockStackVector vector) { // can we move the block specified by the vector passed in
		var pieceBlock = GetPieceBlock(block);
		Vector3 currentVectorValue = gameState.BlockStackLocationToGlobal(block.Location);

		float offsetX = currentVectorValue.x - pieceBlock.GameObject.transform.position.x;
		float offsetY = currentVectorValue.y - pieceBlock.GameObject.transform.position.y;
		float offsetZ = currentVectorValue.z - pieceBlock.GameObject.transform.position.z;

		BlockStackLocation targetLocation = new BlockStackLocation(
			block.Location.Row + vector.RowTranslation,
			block.Location.Col + vector.ColTranslation,
			block.Location.Level + vector.LevelTranslation);

		Vector3 targetVectorValue = gameState.BlockStackLocationToGlobal(targetLocation);

		targetVectorValue = new Vector3(
			targetVectorValue.x - offsetX,
			targetVectorValue.y - offsetY,
			targetVectorValue.z - offsetZ);

		// value is divided by 2 because the block scale is relatively 0.0 to 1.0, where 0.0 creates an invisible wall and 1.0 makes a wall on each side
		float scale = gameState.blockScale * 0.5f;

		// Bounds takes a full size, not extents. With blockScale 0.9 the test box is 0.45 across,
		// or 0.225 each way from the centre.
		Bounds targetBounds = new Bounds(targetVectorValue, new Vector3(scale, scale, scale));

		// A scene object named "Pile" with a PileController is looked up on every call and must
		// exist.
		PileController pileController = GameObject.Find("Pile").GetComponent<PileController>();

		// The move is valid only when the box overlaps none of the pile blocks' colliders.
		return !pileController.IsPileCollision(targetBounds);
	}

	public string PieceBlocksToJSON() { // creates a representation of the piece blocks in a JSON-like (but not quite actual JSON) format.
		var sb = new StringBuilder();

		sb.Append("{ ");
		sb.Append("\"PieceBlocks\" : [ ");
		bool isFirstPieceBlock = true;

		foreach (var pieceBlock in pieceBlocks) {
			if (isFirstPieceBlock) {
				isFirstPieceBlock = false;
			}
			else {
				sb.Append(", ");
			}

			sb.Append("{ ");
			// Each entry nests its Location as a Row, Col and Level object after the block's
			// ObjectID.
			sb.Append("\"ObjectID\" : " + pieceBlock.Block.ObjectID + ", ");
			sb.Append("\"Location\" : ");
			sb.Append("{ ");
			sb.Append("\"Row\" : " + pieceBlock.Block.Location.Row + ", ");
			sb.Append("\"Col\" : " + pieceBlock.Block.Location.Col + ", ");
			sb.Append("\"Level\" : " + pieceBlock.Block.Location.Level + " ");
			sb.Append("} ");
			sb.Append("}");
		}

		sb.Append(" ] ");
		sb.Append("}");

		return sb.ToString();
	}

	private void OnBlockAdded(object sender, BlockEventArgs eventArgs) {
		SpawnPieceBlock(eventArgs.Block);
	}

	private void OnBlockRemoved(object sender, BlockEventArgs eventArgs) {
		DeletePieceBlock(eventArgs.Block);
	}

	private void OnTutorialBlockAdded(object sender, BlockEventArgs eventArgs) {
		SpawnTutorialPieceBlock(eventArgs.Block);
	}

	private void OnTutorialBlockRemoved(object sender, BlockEventArgs eventArgs) {
		DeleteTutorialPieceBlock(eventArgs.Block);
	}

	private void OnBlockMoved(object sender, BlockMoveEventArgs eventArgs) {
		// Moved is subscribed only in SpawnPieceBlock, so the sender is a block that has an entry
		// in pieceBlocks.
		Block block = (Block)sender;
		// RelocateContinueAnimation and Animate go to their own animator calls; any other kind
		// snaps the object through Relocate.
		if (eventArgs.BlockMoveKind == BlockMoveKind.RelocateContinueAnimation) {
			RelocateContinueAnimationPieceBlock(block);
		}
		else if (eventArgs.BlockMoveKind == BlockMoveKind.Animate) {
			AnimatePieceBlock(block);
        }
        else {
			DrawPieceBlock(block);
		}
	}

	private void OnTutorialBlockMoved(object sender, BlockMoveEventArgs eventArgs) {
		DrawTutorialPieceBlock((Block)sender);
	}

	private void OnBlockInSequence(object sender, BlockEventArgs eventArgs) {
		HighlightPieceBlock(eventArgs.Block);
	}

	private void OnBlockDetached(object sender, BlockEventArgs eventArgs) {
	}

	// Use this for initialization
	void Start () {
		gameState = game.GetComponent<GameState>();

		// Removes scene objects named PieceBlock1 through PieceBlock9 by name when the component
		// starts.
		for (int i = 1; i <= 9; i++) {
			Destroy(GameObject.Find("PieceBlock" + i));
		}

		// Both pieces are subscribed for adds and removes. Each block's own Moved event is hooked
		// later, when that block's object is spawned.
		gameState.Controller.BlockStack.Piece.BlockAdded += OnBlockAdded;
		gameState.Controller.BlockStack.Piece.BlockRemoved += OnBlockRemoved;
		gameState.Controller.BlockInSequence += OnBlockInSequence;
		gameState.Controller.BlockDetached += OnBlockDetached;

		gameState.Controller.BlockStack.TutorialPiece.BlockAdded += OnTutorialBlockAdded;
		gameState.Controller.BlockStack.TutorialPiece.BlockRemoved += OnTutorialBlockRemoved;
	}

	// Update is called once per frame
	void Update() {
		foreach (PieceBlock pieceBlock in pieceBlocks) {
			var pathAnimator = pieceBlock.GameObject.GetComponent<PathAnimator>();

			// The speed in units per second is the reciprocal of the drop time; for example, 0.5
			// seconds gives 2 units per second.
			pathAnimator.speedUnitsPerSecond = (1f / gameState.Controller.PieceDropSpeedSeconds);
		}

		if (gameState.IsGameRunning) {
			if (!gameState.isDebugMode || gameState.debugAutoMove) { // only do the movement when playing or when in debug mode with self-movement turned on.
				UpdateDestination();
			}
		}
	}

	private void SpawnPieceBlock(Block block) {
		var pieceBlock = GetPieceBlock(block);
		if (pieceBlock == null) {
			var gameObject = Instantiate(prefabBlock, transform);
			// The object scale is uniform and uses the same blockScale that sizes the collision
			// box in IsPieceBlockMovementValid.
			gameObject.transform.localScale = new Vector3(gameState.blockScale, gameState.blockScale, gameState.blockScale);
			pieceBlock = new PieceBlock(block, gameObject);
			pieceBlocks.Add(pieceBlock);
			// This subscription is paired with the unsubscribe in DeletePieceBlock, so removed
			// blocks no longer reach OnBlockMoved.
			block.Moved += OnBlockMoved;
		}
		DrawPieceBlock(block);
	}

	private void SpawnTutorialPieceBlock(Block block) {
		var pieceBlock = GetTutorialPieceBlock(block);
		if (pieceBlock == null) {
			var gameObject = Instantiate(prefabWireFrameBlock, transform);
			// Tutorial objects get the same uniform scale but no animator use.
			// DrawTutorialPieceBlock sets their position directly.
			gameObject.transform.localScale = new Vector3(gameState.blockScale, gameState.blockScale, gameState.blockScale);
			pieceBlock = new PieceBlock(block, gameObject);
			tutorialPieceBlocks.Add(pieceBlock);
			block.Moved += OnTutorialBlockMoved;
		}
		DrawTutorialPieceBlock(block);
	}

	private void DrawTutorialPieceBlock(Block block) {
		PieceBlock pieceBlock = GetTutorialPieceBlock(block);
		Vector3 targetPosition = gameState.BlockStackLocationToGlobal(pieceBlock.Block.Location);
		pieceBlock.GameObject.transform.position = targetPosition;
	}

	private void DrawPieceBlock(Block block) {
		PieceBlock pieceBlock = GetPieceBlock(block);
		Vector3 targetPosition = gameState.BlockStackLocationToGlobal(pieceBlock.Block.Location);
		var pathAnimator = pieceBlock.GameObject.GetComponent<PathAnimator>();
		// Relocate is used for moves that are neither Animate nor RelocateContinueAnimation, and
		// for the first placement after a spawn.
		pathAnimator.Relocate(targetPosition);
	}

	private void AnimatePieceBlock(Block block) {
		PieceBlock pieceBlock = GetPieceBlock(block);
		Vector3 targetPosition = gameState.BlockStackLocationToGlobal(pieceBlock.Block.Location);
		// The path runs from the object's current position, not from its previous logical
		// location, so an interrupted animation carries on from wherever the object is.
		IEnumerable<Vector3> path = PathDirect.GetPath(pieceBlock.GameObject.transform.position, targetPosition);
		var pathAnimator = pieceBlock.GameObject.GetComponent<PathAnimator>();
		pathAnimator.Animate(path);
    }

	private void RelocateContinueAnimationPieceBlock(Block block) {
		PieceBlock pieceBlock = GetPieceBlock(block);
		Vector3 targetPosition = gameState.BlockStackLocationToGlobal(pieceBlock.Block.Location);
		var pathAnimator = pieceBlock.GameObject.GetComponent<PathAnimator>();
		pathAnimator.RelocateContinueAnimation(targetPosition);
	}

	private void DeletePieceBlock(Block block) {
		var pieceBlock = GetPieceBlock(block);
		if (pieceBlock != null) {
			Destroy(pieceBlock.GameObject);
			pieceBlocks.Remove(pieceBlock);
			block.Moved -= OnBlockMoved;
		}
	}

	private void DeleteTutorialPieceBlock(Block block) {
		var pieceBlock = GetTutorialPieceBlock(block);
		if (pieceBlock != null) {
			Destroy(pieceBlock.GameObject);
			tutorialPieceBlocks.Remove(pieceBlock);
			block.Moved -= OnTutorialBlockMoved;
		}
	}

	private void HighlightPieceBlock(Block block) {
		var pieceBlock = GetPieceBlock(block);
		if (pieceBlock != null) {
			var controller = pieceBlock.GameObject.GetComponent<BlockController>();
			// Only blocks in pieceBlocks are highlighted here; PileController handles the same
			// event for pile blocks.
			controller.Highlight();
		}
	}

	/// <summary>
	/// If any normal piece object is still animating, this returns true and the next automatic move
	/// waits.
	/// </summary>
	private bool IsMoveAnimationInProgress() {
		foreach (PieceBlock pieceBlock in pieceBlocks) {
			var pathAnimator = pieceBlock.GameObject.GetComponent<PathAnimator>();
			if (pathAnimator.IsAnimating) {
				return true;
			}
		}

		return false;
	}

	private void UpdateDestination() {
		if (!IsMoveAnimationInProgress()) {
            // Update calls this every frame, so a new Animate move with vector (0, 0, -1) is
            // requested as soon as the previous animation ends. The pace of play therefore follows
            // the animator speed set in Update.
            gameState.Controller.MovePiece(new BlockStackVector(0, 0, -1), BlockMoveKind.Animate, null);
		}
	}
}
