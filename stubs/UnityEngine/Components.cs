// Stand-in for the Unity engine: the engine's components the game uses. No audio output, rendering or physics
// simulation: each keeps the state the game sets and reads back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class AudioSource : Behaviour {
		public bool isPlaying { get; private set; }

		// Stand-in only: how often Play was called.
		public int playCount { get; private set; }

		public void Play() {
			this.isPlaying = true;
			this.playCount++;
		}

		public void Stop() {
			this.isPlaying = false;
		}
	}

	public class Animator : Behaviour {
		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) {
			this.bools[name] = value;
		}

		public bool GetBool(string name) {
			return this.bools.GetValueOrDefault(name);
		}
	}

	public class Renderer : Component {
		public Material material { get; set; }
	}

	public class MeshRenderer : Renderer {
	}

	public enum ForceMode {
		Force, Acceleration, Impulse, VelocityChange
	}

	public class Rigidbody : Component {
		public float mass = 1f;

		public Vector3 velocity { get; set; }

		// Kept as velocity; nothing moves the body.
		public void AddForce(Vector3 force, ForceMode mode) {
			float seconds = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.deltaTime : 1f;
			float perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? 1f / this.mass : 1f;
			this.velocity += force * (seconds * perMass);
		}
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public Bounds bounds {
			get {
				Vector3 scaled = Vector3.Scale(this.size, this.transform.lossyScale);
				return new Bounds(this.transform.TransformPoint(this.center), new Vector3(Math.Abs(scaled.x), Math.Abs(scaled.y), Math.Abs(scaled.z)));
			}
		}
	}

	public class Camera : Behaviour {
		public Color backgroundColor;

		public static Camera main {
			get { return PlayerLoop.objects.Where(go => go.activeInHierarchy && go.CompareTag("MainCamera")).Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null); }
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return new Ray(this.transform.position, this.transform.rotation * new Vector3(0f, 0f, 1f));
		}
	}

	public class Light : Behaviour {
	}

	public struct RaycastHit {
		public Transform transform { get; set; }
	}

	// Nothing is simulated, so a ray hits nothing.
	public static class Physics {
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct LayerMask {
		// The project's layers, as Unity's tag manager holds them.
		private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "CollisionBlocks" };

		public static int GetMask(params string[] layerNames) {
			return layerNames.Select(name => Array.IndexOf(layers, name)).Where(index => index >= 0).Aggregate(0, (mask, index) => mask | (1 << index));
		}
	}
}
