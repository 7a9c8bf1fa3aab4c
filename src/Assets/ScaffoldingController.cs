/*
 * Shows a layer of wireframe boxes, one per row and column of the block stack, above the stack.
 * Each time the controller raises StackLevelChanged, every existing box is destroyed. If
 * showScaffolding is on, a fresh grid is then spawned. Each box is tracked in a list that pairs
 * its stack location with its scene object. Spawning registers a box before positioning it, and
 * ScaffoldingBlocksToJSON writes out the current list by hand.
 */
using System.Collections.Generic;
using UnityEngine;
using Fensania.Models;
using System.Text;
using System.Linq;

public class ScaffoldingController : MonoBehaviour
{
    private GameState gameState;
    public GameObject game;
    public GameObject prefabWireframeBox;

    /// <summary>
    /// Registry of spawned boxes; spawning checks it first, so this code keeps at most one entry
    /// per location.
    /// </summary>
    private List<ScaffoldingBlock> scaffoldingBlocks = new List<ScaffoldingBlock>();

    private ScaffoldingBlock GetScaffoldingBlock(BlockStackLocation location)
    {
        // SingleOrDefault returns null when nothing matches and throws if two entries match the
        // same location.
        return scaffoldingBlocks.Where(b => b.Location.Equals(location)).SingleOrDefault();
    }

    /// <summary>
    /// Builds text such as { "ScaffoldingBlocks" : [ { "Location" : { "Row" : 1, "Col" : 2, "Level"
    /// : 7 } } ] } from the locations only; an empty list gives an empty array.
    /// </summary>
    public string ScaffoldingBlocksToJSON()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("{ ");
        sb.Append("\"ScaffoldingBlocks\" : [ ");

        // Puts a comma before every entry except the first, so entries are separated without a
        // trailing comma.
        bool first = true;
        foreach (var scaffoldingBlock in scaffoldingBlocks)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                sb.Append(", ");
            }

            sb.Append("{ ");

            sb.Append("\"Location\" : ");
            sb.Append("{ ");
            sb.Append("\"Row\" : " + scaffoldingBlock.Location.Row + ", ");
            sb.Append("\"Col\" : " + scaffoldingBlock.Location.Col + ", ");
            sb.Append("\"Level\" : " + scaffoldingBlock.Location.Level + " ");
            sb.Append("} ");

            sb.Append("}");
        }

        sb.Append(" ] ");
        sb.Append("}");

        return sb.ToString();
    }

    private void OnStackLevelChanged(object sender, LevelEventArgs eventArgs)
    {
        // remove old scaffolding blocks
        List<BlockStackLocation> blockStackLocationsToDelete = new List<BlockStackLocation>();
        // Locations are copied out first because DeleteScaffoldingBlock removes from
        // scaffoldingBlocks, and changing a List while a foreach is iterating it throws.
        foreach (var sb in scaffoldingBlocks)
        {
            blockStackLocationsToDelete.Add(sb.Location);
        }
        foreach (var blockStackLocation in blockStackLocationsToDelete)
        {
            DeleteScaffoldingBlock(blockStackLocation);
        }

        if (gameState.showScaffolding)
        {
            // spawn new scaffolding blocks
            for (int row = 1; row <= gameState.Controller.BlockStack.Rows; ++row)
            {
                for (int col = 1; col <= gameState.Controller.BlockStack.Cols; ++col)
                {
                    // All boxes share one level, GroundLevel plus Rows plus one; with GroundLevel
                    // 1 and 5 rows, every box sits at level 7.
                    SpawnScaffoldingBlock(new BlockStackLocation(row, col, gameState.Controller.BlockStack.GroundLevel + gameState.Controller.BlockStack.Rows + 1));
                }
            }
        }
    }


    // Use this for initialization
    void Start()
    {
        gameState = game.GetComponent<GameState>();

        // just because I gave them all a base name (WireframeBox) and
        // I don't want to change any scene links, need to hack around it
        // by deleting the ones (WireframeBox1, ...) that are already in the scene (from the prefab)
        for (int i = 1; i <= 9; ++i)
        {
            Destroy(GameObject.Find("WireframeBox" + i));
        }
        
        // Subscribed only after gameState is assigned, since the handler reads gameState as soon
        // as the event fires.
        gameState.Controller.StackLevelChanged += OnStackLevelChanged;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void SpawnScaffoldingBlock(BlockStackLocation location)
    {
        // An existing box at this location is reused; only a missing one is instantiated as a
        // child of this object, scaled uniformly by blockScale.
        var sb = GetScaffoldingBlock(location);
        if (sb == null)
        {
            GameObject gameObject = Instantiate(prefabWireframeBox, this.gameObject.transform);
            gameObject.transform.localScale = new Vector3(gameState.blockScale, gameState.blockScale, gameState.blockScale);
            sb = new ScaffoldingBlock(location, gameObject);
            scaffoldingBlocks.Add(sb);
        }
        DrawScaffoldingBlock(location);
    }

    private void DrawScaffoldingBlock(BlockStackLocation location)
    {
        // Expects a block already registered at location; here it is only called right after
        // SpawnScaffoldingBlock has ensured one.
        var sb = GetScaffoldingBlock(location);
        Vector3 position = gameState.BlockStackLocationToGlobal(sb.Location);
        sb.GameObject.transform.position = position;
    }

    private void DeleteScaffoldingBlock(BlockStackLocation location)
    {
        // Does nothing when no block is at location; otherwise destroys the scene object and drops
        // the entry.
        var sb = GetScaffoldingBlock(location);
        if (sb != null)
        {
            Destroy(sb.GameObject);
            scaffoldingBlocks.Remove(sb);
        }
    }

    /// <summary>
    /// Pairs a stack location with the wireframe box drawn for it.
    /// </summary>
    internal class ScaffoldingBlock
    {
        public ScaffoldingBlock(BlockStackLocation blockStackLocation, GameObject gameObject)
        {
            this.Location = blockStackLocation;
            this.GameObject = gameObject;
        }

        public BlockStackLocation Location { get; set; }
        public GameObject GameObject { get; set; }
    }
}
