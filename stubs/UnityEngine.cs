// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not the
// engine, only the members the game's scripts call, plus Engine, the host's handle that builds scenes,
// runs frames and hands in input. Nothing is drawn; audio only records its state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool Destroyed;

		public static bool operator ==(Object A, Object B)
		{
			// A destroyed object compares equal to null, as in the engine.
			bool ANull = A is null || A.Destroyed;
			bool BNull = B is null || B.Destroyed;
			return ANull || BNull ? ANull && BNull : ReferenceEquals(A, B);
		}

		public static bool operator !=(Object A, Object B) => !(A == B);
		public override bool Equals(object Other) => ReferenceEquals(this, Other);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		public static T Instantiate<T>(T Original) where T : Object
		{
			GameObject Source = Original as GameObject ?? ((Component)(Object)Original).gameObject;
			var Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			CopyTree(Source, null, Map);
			foreach (Component Part in Map.Values.OfType<Component>())
			{
				Remap(Part, Map);
			}
			Engine.AwakePending();
			return (T)Map[Original];
		}

		public static T Instantiate<T>(T Original, Vector3 Position, Quaternion Rotation) where T : Object
		{
			T Copy = Instantiate(Original);
			Transform Root = (Copy as GameObject)?.transform ?? ((Component)(Object)Copy).transform;
			Root.position = Position;
			Root.rotation = Rotation;
			return Copy;
		}

		static GameObject CopyTree(GameObject Source, Transform Parent, Dictionary<object, object> Map)
		{
			// Unity names the copy after the original with "(Clone)" appended, but here the copy
			// keeps the original's name.
			var Copy = new GameObject(Source.name) { tag = Source.tag, layer = Source.layer };
			Copy.activeSelf = Source.activeSelf;
			Map[Source] = Copy;
			Map[Source.transform] = Copy.transform;
			Copy.transform.SetParent(Parent);
			Copy.transform.localPosition = Source.transform.localPosition;
			Copy.transform.localRotation = Source.transform.localRotation;
			Copy.transform.localScale = Source.transform.localScale;
			foreach (Component Part in Source.Components.Skip(1))
			{
				var PartCopy = (Component)Part.Copy();
				Copy.Attach(PartCopy);
				Map[Part] = PartCopy;
			}
			foreach (Transform Child in Source.transform.Children.ToList())
			{
				CopyTree(Child.gameObject, Copy.transform, Map);
			}
			return Copy;
		}

		// References into the copied tree are pointed at the copy; serializable plain classes are
		// copied too, as the engine does.
		static void Remap(object Target, Dictionary<object, object> Map)
		{
			for (Type Kind = Target.GetType(); Kind != typeof(Object) && Kind != null; Kind = Kind.BaseType)
			{
				foreach (FieldInfo Field in Kind.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object Value = Field.GetValue(Target);
					if (Value is Object && Map.TryGetValue(Value, out object Mapped))
					{
						Field.SetValue(Target, Mapped);
					}
					else if (Value is Object[] Items)
					{
						var Copied = (Object[])Items.Clone();
						for (int i = 0; i < Copied.Length; i++)
						{
							if (Copied[i] is not null && Map.TryGetValue(Copied[i], out object Item))
								Copied[i] = (Object)Item;
						}
						Field.SetValue(Target, Copied);
					}
					else if (Value != null && !(Value is Object) && Value.GetType().IsClass && Value.GetType().IsDefined(typeof(SerializableAttribute), false) && Value.GetType().Assembly != typeof(object).Assembly)
					{
						object Copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Value, null);
						Remap(Copy, Map);
						Field.SetValue(Target, Copy);
					}
				}
			}
		}

		public static void Destroy(Object Target)
		{
			Engine.Doomed.Add(Target);
		}

		public static void DestroyImmediate(Object Target)
		{
			Engine.DestroyNow(Target);
		}

		public static void DontDestroyOnLoad(Object Target)
		{
			GameObject Owner = Target as GameObject ?? ((Component)Target).gameObject;
			Owner.transform.root.gameObject.Kept = true;
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			return Engine.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		internal Object Copy() => (Object)MemberwiseClone();
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf = true;
		internal bool Kept;
		internal bool InScene = true;
		internal readonly List<Component> Components = new List<Component>();

		public GameObject(string Name = "GameObject")
		{
			name = Name;
			Attach(new Transform());
			Engine.Objects.Add(this);
		}

		public Transform transform => (Transform)Components[0];
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes here: OnEnable and OnDisable are not sent, unlike Unity, and Awake
		/// waits for the next AwakePending.
		/// </summary>
		public void SetActive(bool Value) => activeSelf = Value;

		internal void Attach(Component Part)
		{
			Part.gameObject = this;
			Components.Add(Part);
			if (Part is MonoBehaviour Behaviour)
				Engine.Fresh.Add(Behaviour);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var Part = new T();
			Attach(Part);
			return Part;
		}

		public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

		public static GameObject FindGameObjectWithTag(string Tag)
		{
			// A tag that no object uses gives null here, whereas Unity throws for a tag that is
			// not defined.
			return Engine.Objects.FirstOrDefault(g => g.tag == Tag && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get; private set; }
		internal List<Transform> Children = new List<Transform>();

		// Host side: the local values are kept, as SetParent(parent, false) does in the engine.
		public void SetParent(Transform Parent)
		{
			parent?.Children.Remove(this);
			parent = Parent;
			Parent?.Children.Add(this);
		}

		public Transform root => parent is null ? this : parent.root;

		public Vector3 position
		{
			get { return parent is null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent is null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public void Rotate(float X, float Y, float Z) => localRotation = localRotation * Quaternion.Euler(X, Y, Z);
		public void Rotate(Vector3 Angles) => Rotate(Angles.x, Angles.y, Angles.z);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool Awoken;
		internal bool Started;

		public Coroutine StartCoroutine(IEnumerator Routine) => Engine.Begin(this, Routine, null);

		public Coroutine StartCoroutine(string MethodName)
		{
			var Routine = (IEnumerator)GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
			return Engine.Begin(this, Routine, MethodName);
		}

		public void StopCoroutine(string MethodName) => Engine.Routines.RemoveAll(r => r.Owner == this && r.Name == MethodName);
	}

	public class Coroutine
	{
		internal MonoBehaviour Owner;
		internal string Name;
		internal IEnumerator Body;
		internal object Waiting;
		internal float Waited;
		internal int YieldFrame;
	}

	public class WaitForSeconds
	{
		internal float Seconds;
		public WaitForSeconds(float Seconds) => this.Seconds = Seconds;
	}

	public class HideInInspector : Attribute
	{
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1;
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> Pressed = new HashSet<KeyCode>();
		public static Vector3 acceleration;
		public static bool GetKeyDown(KeyCode Key) => Pressed.Contains(Key);
	}

	public static class Application
	{
		static string DataPath;

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(DataPath ??= Path.Combine(Directory.GetCurrentDirectory(), "persistentData")); return DataPath; }
			set { DataPath = value; }
		}

		public static void Quit() => Engine.HasQuit = true;
		public static void OpenURL(string Url) => Console.WriteLine("OpenURL " + Url);
	}

	public static class Debug
	{
		public static void Log(object Message) => Console.WriteLine(Message);
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public static Camera main => Engine.Objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public float volume = 1;
		public AudioClip clip;
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AudioClip : Object
	{
		public AudioClip(string Name) => name = Name;
	}

	public class Sprite : Object
	{
		public Sprite(string Name) => name = Name;
	}

	public class BoxCollider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		/// <summary>
		/// The box ignores the transform's rotation and scale, unlike Unity's BoxCollider, which
		/// rotates and scales with its transform.
		/// </summary>
		internal Vector3 Min => transform.position + center - size * 0.5f;
		internal Vector3 Max => transform.position + center + size * 0.5f;
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public struct RaycastHit
	{
		public float distance;
		public BoxCollider collider;
	}

	public struct LayerMask
	{
		public int value;
	}

	public static class Physics
	{
		internal static HashSet<(BoxCollider, BoxCollider)> Touching = new HashSet<(BoxCollider, BoxCollider)>();

		static IEnumerable<BoxCollider> Boxes => Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>());

		// Boxes are axis aligned; a pair that starts to overlap sends OnCollisionEnter to both sides.
		internal static void Step()
		{
			// Every newly overlapping pair is reported here with no Rigidbody on either side,
			// which Unity requires, and an OnCollisionEnter with no parameter is not found, while
			// Unity also calls that form.
			BoxCollider[] All = Boxes.ToArray();
			var Now = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < All.Length; i++)
			{
				for (int j = i + 1; j < All.Length; j++)
				{
					Vector3 AMin = All[i].Min, AMax = All[i].Max, BMin = All[j].Min, BMax = All[j].Max;
					if (AMin.x < BMax.x && BMin.x < AMax.x && AMin.y < BMax.y && BMin.y < AMax.y && AMin.z < BMax.z && BMin.z < AMax.z)
						Now.Add((All[i], All[j]));
				}
			}
			foreach ((BoxCollider A, BoxCollider B) in Now.Where(p => !Touching.Contains(p)).ToList())
			{
				Engine.Send(A.gameObject, "OnCollisionEnter", new Collision { gameObject = B.gameObject });
				Engine.Send(B.gameObject, "OnCollisionEnter", new Collision { gameObject = A.gameObject });
			}
			Touching = Now;
		}

		public static bool Raycast(Vector3 Origin, Vector3 Direction, out RaycastHit Hit, float MaxDistance, int LayerMask)
		{
			Hit = new RaycastHit { distance = float.MaxValue };
			foreach (BoxCollider Box in Boxes.Where(b => (LayerMask & (1 << b.gameObject.layer)) != 0))
			{
				// Slab test: the ray enters the box at the largest near plane and leaves at the smallest far one.
				float Near = 0, Far = MaxDistance;
				for (int Axis = 0; Axis < 3; Axis++)
				{
					float From = Origin[Axis], Step = Direction[Axis], Low = Box.Min[Axis], High = Box.Max[Axis];
					if (Math.Abs(Step) < 1e-6f)
					{
						if (From < Low || From > High)
							Far = -1;
						continue;
					}
					float T1 = (Low - From) / Step, T2 = (High - From) / Step;
					Near = Math.Max(Near, Math.Min(T1, T2));
					Far = Math.Min(Far, Math.Max(T1, T2));
				}
				if (Near <= Far && Near < Hit.distance)
					Hit = new RaycastHit { distance = Near, collider = Box };
			}
			return Hit.collider != null;
		}
	}

	/// <summary>
	/// The host's side of the engine: scenes registered by name, the frame loop and the objects in
	/// the scene.
	/// </summary>
	public static class Engine
	{
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static bool HasQuit;
		internal static int FrameCount;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Fresh = new List<MonoBehaviour>();
		internal static readonly List<Object> Doomed = new List<Object>();
		internal static readonly List<Coroutine> Routines = new List<Coroutine>();
		internal static string NextScene;
		static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();

		public static IReadOnlyList<GameObject> SceneObjects => Objects;

		/// <summary>
		/// Clears every object and setting, for a new run in the same process.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject Item in Objects.ToList())
				DestroyNow(Item);
			Fresh.Clear();
			Doomed.Clear();
			Routines.Clear();
			Scenes.Clear();
			Input.Pressed.Clear();
			Physics.Touching.Clear();
			NextScene = null;
			HasQuit = false;
			Time.timeScale = 1;
			Social.Active = null;
			GooglePlayGames.PlayGamesPlatform.Instance = null;
			MNPopup.Open.Clear();
		}

		/// <summary>
		/// Marks an object, with its children, as a prefab: out of the scene until instantiated.
		/// </summary>
		public static T Prefab<T>(T Item) where T : Object
		{
			GameObject Root = Item as GameObject ?? ((Component)(Object)Item).gameObject;
			foreach (Transform Part in Tree(Root.transform))
			{
				Part.gameObject.InScene = false;
				Objects.Remove(Part.gameObject);
			}
			return Item;
		}

		static IEnumerable<Transform> Tree(Transform Root) => Root.Children.SelectMany(Tree).Prepend(Root);

		/// <summary>
		/// Loads a scene now: every object not kept goes, the scene's builder runs, then Awake.
		/// </summary>
		public static void LoadScene(string Name)
		{
			foreach (GameObject Item in Objects.Where(g => !g.transform.root.gameObject.Kept).ToList())
				DestroyNow(Item);
			Scenes[Name]();
			AwakePending();
		}

		public static void PressKey(KeyCode Key) => Input.Pressed.Add(Key);

		public static void Run(float Seconds, float Step = 0.02f)
		{
			for (int Count = (int)Math.Round(Seconds / Step); Count > 0 && !HasQuit; Count--)
				Frame(Step);
		}

		public static void Frame(float Step = 0.02f)
		{
			FrameCount++;
			Time.deltaTime = Step * Time.timeScale;
			AwakePending();
			// Behaviours made during the frame wait for the next; Send skips those destroyed or deactivated meanwhile.
			List<MonoBehaviour> Running = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.Components.OfType<MonoBehaviour>()).Where(b => b.Awoken && b.enabled).ToList();
			foreach (MonoBehaviour Item in Running)
			{
				if (!Item.Started)
				{
					Item.Started = true;
					Send(Item, "Start");
				}
			}
			// FixedUpdate runs exactly once a frame here, with the frame's Time.deltaTime. Unity
			// runs it on its own fixed timestep, zero or more times a frame.
			foreach (MonoBehaviour Item in Running)
				Send(Item, "FixedUpdate");
			Physics.Step();
			foreach (MonoBehaviour Item in Running)
				Send(Item, "Update");
			foreach (Coroutine Routine in Routines.ToList())
			{
				if (Routine.Owner == null || !Routines.Contains(Routine) || Routine.YieldFrame == FrameCount)
					continue;
				if (Routine.Waiting is WaitForSeconds Wait && (Routine.Waited += Time.deltaTime) < Wait.Seconds)
					continue;
				if (Routine.Waiting is WWW Request && !Request.isDone)
					continue;
				Resume(Routine);
			}
			foreach (Object Item in Doomed.ToList())
				DestroyNow(Item);
			Doomed.Clear();
			Input.Pressed.Clear();
			if (NextScene != null)
			{
				string Name = NextScene;
				NextScene = null;
				LoadScene(Name);
			}
		}

		internal static void AwakePending()
		{
			foreach (MonoBehaviour Item in Fresh.Where(b => b.gameObject.InScene && b.gameObject.activeInHierarchy && !b.Destroyed).ToList())
			{
				Fresh.Remove(Item);
				Item.Awoken = true;
				Send(Item, "Awake");
			}
		}

		internal static Coroutine Begin(MonoBehaviour Owner, IEnumerator Body, string Name)
		{
			var Routine = new Coroutine { Owner = Owner, Body = Body, Name = Name };
			Routines.Add(Routine);
			Resume(Routine);
			return Routine;
		}

		static void Resume(Coroutine Routine)
		{
			Routine.Waited = 0;
			Routine.YieldFrame = FrameCount;
			if (Routine.Body.MoveNext())
				Routine.Waiting = Routine.Body.Current;
			else
				Routines.Remove(Routine);
		}

		internal static void Send(GameObject Target, string Message, object Argument)
		{
			foreach (MonoBehaviour Item in Target.GetComponents<MonoBehaviour>())
				Send(Item, Message, Argument);
		}

		// Messages are private methods found by name, as the engine finds them.
		static void Send(MonoBehaviour Item, string Message, params object[] Arguments)
		{
			if (Item.Destroyed || !Item.gameObject.activeInHierarchy)
				return;
			var Key = (Item.GetType(), Message);
			if (!Messages.TryGetValue(Key, out MethodInfo Method))
				Messages[Key] = Method = Item.GetType().GetMethod(Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Arguments.Select(a => a.GetType()).ToArray(), null);
			try
			{
				Method?.Invoke(Item, Arguments);
			}
			catch (TargetInvocationException Error)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(Error.InnerException).Throw();
			}
		}

		internal static void DestroyNow(Object Target)
		{
			if (Target is null || Target.Destroyed)
				return;
			Target.Destroyed = true;
			// Destroying a single component sends it no OnDestroy, unlike Unity, which calls
			// OnDestroy on a MonoBehaviour that is destroyed by itself.
			if (Target is Component Part)
			{
				Part.gameObject.Components.Remove(Part);
				return;
			}
			var Item = (GameObject)Target;
			foreach (Transform Child in Item.transform.Children.ToList())
				DestroyNow(Child.gameObject);
			foreach (MonoBehaviour Each in Item.Components.OfType<MonoBehaviour>().Where(b => b.Awoken).ToList())
				Send(Each, "OnDestroy");
			foreach (Component Each in Item.Components)
				Each.Destroyed = true;
			Item.transform.SetParent(null);
			Objects.Remove(Item);
			Routines.RemoveAll(r => r.Owner.gameObject == Item);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Sprite overrideSprite;
		public Color color = Color.white;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// As in the engine, the new scene replaces the old one at the end of the frame.
		public static void LoadScene(string Name) => Engine.NextScene = Name;
	}
}
