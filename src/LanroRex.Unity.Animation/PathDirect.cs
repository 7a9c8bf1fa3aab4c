/*
 * Builds a one-point path straight to the destination; the source is not used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanroRex.Unity.Animation {
	public static class PathDirect {
        public static IEnumerable<Vector3> GetPath(Vector3 source, Vector3 destination) {
			List<Vector3> path = new List<Vector3>();
			path.Add(destination);
			return path;
		}
	};
}
