/*
 * Mirrors the model's pile as scene blocks. Objects are created on Pile.BlockAdded, destroyed on
 * BlockRemoved and snapped into place on each block's Moved event. When the controller raises
 * BlockDetached, the object's BlockController.Detach is called and its entry moves from pileBlocks
 * to detachedBlocks. Detached objects are destroyed when their BlockController reports
 * ReadyForDestroy, when DestroyDetachedBlock is called, or all together on GameStart.
 * IsPileCollision uses only the objects still in the pile; PieceController calls it to validate
 * moves.
 */
using Fensania.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PileController : MonoBehaviour {
	private GameState gameState;
	public GameObject game;
	public GameObject prefabBlock;

	private List<PileBlock> pileBlocks = new List<PileBlock>();
	/// <summary>
	/// Holds objects no longer in the pile model that are still in the scene. They are left out of
	/// the lookups and collision checks, which read only pileBlocks.
	/// </summary>
	private List<PileBlock> detachedBlocks = new List<PileBlock>();

	internal class PileBlock {
		public PileBlock(Block block, GameObject gameObject) {
			this.Block = block;
			this.GameObject = gameObject;
		}

		public Block Block { get; set; }
		public GameObject GameObject { get; set; }
	}

	private PileBlock GetPileBlock(Block block) {
		return pileBlocks.Where(b => b.Block == block).SingleOrDefault();
	}

	public Block GetBlockMatchingGameObject(GameObject gameObj) {
		Block foundBlock = null;
        if (gameObj == null) {
            return null;
        }

		foreach (var pileBlock in pileBlocks) {
			if (pileBlock.GameObject == gameObj) {
				foundBlock = pileBlock.Block;
				break;
			}
		}

		return foundBlock;
	}

	public Block GetBlockMatchingGameObjectTag(String tag) {
		Block foundBlock = null;
        if (tag.Length == 0) {
            return null;
        }

		foreach (var pileBlock in pileBlocks) {
			if (pileBlock.GameObject.CompareTag(tag)) {
				foundBlock = pileBlock.Block;
				break;
			}
		}

		return foundBlock;
    }

    /// <summary>
    /// Only detached objects are considered; an object still in the pile, or one this controller
    /// does not know, is ignored.
    /// </summary>
    public void DestroyDetachedBlock(GameObject gameObject) {
        PileBlock foundPileBlock = null;

        foreach(var pileBlock in detachedBlocks) {
            if(pileBlock.GameObject == gameObject) {
                foundPileBlock = pileBlock;
                break;
            }
        }

        if (foundPileBlock != null) {
            Destroy(foundPileBlock.GameObject);
            detachedBlocks.Remove(foundPileBlock);
        }
    }

    /// <summary>
    /// Returns on the first pile collider that overlaps; with an empty pile the result is false.
    /// Each pile object needs a BoxCollider.
    /// </summary>
    public bool IsPileCollision(Bounds bounds) {
        foreach (var pileBlock in pileBlocks) {
            var box = pileBlock.GameObject.GetComponent<BoxCollider>();
            if (box.bounds.Intersects(bounds))
                return true;
        }
        return false;
    }

	public string PileBlocksToJSON() { // creates a representation of the pile blocks in a JSON-like (but not quite actual JSON) format.
		var sb = new StringBuilder();

		sb.Append("{ ");
		sb.Append("\"PileBlocks\" : [ ");
		bool isFirstPileBlock = true;

		foreach (var pileBlock in pileBlocks) {
			if (isFirstPileBlock) {
				isFirstPileBlock = false;
			}
			else {
				sb.Append(", ");
			}

			sb.Append("{ ");
			// The format matches PieceBlocksToJSON, with ObjectID first and a nested Location.
			sb.Append("\"ObjectID\" : " + pileBlock.Block.ObjectID + ", ");
			sb.Append("\"Location\" : ");
			sb.Append("{ ");
			sb.Append("\"Row\" : " + pileBlock.Block.Location.Row + ", ");
			sb.Append("\"Col\" : " + pileBlock.Block.Location.Col + ", ");
			sb.Append("\"Level\" : " + pileBlock.Block.Location.Level + " ");
			sb.Append("} ");
			sb.Append("}");
		}

		sb.Append(" ] ");
		sb.Append("}");

		return sb.ToString();
	}

	private void OnBlockAdded(object sender, BlockEventArgs eventArgs) {
		SpawnPileBlock(eventArgs.Block);
	}

	private void OnBlockRemoved(object sender, BlockEventArgs eventArgs) {
		DeletePileBlock(eventArgs.Block);
	}

	/// <summary>
	/// The sender is the moved block itself; Moved is subscribed only for blocks in pileBlocks.
	/// </summary>
	private void OnBlockMoved(object sender, EventArgs eventArgs) {
		Block block = (Block)sender;
		DrawPileBlock(block);
	}

	/// <summary>
	/// PieceController handles this same event too. Each controller highlights only blocks found in
	/// its own list, so a block is highlighted by whichever controller owns it.
	/// </summary>
	private void OnBlockInSequence(object sender, BlockEventArgs eventArgs) {
		HighlightPileBlock(eventArgs.Block);
	}

	private void OnBlockDetached(object sender, BlockEventArgs eventArgs) {
		DetachPileBlock(eventArgs.Block);
    }

    private void OnGameStart(object sender, EventArgs eventArgs) {
        DestroyAllDetachedBlocks();
    }

	// Use this for initialization
	void Start () {
		gameState = game.GetComponent<GameState>();

		// Removes scene objects named PileBlock1 through PileBlock9 by name when the component
		// starts.
		for (int i = 1; i <= 9; i++) {
			Destroy(GameObject.Find("PileBlock" + i));
		}
        // Detached objects left over from the previous game are cleared when a new game starts.
        gameState.Controller.GameStart += OnGameStart;
        gameState.Controller.BlockStack.Pile.BlockAdded += OnBlockAdded;
		gameState.Controller.BlockStack.Pile.BlockRemoved += OnBlockRemoved;
		gameState.Controller.BlockInSequence += OnBlockInSequence;
		gameState.Controller.BlockDetached += OnBlockDetached;
	}

	// Update is called once per frame
	void Update() {
        // This poll is the only place where a detached object is removed after its BlockController
        // marks it ReadyForDestroy.
        DestroyReadyForDestroyBlocks();
    }

    private void SpawnPileBlock(Block block) {
		var pileBlock = GetPileBlock(block);
		if (pileBlock == null) {
			var gameObject = Instantiate(prefabBlock, transform);
			gameObject.transform.localScale = new Vector3(gameState.blockScale, gameState.blockScale, gameState.blockScale);
			pileBlock = new PileBlock(block, gameObject);
			pileBlocks.Add(pileBlock);
			block.Moved += OnBlockMoved;
		}
		DrawPileBlock(block);
	}

	private void DrawPileBlock(Block block) {
		PileBlock pileBlock = GetPileBlock(block);
		Vector3 targetPosition = gameState.BlockStackLocationToGlobal(pileBlock.Block.Location);
		// Pile objects are placed directly, without animation.
		pileBlock.GameObject.transform.position = targetPosition;
	}

	private void DeletePileBlock(Block block) {
		var pileBlock = GetPileBlock(block);
		if (pileBlock != null) {
			Destroy(pileBlock.GameObject);
			pileBlocks.Remove(pileBlock);
			block.Moved -= OnBlockMoved;
		}
	}

	private void HighlightPileBlock(Block block) {
		var pileBlock = GetPileBlock(block);
		if(pileBlock != null) {
			var controller = pileBlock.GameObject.GetComponent<BlockController>();
			controller.Highlight();
		}
	}

	private void DetachPileBlock(Block block) {
		var pileBlock = GetPileBlock(block);
		if (pileBlock != null) {
			var controller = pileBlock.GameObject.GetComponent<BlockController>();
			controller.Detach();
			// The entry moves lists rather than being destroyed, so the object stays visible while
			// its BlockController handles the detach.
			pileBlocks.Remove(pileBlock);
			detachedBlocks.Add(pileBlock);
			// After this, moves of the model block no longer reposition the detached object.
			block.Moved -= OnBlockMoved;
		}
	}

	private void DestroyAllDetachedBlocks() {
		// Unity's Destroy takes effect after the current frame's update, so clearing the list
		// straight away leaves no stale entries behind.
		foreach (var pileBlock in detachedBlocks) {
			Destroy(pileBlock.GameObject);
		}
		detachedBlocks.Clear();
	}

	private void DestroyReadyForDestroyBlocks() {
		// Matches are collected first and removed afterwards, because changing detachedBlocks
		// inside the foreach would throw InvalidOperationException.
		List<PileBlock> blocksToRemove = new List<PileBlock>();
		foreach (var detachedBlock in detachedBlocks) {
			var controller = detachedBlock.GameObject.GetComponent<BlockController>();
			if(controller.BlockStates.Contains(BlockStateKind.ReadyForDestroy)) {
				Destroy(detachedBlock.GameObject);
				blocksToRemove.Add(detachedBlock);
			}
		}
		foreach(var block in blocksToRemove) {
			detachedBlocks.Remove(block);
		}
	}
}
