/*
 * Immutable pairing of a target position with an optional travel time, where null means no time is
 * given.
 */
using UnityEngine;

namespace LanroRex.Unity.Animation {
	public class Waypoint {
		Vector3 destination;
		float? travelTime;

		public Waypoint(Vector3 destination, float? travelTime) {
			this.destination = destination;
			this.travelTime = travelTime;
		}

		public Vector3 Destination { get { return destination; } }
		public float? TravelTime { get { return travelTime; } }
	}
}
