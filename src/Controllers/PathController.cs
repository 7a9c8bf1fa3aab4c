/*
 * Keeps one scene marker per Path in the game controller's hero route, and rebuilds the whole set
 * each time the controller raises RouteUpdated. Markers are positioned with GameState's
 * shadow-quad conversion. In Update, the last marker (the destination) is shown when
 * showDestination is set, and every other marker is visible only in debug mode. PathBlocksToJSON
 * reports the row, column and level of each current marker.
 */
using Fensania.Models;
using LanroRex.Unity.Animation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PathController : MonoBehaviour {
	private GameState gameState;
	public GameObject game;
	public GameObject prefabPath;
	public bool isPrefabPathQuad;
	public bool showDestination;

	/// <summary>
	/// Entries are added in the order of HeroRoute.Paths after a full clear, so the last entry is
	/// the route's final path. Update relies on this to pick out the destination.
	/// </summary>
	private List<PathBlock> pathBlocks = new List<PathBlock>();

	internal class PathBlock {
		public PathBlock(Fensania.Models.Path path, GameObject gameObject) {
			this.Path = path;
			this.GameObject = gameObject;
		}

		public Fensania.Models.Path Path { get; set; }
		public GameObject GameObject { get; set; }
	}

	private PathBlock GetPathBlock(Fensania.Models.Path path) {
		// SingleOrDefault throws if two entries share one Path. SpawnPathBlocks avoids this by
		// looking a Path up before it creates a marker for it.
		return pathBlocks.Where(b => b.Path == path).SingleOrDefault();
	}

	/// <summary>
	/// With no markers the output is { "PathBlocks" : [  ] }.
	/// </summary>
	public string PathBlocksToJSON() { // creates a representation of the path blocks in a JSON-like (but not quite actual JSON) format.
		var sb = new StringBuilder();

		sb.Append("{ ");
		sb.Append("\"PathBlocks\" : [ ");
		bool isFirstPathBlock = true;

		foreach (var pathBlock in pathBlocks) {
			if (isFirstPathBlock) {
				isFirstPathBlock = false;
			}
			else {
				sb.Append(", ");
			}

			sb.Append("{ ");
			sb.Append("\"Row\" : " + pathBlock.Path.Row + ", ");
			sb.Append("\"Col\" : " + pathBlock.Path.Col + ", ");
			sb.Append("\"Level\" : " + pathBlock.Path.Level + " ");
			sb.Append("}");
		}

		sb.Append(" ] ");
		sb.Append("}");

		return sb.ToString();
	}


	private void OnRouteUpdated(object sender, EventArgs eventArgs) {
		SpawnPathBlocks();
	}

	// Use this for initialization
	void Start () {
		gameState = game.GetComponent<GameState>();

		// The bound makes this loop run exactly once, so it only looks for a scene object named
		// PathBlock1.
		for (int i = 1; i <= 1; i++) {
			Destroy(GameObject.Find("PathBlock" + i));
		}

		// Markers exist only after the first RouteUpdated that arrives after this subscription; a
		// route set before Start is not drawn.
		gameState.Controller.RouteUpdated += OnRouteUpdated;
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < pathBlocks.Count; i++) {
			PathBlock pathBlock = pathBlocks[i];
			if(i == pathBlocks.Count - 1 && showDestination) {
				pathBlock.GameObject.SetActive(true);
			}
			else {
				pathBlock.GameObject.SetActive(gameState.isDebugMode);
			}
		}
	}

	private void SpawnPathBlocks() {
		// The list is emptied first, so GetPathBlock below finds only markers made earlier in this
		// same pass. If a Path appears twice in the route, it reuses a single marker.
		ClearPathBlocks();

		if (gameState.Controller.HeroRoute == null) {
			// do nothing
		}
		else {
			foreach (var gamePath in gameState.Controller.HeroRoute.Paths) {
				PathBlock pathBlock = GetPathBlock(gamePath);
				if (pathBlock == null) {
					var gameObject = Instantiate(prefabPath, transform);
					gameObject.SetActive(gameState.isDebugMode);
					pathBlock = new PathBlock(gamePath, gameObject);
					pathBlocks.Add(pathBlock);
				}
				DrawPathBlock(gamePath);
			}
		}
	}

	private void DrawPathBlock(Fensania.Models.Path path) {
		PathBlock pathBlock = GetPathBlock(path);
		var level = path.Level;

		if(isPrefabPathQuad) {
			// For a quad prefab the marker is drawn one level lower; for example, a path at Level
			// 3 is placed at level 2.
			level--;
		}

		Vector3 targetPosition = gameState.BlockStackLocationToGlobalForShadowQuad(new BlockStackLocation(path.Row, path.Col, level));

		pathBlock.GameObject.transform.position = targetPosition;
	}

	private void ClearPathBlocks() {
		// The entries are copied to a separate list first, because removing items from pathBlocks
		// while a foreach runs over it would throw InvalidOperationException.
		List<PathBlock> pathBlocksToClear = new List<PathBlock>();
		foreach (var pathBlock in pathBlocks) {
			pathBlocksToClear.Add(pathBlock);
		}
		foreach (var pathBlockToClear in pathBlocksToClear) {
			Destroy(pathBlockToClear.GameObject);
			pathBlocks.Remove(pathBlockToClear);
		}
	}
}
