// Stand-in for the Unity engine: objects, components, transforms and their life cycle.
// Written from how the game calls the engine; only those members, doing the real work the game computes from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		private string objectName;

		public string name {
			get { return this is Component component ? component.gameObject.objectName : this.objectName; }
			set {
				if (this is Component component) { component.gameObject.objectName = value; } else { this.objectName = value; }
			}
		}

		// Destroyed at the end of the frame, as in Unity.
		public static void Destroy(Object obj) {
			if (obj != null) {
				// Only a GameObject can be passed: a component fails the cast, where Unity's
				// Destroy removes just that component.
				PlayerLoop.destroyQueue.Add((GameObject)obj);
			}
		}

		public static T Instantiate<T>(T original) where T : Object {
			// As with Destroy, the original must be a GameObject; Unity also accepts a component
			// and returns its copy on the cloned object.
			Transform source = ((GameObject)(Object)original).transform;
			return Instantiate(original, source.position, source.rotation, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			GameObject clone = PlayerLoop.Clone((GameObject)(Object)original, parent);
			return (T)(Object)clone;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			GameObject clone = PlayerLoop.Clone((GameObject)(Object)original, parent, position, rotation);
			return (T)(Object)clone;
		}

		// The components of type T on active objects.
		public static T[] FindObjectsOfType<T>() where T : Object {
			return PlayerLoop.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed;
		private bool active = true;

		/// <summary>
		/// Any string is accepted, unlike Unity, which throws when a tag that is not defined in the
		/// project is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components) {
			this.name = name;
			Transform transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			foreach (Type type in components.Where(type => type != typeof(RectTransform))) {
				this.AddComponent(type);
			}
			PlayerLoop.objects.Add(this);
		}

		public Transform transform {
			get { return (Transform)this.components[0]; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return this.active; }
		}

		public bool activeInHierarchy {
			get { return this.active && !this.destroyed && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			bool wasActive = this.activeInHierarchy;
			this.active = value;
			if (!wasActive && this.activeInHierarchy) {
				PlayerLoop.Activate(this);
			} else if (wasActive && !this.activeInHierarchy) {
				PlayerLoop.Deactivate(this);
			}
		}

		public bool CompareTag(string tag) {
			return this.tag == tag;
		}

		public T GetComponent<T>() {
			return this.components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component {
			return (T)this.AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			this.components.Add(component);
			if (this.activeInHierarchy && !PlayerLoop.loading) {
				PlayerLoop.Wake(component);
			}
			return component;
		}

		// Active objects only, as in Unity.
		public static GameObject Find(string name) {
			// Names match whole here; Unity's GameObject.Find also reads a name containing '/' as
			// a path down the hierarchy.
			return PlayerLoop.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return this.gameObject.transform; }
		}

		public T GetComponent<T>() {
			return this.gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		private bool isEnabled = true;
		internal bool awoken;
		internal bool started;
		internal bool enableSent;

		public bool enabled {
			get { return this.isEnabled; }
			set {
				this.isEnabled = value;
				if (value && this.awoken && !this.enableSent && this.gameObject.activeInHierarchy) {
					this.enableSent = true;
					PlayerLoop.Send(this, "OnEnable");
				} else if (!value && this.enableSent) {
					this.enableSent = false;
					PlayerLoop.Send(this, "OnDisable");
				}
			}
		}

		internal bool isActiveAndEnabled {
			get { return this.isEnabled && this.gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			return PlayerLoop.StartCoroutine(this, routine);
		}
	}

	public class Transform : Component {
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return this.parentTransform; }
		}

		public void SetParent(Transform parent, bool worldPositionStays = true) {
			Vector3 position = this.position;
			Quaternion rotation = this.rotation;
			this.parentTransform?.children.Remove(this);
			this.parentTransform = parent;
			parent?.children.Add(this);
			// Only position and rotation are restored; localScale stays as it was, where Unity
			// also adjusts the local scale to keep the world scale.
			if (worldPositionStays) {
				this.position = position;
				this.rotation = rotation;
			}
		}

		public Vector3 position {
			get { return this.parent == null ? this.localPosition : this.parent.TransformPoint(this.localPosition); }
			set { this.localPosition = this.parent == null ? value : this.parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return this.parent == null ? this.localRotation : this.parent.rotation * this.localRotation; }
			set { this.localRotation = this.parent == null ? value : Quaternion.Inverse(this.parent.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return this.parent == null ? this.localScale : Vector3.Scale(this.parent.lossyScale, this.localScale); }
		}

		public Vector3 TransformPoint(Vector3 point) {
			return this.position + this.rotation * Vector3.Scale(this.lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 scale = this.lossyScale;
			Vector3 local = Quaternion.Inverse(this.rotation) * (point - this.position);
			return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		public void Rotate(Vector3 eulers) {
			this.localRotation = this.localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
		}

		public void Rotate(Vector3 axis, float angle) {
			this.localRotation = this.localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			this.position = point + turn * (this.position - point);
			this.rotation = turn * this.rotation;
		}

		public void Translate(Vector3 translation) {
			this.position += this.rotation * translation;
		}

		public void Translate(float x, float y, float z) {
			this.Translate(new Vector3(x, y, z));
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) {
			this.position = position;
			this.rotation = rotation;
		}

		public Transform Find(string name) {
			// Only direct children are searched by exact name, unlike Unity's Transform.Find,
			// which also follows a path separated by '/'.
			return this.children.FirstOrDefault(child => child.name == name);
		}

		public void SetAsLastSibling() {
			if (this.parent != null) {
				this.parent.children.Remove(this);
				this.parent.children.Add(this);
			}
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;

		// Centred on the pivot: x and y are the lower left corner.
		public Rect rect {
			get { return new Rect(-this.sizeDelta.x / 2f, -this.sizeDelta.y / 2f, this.sizeDelta.x, this.sizeDelta.y); }
		}

		public Vector2 anchoredPosition {
			get { return new Vector2(this.localPosition.x, this.localPosition.y); }
			set { this.localPosition = new Vector3(value.x, value.y, this.localPosition.z); }
		}
	}

	public class YieldInstruction {
	}

	public sealed class WaitForFixedUpdate : YieldInstruction {
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction {
		public WaitForSecondsRealtime(float time) {
			this.waitTime = time;
		}

		public float waitTime { get; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal float resumeAt;
		internal bool done;

		internal void Advance() {
			this.done = !this.routine.MoveNext();
			if (!this.done && this.routine.Current is WaitForSecondsRealtime wait) {
				this.resumeAt = Time.unscaledTime + wait.waitTime;
			}
		}

		internal bool IsReady(bool fixedStep) {
			object wait = this.routine.Current;
			if (wait is WaitForFixedUpdate) {
				return fixedStep;
			}
			if (fixedStep) {
				return false;
			}
			if (wait is WaitForSecondsRealtime) {
				return Time.unscaledTime >= this.resumeAt;
			}
			if (wait is AsyncOperation operation) {
				return operation.isDone;
			}
			// Any other yielded value, a Coroutine included, resumes on the next frame, whereas
			// Unity waits for a yielded Coroutine to finish.
			return true;
		}
	}

	// Stand-in only: the player loop that Unity runs, driven by play/ and the tests.
	public static class PlayerLoop {
		public const float FrameSeconds = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		private static string pendingScene;
		private static AsyncOperation pendingOperation;
		internal static bool loading;

		public static void RegisterScene(string name, Action build) {
			scenes[name] = build;
		}

		// Replaces the current scene: the builder creates the objects, then the active ones wake, as when a scene file loads.
		public static void LoadScene(string name) {
			foreach (GameObject go in objects.ToList()) {
				DestroyNow(go);
			}
			objects.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			loading = true;
			try {
				scenes[name]();
			}
			finally {
				loading = false;
			}
			foreach (GameObject go in objects.Where(go => go.transform.parent == null).ToList()) {
				if (go.activeInHierarchy) {
					Activate(go);
				}
			}
		}

		internal static AsyncOperation LoadSceneAsync(string name) {
			pendingScene = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		public static void Step(int frames = 1) {
			for (int i = 0; i < frames && !Application.hasQuit; i++) {
				Frame();
			}
		}

		private static void Frame() {
			if (pendingScene != null) {
				string scene = pendingScene;
				pendingScene = null;
				LoadScene(scene);
				pendingOperation.isDone = true;
			}
			Time.Advance(FrameSeconds);
			// One fixed step per frame, whereas Unity runs as many FixedUpdate passes as the
			// elapsed time needs, none or several.
			ForEachBehaviour("FixedUpdate");
			ResumeCoroutines(true);
			ForEachBehaviour("Update");
			// No LateUpdate message is sent, unlike Unity, which sends it after every Update.
			ResumeCoroutines(false);
			foreach (GameObject go in destroyQueue.ToList()) {
				DestroyNow(go);
			}
			destroyQueue.Clear();
			Input.EndFrame();
		}

		private static void ForEachBehaviour(string message) {
			List<Behaviour> behaviours = objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Behaviour>()).ToList();
			foreach (Behaviour behaviour in behaviours) {
				if (behaviour.isActiveAndEnabled && !behaviour.gameObject.destroyed) {
					if (!behaviour.started) {
						behaviour.started = true;
						Send(behaviour, "Start");
					}
					if (behaviour.isActiveAndEnabled) {
						Send(behaviour, message);
					}
				}
			}
		}

		private static void ResumeCoroutines(bool fixedStep) {
			foreach (Coroutine coroutine in coroutines.ToList()) {
				if (coroutine.owner.gameObject.destroyed || !coroutine.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(coroutine);
				} else if (coroutine.IsReady(fixedStep)) {
					coroutine.Advance();
					if (coroutine.done) {
						coroutines.Remove(coroutine);
					}
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine coroutine = new Coroutine(owner, routine);
			coroutine.Advance();
			if (!coroutine.done) {
				coroutines.Add(coroutine);
			}
			return coroutine;
		}

		internal static void Wake(Component component) {
			if (component is Behaviour behaviour) {
				if (!behaviour.awoken) {
					behaviour.awoken = true;
					Send(behaviour, "Awake");
				}
				if (behaviour.enabled && !behaviour.enableSent && behaviour.gameObject.activeInHierarchy) {
					behaviour.enableSent = true;
					Send(behaviour, "OnEnable");
				}
			}
		}

		internal static void Activate(GameObject go) {
			foreach (Component component in go.components.ToList()) {
				Wake(component);
			}
			foreach (Transform child in go.transform.children.ToList()) {
				if (child.gameObject.activeSelf) {
					Activate(child.gameObject);
				}
			}
		}

		internal static void Deactivate(GameObject go) {
			foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList()) {
				if (behaviour.enableSent) {
					behaviour.enableSent = false;
					Send(behaviour, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToList()) {
				if (child.gameObject.activeSelf) {
					Deactivate(child.gameObject);
				}
			}
		}

		private static void DestroyNow(GameObject go) {
			if (go.destroyed) {
				return;
			}
			if (go.activeInHierarchy) {
				Deactivate(go);
			}
			foreach (Transform child in go.transform.children.ToList()) {
				DestroyNow(child.gameObject);
			}
			// No OnDestroy message is sent, unlike Unity.
			go.destroyed = true;
			go.transform.parent?.children.Remove(go.transform);
			objects.Remove(go);
		}

		internal static void Send(Behaviour behaviour, string message) {
			Type type = behaviour.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method)) {
				for (Type t = type; t != null && method == null; t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[(type, message)] = method;
			}
			if (method == null) {
				return;
			}
			try {
				method.Invoke(behaviour, null);
			}
			catch (TargetInvocationException e) {
				// As in Unity, a script's exception is logged and the frame goes on.
				Debug.LogException(e.InnerException);
			}
		}

		// A copy of the hierarchy: each component a new instance of its type, its values and object references copied as
		// Unity serializes them; runtime state (collections, listeners) starts anew.
		internal static GameObject Clone(GameObject original, Transform parent, Vector3? position = null, Quaternion? rotation = null) {
			Dictionary<object, object> map = new Dictionary<object, object>();
			bool wasLoading = loading;
			loading = true;
			GameObject clone;
			try {
				clone = CloneTree(original, map);
				foreach (KeyValuePair<object, object> pair in map.Where(pair => pair.Key is Component && !(pair.Key is Transform)).ToList()) {
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			finally {
				loading = wasLoading;
			}
			clone.name = original.name + "(Clone)";
			clone.transform.SetParent(parent, false);
			if (position.HasValue) {
				clone.transform.SetPositionAndRotation(position.Value, rotation.Value);
			}
			if (clone.activeInHierarchy && !loading) {
				Activate(clone);
			}
			return clone;
		}

		private static GameObject CloneTree(GameObject original, Dictionary<object, object> map) {
			Type[] types = original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
			GameObject clone = new GameObject(original.name, types);
			clone.tag = original.tag;
			clone.SetActive(original.activeSelf);
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localRotation = original.transform.localRotation;
			clone.transform.localScale = original.transform.localScale;
			if (original.transform is RectTransform rect) {
				((RectTransform)clone.transform).sizeDelta = rect.sizeDelta;
			}
			map[original] = clone;
			map[original.transform] = clone.transform;
			foreach (Component component in original.components.Skip(1)) {
				Component copy = clone.AddComponent(component.GetType());
				if (component is Behaviour behaviour) {
					((Behaviour)copy).enabled = behaviour.enabled;
				}
				map[component] = copy;
			}
			foreach (Transform child in original.transform.children) {
				CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map) {
			for (Type type = source.GetType(); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType) {
				bool isEngineType = type.Assembly == typeof(PlayerLoop).Assembly;
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool isSerialized = field.FieldType.IsValueType || field.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(field.FieldType);
					// Private fields of game scripts are skipped even when marked SerializeField,
					// which Unity's Instantiate copies.
					if ((isEngineType || field.IsPublic) && isSerialized) {
						object value = field.GetValue(source);
						field.SetValue(target, value != null && map.TryGetValue(value, out object mapped) ? mapped : value);
					}
				}
			}
		}
	}
}
