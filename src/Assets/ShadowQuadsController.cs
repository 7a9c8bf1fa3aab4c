/*
 * Keeps a flat quad in the scene under each ShadowQuad the block stack reports, marking the cell
 * where a falling block will land. Each entry pairs a ShadowQuad with an optional scene object and
 * a flag that picks the ground-level material. Creating an entry subscribes to its block's Moved
 * event, and deleting it unsubscribes. On a move or a detached block, the controller asks
 * Pile.GetMaxLevel for the level below the block, stores it in the ShadowQuad, and then hides,
 * respawns or redraws the quad. Creation and deletion are followed only when
 * useShadowQuadToShowWherePieceWillLand is on, while detached blocks are handled regardless.
 */
using System.Collections.Generic;
using UnityEngine;
using Fensania.Models;
using System.Linq;

public class ShadowQuadsController : MonoBehaviour
{
    private GameState gameState;
    public GameObject game;

    public GameObject prefabShadowQuad;
    public Material ShadowMaterial;
    public Material ShadownGroundLevelMaterial;

    /// <summary>
    /// An entry can outlive its scene object: GameObject is set to null when the quad is hidden and
    /// filled again on respawn.
    /// </summary>
    private List<ShadowQuadGameObject> quads = new List<ShadowQuadGameObject>();

    private ShadowQuadGameObject GetShadowQuadGameObject(ShadowQuad shadowQuad)
    {
        // Matches by the ShadowQuad itself; SingleOrDefault throws if two entries match.
        return quads.Where(b => b.ShadowQuad == shadowQuad).SingleOrDefault();
    }

    private ShadowQuadGameObject GetShadowQuadGameObject(Block block)
    {
        // Finds the entry whose ShadowQuad belongs to the given block.
        return quads.Where(b => b.ShadowQuad.Block == block).SingleOrDefault();
    }

    // handle events from the stack and the current block

    private void OnShadowQuadCreated(object sender, ShadowQuadEventArgs eventArgs)
    {
        SpawnShadowQuadGameObject(eventArgs.ShadowQuad);
    }

    private void OnShadowQuadDeleted(object sender, ShadowQuadEventArgs eventArgs)
    {
        DeleteShadowQuad(eventArgs.ShadowQuad);
    }

    private void OnBlockMoved(object sender, System.EventArgs eventArgs)
    {
        // The sender must be the Block, since this handler is only subscribed to Block.Moved, in
        // SpawnShadowQuadGameObject.
        UpdateShadowQuadGameObject((Block)sender);
    }

    private void OnBlockDetached(object sender, BlockEventArgs eventArgs)
    {
        // A detached block can change the landing height for quads in its row and column, so each
        // such quad is recomputed.
        var foundQuads = quads.Where(sqgo => 
            sqgo.ShadowQuad.Location.Row == eventArgs.Block.Location.Row &&
            sqgo.ShadowQuad.Location.Col == eventArgs.Block.Location.Col);
        foreach (var quad in foundQuads)
        {
            // The update passes existing entries down, so it never adds to quads while this lazy
            // query is still being enumerated.
            UpdateShadowQuadGameObject(quad.ShadowQuad.Block);
        }
    }

