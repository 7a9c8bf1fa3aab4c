/*
 * Moves an object through a queue of waypoints, one per leg, in Update, either interpolating over
 * a waypoint's positive travel time or moving at speedUnitsPerSecond. StartAnimation takes the
 * first waypoint; on reaching each one, Update raises WaypointReached and takes the next, and an
 * empty queue stops the animation and raises Ended. On a RectTransform only the anchored x and y
 * move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using LanroRex.Unity.Events;

namespace LanroRex.Unity.Animation {
	// Moves its object along waypoints: the world position, or the anchored position of a UI object.
	public class PathAnimator : MonoBehaviour {
		public float speedUnitsPerSecond = 1.0f;

		private List<Waypoint> waypoints = new List<Waypoint>();
		private Waypoint currentWaypoint;
		private Vector3 startPosition;
		private float travelledSeconds;
		private bool isAnimating;

		public bool IsAnimating {
			get { return this.isAnimating; }
		}

		public event EventHandler<WaypointEventArgs> WaypointSet;
		public event EventHandler<WaypointEventArgs> WaypointReached;
		public event EventHandler<EventArgs> Ended;

		public void ClearWaypoints() {
			this.waypoints.Clear();
		}

		public void AddWaypoint(float x, float y, float z, float? travelTime = null) {
			this.waypoints.Add(new Waypoint(new Vector3(x, y, z), travelTime));
		}

		public void SetPath(IEnumerable<Vector3> path) {
			this.ClearWaypoints();
			foreach (Vector3 point in path) {
				this.AddWaypoint(point.x, point.y, point.z);
			}
		}

		/// <summary>
		/// With an empty queue this stops at once and raises Ended within the same call.
		/// </summary>
		public void StartAnimation() {
			this.isAnimating = true;
			this.SetNextWaypoint();
		}

		public void Animate(IEnumerable<Vector3> path) {
			this.SetPath(path);
			this.StartAnimation();
		}

		/// <summary>
		/// Stops without raising Ended and puts the object straight on the destination.
		/// </summary>
		public void Relocate(Vector3 destination) {
			this.isAnimating = false;
			this.currentWaypoint = null;
			this.ClearWaypoints();
			this.Position = destination;
		}

		// The object and the waypoints left shift so that the path ends on the destination, and the animation goes on.
		public void RelocateContinueAnimation(Vector3 destination) {
			if (!this.isAnimating) {
				this.Relocate(destination);
				return;
			}

			// The path's final point is the last queued waypoint, or the current one if the queue
			// is empty. For example, a path ending at (5,0,0) relocated to (7,0,0) shifts the
			// object, the start point and every waypoint by (2,0,0), keeping progress along the
			// path.
			Waypoint last = this.waypoints.Count > 0 ? this.waypoints.Last() : this.currentWaypoint;
			Vector3 shift = destination - last.Destination;
			this.Position = this.Position + shift;
			this.startPosition = this.startPosition + shift;
			this.currentWaypoint = new Waypoint(this.currentWaypoint.Destination + shift, this.currentWaypoint.TravelTime);
			this.waypoints = this.waypoints.Select(waypoint => new Waypoint(waypoint.Destination + shift, waypoint.TravelTime)).ToList();
		}

		private Vector3 Position {
			get {
				RectTransform rectTransform = this.transform as RectTransform;
				return rectTransform != null ? (Vector3)rectTransform.anchoredPosition : this.transform.position;
			}
			set {
				RectTransform rectTransform = this.transform as RectTransform;
				if (rectTransform != null) {
					rectTransform.anchoredPosition = new Vector2(value.x, value.y);
				}
				else {
					this.transform.position = value;
				}
			}
		}

		private void SetNextWaypoint() {
			if (this.waypoints.Count == 0) {
				this.isAnimating = false;
				this.currentWaypoint = null;
				if (this.Ended != null) {
					this.Ended(this, EventArgs.Empty);
				}
				return;
			}

			this.currentWaypoint = this.waypoints[0];
			this.waypoints.RemoveAt(0);
			// The start point lets a timed waypoint interpolate from it by elapsed time.
			this.startPosition = this.Position;
			this.travelledSeconds = 0f;

			if (this.WaypointSet != null) {
				this.WaypointSet(this, new WaypointEventArgs(this.currentWaypoint.Destination));
			}
		}

		private void Update() {
			if (!this.isAnimating) {
				return;
			}

			Vector3 destination = this.currentWaypoint.Destination;
			this.travelledSeconds += Time.deltaTime;

			// A 2 second waypoint is halfway after 1 second, and Lerp clamps later frames at the
			// destination; untimed waypoints move at most speed times frame time per frame.
			if (this.currentWaypoint.TravelTime.HasValue && this.currentWaypoint.TravelTime.Value > 0f) {
				this.Position = Vector3.Lerp(this.startPosition, destination, this.travelledSeconds / this.currentWaypoint.TravelTime.Value);
			}
			else {
				this.Position = Vector3.MoveTowards(this.Position, destination, this.speedUnitsPerSecond * Time.deltaTime);
			}

			// == allows a small tolerance, so the object is snapped exactly onto the destination
			// before the next waypoint starts from it.
			if (this.Position == destination) {
				this.Position = destination;
				if (this.WaypointReached != null) {
					this.WaypointReached(this, new WaypointEventArgs(destination));
				}
				this.SetNextWaypoint();
			}
		}
	}
}
