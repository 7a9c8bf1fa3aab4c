/*
 * Builds a two-point path that moves vertically at the source x and z, then across. For example,
 * (0,1,0) to (3,5,2) passes (0,5,0).
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanroRex.Unity.Animation {
	public static class PathUpAndOver {
		public static IEnumerable<Vector3> GetPath(Vector3 source, Vector3 destination) {
			List<Vector3> path = new List<Vector3>();
			Vector3 mid = new Vector3(source.x, destination.y, source.z);
			path.Add(mid);
			path.Add(destination);
			return path;
		}
	}
}