    // Use this for initialization
    void Start()
    {
        gameState = game.GetComponent<GameState>();

        // just because I gave ShadowQuad1 a base name (just ShadowQuad)
        // of the others I don't want to change any scene links, 
        // need to hack around it
        // by deleting ShadowQuad1 which exist in the scene at design time
        Destroy(GameObject.Find("ShadowQuad1"));

        if (gameState.useShadowQuadToShowWherePieceWillLand)
        {
            gameState.Controller.BlockStack.ShadowQuadCreated += OnShadowQuadCreated;
            gameState.Controller.BlockStack.ShadowQuadDeleted += OnShadowQuadDeleted;
        }
        gameState.Controller.BlockDetached += OnBlockDetached;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void SpawnShadowQuadGameObject(ShadowQuad shadowQuad, ShadowQuadGameObject sqgo = null)
    {
        int maxLevel = gameState.Controller.BlockStack.Pile.GetMaxLevel(
            shadowQuad.Location.Row,
            shadowQuad.Location.Col,
            shadowQuad.Location.Level);

        bool isGroundLevel = false;

        // With drawShadowsOnEmptySquares on, an empty column (GetMaxLevel returning 0) is drawn
        // with the ground-level material.
        if (gameState.drawShadowsOnEmptySquares && maxLevel == 0)
        {
            maxLevel = gameState.Controller.BlockStack.GroundLevel - 1;
            isGroundLevel = true;
        }

        // Uses the entry passed in, then any entry already registered, and creates one only if
        // neither exists, so each entry subscribes to Moved once.
        if (sqgo == null)
        {
            sqgo = GetShadowQuadGameObject(shadowQuad);
        }
        if (sqgo == null)
        {
            sqgo = new ShadowQuadGameObject(shadowQuad, null);
            sqgo.isGroundLevel = isGroundLevel;
            quads.Add(sqgo);

            shadowQuad.Block.Moved += OnBlockMoved;
        }
        else
        {
            sqgo.isGroundLevel = isGroundLevel;
        }
        // Covers both a new entry and one whose object was destroyed while its quad was hidden.
        if (sqgo.GameObject == null)
        {
            GameObject gameObject = Instantiate(prefabShadowQuad, this.gameObject.transform);
            gameObject.transform.localScale = new Vector3(gameState.blockScale, gameState.blockScale, gameState.blockScale);
            sqgo.GameObject = gameObject;
        }
        // Looks the entry up again by shadowQuad, so the entry must already be in quads.
        DrawShadowQuad(shadowQuad);
    }

    private void DrawShadowQuad(ShadowQuad shadowQuad, ShadowQuadGameObject sqgo = null)
    {
        if (sqgo == null)
        {
            sqgo = GetShadowQuadGameObject(shadowQuad);
        }
        DrawShadowQuad(sqgo);
    }

    private void DrawShadowQuad(ShadowQuadGameObject quad)
    {
        // Placed at the shadow-quad position for the location, then raised by
        // shadowQuadOffsetFromBlock on the Y axis.
        Vector3 position = gameState.BlockStackLocationToGlobalForShadowQuad(quad.ShadowQuad.Location);
        position += new Vector3(0, gameState.shadowQuadOffsetFromBlock, 0);
        quad.GameObject.transform.position = position;

        Renderer renderer = quad.GameObject.GetComponent<Renderer>();
        if (quad.isGroundLevel)
        {
            renderer.material = ShadownGroundLevelMaterial;
        }
        else
        {
            renderer.material = ShadowMaterial;
        }
    }

    private void DeleteShadowQuad(ShadowQuad shadowQuad)
    {
        var sqgo = GetShadowQuadGameObject(shadowQuad);
        if (sqgo != null)
        {
            Destroy(sqgo.GameObject);
            quads.Remove(sqgo);
            // Unsubscribes Moved so later moves of this block no longer reach a removed entry.
            sqgo.ShadowQuad.Block.Moved -= OnBlockMoved;
        }
    }

    /// <summary>
    /// The Block has been moved, update the location of its shadow quad
    /// </summary>
    /// <param name="block"></param>
    private void UpdateShadowQuadGameObject(Block block)
    {
        var sqgo = GetShadowQuadGameObject(block);
        if (sqgo != null)
        {
            int maxLevel = gameState.Controller.BlockStack.Pile.GetMaxLevel(
                block.Location.Row, 
                block.Location.Col,
                block.Location.Level);

            bool isGroundLevel = false;

            if (gameState.drawShadowsOnEmptySquares && maxLevel == 0)
            {
                maxLevel = gameState.Controller.BlockStack.GroundLevel - 1;
                isGroundLevel = true;
            }

            // The quad keeps the block's row and column but takes the computed level; with
            // drawShadowsOnEmptySquares on and GroundLevel 3, an empty column gives level 2 and
            // the ground material.
            BlockStackLocation location = new BlockStackLocation(block.Location.Row, block.Location.Col, maxLevel);
            sqgo.ShadowQuad.Location = location;

            // A level of 0 hides the quad: the object is destroyed but the entry stays, so a later
            // move can bring it back.
            if (maxLevel == 0)
            {
                Destroy(sqgo.GameObject);
                sqgo.GameObject = null;
            }
            else if (sqgo.GameObject == null)
            {
                // Passes the entry so SpawnShadowQuadGameObject reuses it instead of adding a
                // second one.
                SpawnShadowQuadGameObject(sqgo.ShadowQuad, sqgo);
            }
            else
            {
                sqgo.isGroundLevel = isGroundLevel;
                DrawShadowQuad(sqgo.ShadowQuad);
            }
        }
    }

    internal class ShadowQuadGameObject
    {
        /// <summary>
        /// Makes DrawShadowQuad use ShadownGroundLevelMaterial instead of ShadowMaterial.
        /// </summary>
        public bool isGroundLevel;

        public ShadowQuadGameObject(ShadowQuad shadowQuad, GameObject gameObject)
        {
            this.ShadowQuad = shadowQuad;
            this.GameObject = gameObject;
            this.isGroundLevel = false;
        }

        public ShadowQuad ShadowQuad { get; set; }
        public GameObject GameObject { get; set; }
    }
}
