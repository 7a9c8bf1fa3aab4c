/*
 * Event data carrying one read-only waypoint position, set at construction.
 */
using System;
using UnityEngine;

namespace LanroRex.Unity.Events {
	public class WaypointEventArgs : EventArgs {
		public WaypointEventArgs(Vector3 waypoint) {
			this.waypoint = waypoint;
		}
		
		private Vector3 waypoint;
		
		public Vector3 Waypoint {
			get { return this.waypoint; }
		}
	}
}
