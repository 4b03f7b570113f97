// A plain stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement) and TextMesh Pro (TMPro):
// only the members that src/ calls, with the behaviour that the scripts rely on, plus the few that the
// example needs to act as the engine (Engine.Frame, Engine.Press, SceneManager.Scenes). Not a renderer.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal virtual bool Dead => false;
		internal Object Clone() => (Object)MemberwiseClone();
		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==( Object A, Object B ) => A is null ? B is null || B.Dead : B is null ? A.Dead : ReferenceEquals( A, B );
		public static bool operator !=( Object A, Object B ) => !( A == B );
		public static GameObject Instantiate( GameObject Original, Transform Parent )
		{
			var Map = new Dictionary<object, object>();
			var Copy = CopyTree( Original, Parent, Map );
			// Fields that point into the original's hierarchy point at the copies; collections are not shared.
			foreach ( var Clone in Map.Values.Where( V => V is Component && V is not Transform ) )
			{
				for ( var Type = Clone.GetType(); Type != typeof( Object ); Type = Type.BaseType )
				{
					foreach ( var Field in Type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
					{
						var Value = Field.GetValue( Clone );
						if ( Value != null && Map.TryGetValue( Value, out var Mapped ) )
						{
							Field.SetValue( Clone, Mapped );
						}
						else if ( Value is ICollection && Value is not Array )
						{
							Field.SetValue( Clone, Activator.CreateInstance( Value.GetType(), Value ) );
						}
					}
				}
			}
			return Copy;
		}
		static GameObject CopyTree( GameObject Original, Transform Parent, Dictionary<object, object> Map )
		{
			var Children = Original.transform.Children.ToList();
			var Copy = new GameObject( Original.name ) { ActiveSelf = Original.ActiveSelf };
			Map[Original] = Copy;
			Map[Original.transform] = Copy.transform;
			Copy.transform.parent = Parent;
			Copy.transform.localPosition = Original.transform.localPosition;
			Copy.transform.localScale = Original.transform.localScale;
			foreach ( var Component in Original.Components )
			{
				var Clone = (Component)Component.Clone();
				Clone.gameObject = Copy;
				Map[Component] = Clone;
				Copy.Components.Add( Clone );
			}
			foreach ( var Child in Children )
			{
				CopyTree( Child.gameObject, Copy.transform, Map );
			}
			return Copy;
		}
		/// <summary>
		/// Marks the object destroyed at once, so it compares equal to null straight away; Unity
		/// delays the destruction until after the current Update loop.
		/// </summary>
		public static void Destroy( GameObject Target )
		{
			Target.Destroyed = true;
			Target.transform.parent?.Children.Remove( Target.transform );
			foreach ( var Child in Target.transform.Children.ToList() )
			{
				Destroy( Child.gameObject );
			}
		}
		public static T[] FindObjectsOfType<T>() where T : Component => Engine.Objects.Where( O => O.activeInHierarchy ).SelectMany( O => O.Components.OfType<T>() ).ToArray();
		public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> Components = new();
		internal bool ActiveSelf = true;
		internal bool Destroyed;
		internal override bool Dead => Destroyed;
		public GameObject( string Name )
		{
			name = Name;
			transform = new Transform { gameObject = this };
			Engine.Objects.Add( this );
		}
		public bool activeInHierarchy => !Destroyed && ActiveSelf && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy );
		/// <summary>
		/// Only sets the flag, whereas Unity also calls OnEnable or OnDisable on the object's
		/// scripts.
		/// </summary>
		public void SetActive( bool Value ) => ActiveSelf = Value;
		/// <summary>
		/// Never calls Awake on the new component, unlike Unity, which calls it as the component is
		/// added to an active object.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			var Component = new T { gameObject = this };
			Components.Add( Component );
			return Component;
		}
		public Component GetComponent( Type Type ) => Components.FirstOrDefault( Type.IsInstanceOfType );
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		internal override bool Dead => gameObject.Destroyed;
		public Component GetComponent( Type Type ) => gameObject.GetComponent( Type );
	}

	public class Transform : Component
	{
		Transform Parent;
		internal List<Transform> Children = new();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// Only sums local positions up the chain of parents; unlike Unity, a parent's rotation and
		/// scale have no effect on the world position.
		/// </summary>
		public Vector3 position
		{
			get => ( Parent == null ? Vector3.zero : Parent.position ) + localPosition;
			set => localPosition = value - ( Parent == null ? Vector3.zero : Parent.position );
		}
		// Setting the parent keeps the world position.
		public Transform parent
		{
			get => Parent;
			set
			{
				var Position = position;
				Parent?.Children.Remove( this );
				Parent = value;
				Parent?.Children.Add( this );
				position = Position;
			}
		}
		/// <summary>
		/// Matches direct children by exact name only, while Unity also accepts a slash-separated
		/// path into deeper children.
		/// </summary>
		public Transform Find( string Name ) => Children.FirstOrDefault( Child => Child.gameObject.name == Name );
	}

	public class MonoBehaviour : Component
	{
		internal bool Started;
		// Runs the iterator at once up to its first yield.
		public void StartCoroutine( IEnumerator Body ) => new Routine { Owner = this, Body = Body }.Step();
		public void StopAllCoroutines() => Engine.Routines.RemoveAll( Routine => Routine.Owner == this );
	}

	class Routine
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Body;
		internal double Until;
		internal void Step() => Engine.Try( () =>
		{
			if ( Body.MoveNext() )
			{
				Until = Engine.Now + ( ( Body.Current as WaitForSeconds )?.Seconds ?? 0 );
				Engine.Routines.Add( this );
			}
		} );
	}

	public class WaitForSeconds
	{
		internal float Seconds;
		public WaitForSeconds( float Seconds ) => this.Seconds = Seconds;
	}

	// Posted continuations (the scripts' async void handlers) run in the next frame on the loop's thread.
	class Loop : SynchronizationContext
	{
		readonly ConcurrentQueue<Action> Queue = new();
		public override void Post( SendOrPostCallback Callback, object State ) => Queue.Enqueue( () => Callback( State ) );
		internal void RunQueued()
		{
			for ( int Count = Queue.Count; Count > 0 && Queue.TryDequeue( out var Action ); Count-- )
			{
				Engine.Try( Action );
			}
		}
	}

	// The frame loop: what the engine does between two rendered frames.
	public static class Engine
	{
		internal static List<GameObject> Objects = new();
		internal static List<Routine> Routines = new();
		internal static double Now;
		internal static HashSet<KeyCode> Down = new();
		static HashSet<KeyCode> Pressed = new();
		static readonly Loop Context = new();
		// The key counts as pressed down in the next frame.
		public static void Press( KeyCode Key ) => Pressed.Add( Key );
		/// <summary>
		/// Calls only Start and Update on scripts, while Unity also calls Awake, OnEnable,
		/// FixedUpdate, LateUpdate and others.
		/// </summary>
		public static void Frame( float DeltaTime )
		{
			SynchronizationContext.SetSynchronizationContext( Context );
			Time.deltaTime = DeltaTime;
			Now += DeltaTime;
			( Down, Pressed ) = ( Pressed, new() );
			Context.RunQueued();
			Objects.RemoveAll( O => O.Destroyed );
			var Scripts = Objects.SelectMany( O => O.Components.OfType<MonoBehaviour>() ).ToList();
			foreach ( var Script in Scripts.Where( S => !S.Started ).ToList() )
			{
				if ( Script.gameObject.activeInHierarchy )
				{
					Script.Started = true;
					Call( Script, "Start" );
				}
			}
			foreach ( var Script in Scripts.Where( S => S.Started && S.gameObject.activeInHierarchy ) )
			{
				Call( Script, "Update" );
			}
			foreach ( var Routine in Routines.ToList() )
			{
				if ( !Routine.Owner.gameObject.activeInHierarchy )
				{
					Routines.Remove( Routine );
				}
				else if ( Now >= Routine.Until && Routines.Remove( Routine ) )
				{
					Routine.Step();
				}
			}
			SceneManagement.SceneManager.EndOfFrame();
		}
		static void Call( MonoBehaviour Script, string Method ) => Try( () => Script.GetType().GetMethod( Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic )?.Invoke( Script, null ) );
		// An exception from a script is printed, as Unity logs it, and the frame goes on.
		internal static void Try( Action Action )
		{
			try
			{
				Action();
			}
			catch ( Exception Error )
			{
				Console.WriteLine( Error is TargetInvocationException ? Error.InnerException : Error );
			}
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3( float X, float Y, float Z )
		{
			x = X;
			y = Y;
			z = Z;
		}
		public static Vector3 zero => new( 0f, 0f, 0f );
		public static Vector3 one => new( 1f, 1f, 1f );
		public static Vector3 operator +( Vector3 A, Vector3 B ) => new( A.x + B.x, A.y + B.y, A.z + B.z );
		public static Vector3 operator -( Vector3 A, Vector3 B ) => new( A.x - B.x, A.y - B.y, A.z - B.z );
		public static float Distance( Vector3 A, Vector3 B )
		{
			var D = A - B;
			return MathF.Sqrt( D.x * D.x + D.y * D.y + D.z * D.z );
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public static Color HSVToRGB( float H, float S, float V )
		{
			H = ( H - MathF.Floor( H ) ) * 6;
			int Sector = (int)H;
			float F = H - Sector, P = V * ( 1 - S ), Q = V * ( 1 - S * F ), T = V * ( 1 - S * ( 1 - F ) );
			var ( R, G, B ) = Sector switch { 0 => ( V, T, P ), 1 => ( Q, V, P ), 2 => ( P, V, T ), 3 => ( P, Q, V ), 4 => ( T, P, V ), _ => ( V, P, Q ) };
			return new Color { r = R, g = G, b = B, a = 1 };
		}
	}

	public enum KeyCode { X, Z }

	public static class Input
	{
		public static bool GetKeyDown( KeyCode Key ) => Engine.Down.Contains( Key );
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Random
	{
		static readonly System.Random Source = new();
		// Excludes Max.
		public static int Range( int Min, int Max ) => Source.Next( Min, Max );
		// Includes Max.
		public static float Range( float Min, float Max ) => Min + ( Max - Min ) * (float)( Source.Next( int.MaxValue ) / ( int.MaxValue - 1.0 ) );
	}

	public static class Debug
	{
		public static void Log( object Message ) => Console.WriteLine( Message );
	}

	// Kept in a file in the working directory, so that the values outlive a restart.
	public static class PlayerPrefs
	{
		const string Path = "PlayerPrefs.json";
		static Dictionary<string, string> Load() => File.Exists( Path ) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>( File.ReadAllText( Path ) ) : new();
		public static string GetString( string Key ) => Load().GetValueOrDefault( Key, "" );
		/// <summary>
		/// Writes the file on every set, while Unity keeps the values in memory until
		/// PlayerPrefs.Save is called or the application quits.
		/// </summary>
		public static void SetString( string Key, string Value )
		{
			var Values = Load();
			Values[Key] = Value;
			File.WriteAllText( Path, System.Text.Json.JsonSerializer.Serialize( Values ) );
		}
	}

	// Keeps what was set, for the example and tests to read.
	public class Animator : Component
	{
		public float speed = 1;
		public string State;
		public Dictionary<string, bool> Bools = new();
		public List<string> Triggers = new();
		public void SetBool( string Name, bool Value ) => Bools[Name] = Value;
		public void SetTrigger( string Name ) => Triggers.Add( Name );
		public void Play( string StateName ) => State = StateName;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true once set, unlike Unity, where it turns false when the clip ends or
		/// the source is stopped.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	// A named blank placeholder: no sound.
	public class AudioClip : Object
	{
		public AudioClip( string Name ) => name = Name;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// How each scene is built, by name, as the editor would have wired it.
		public static Dictionary<string, Action> Scenes = new();
		static string Next;
		public static void LoadScene( string Name ) => Next = Name;
		// Destroys the current scene's objects and builds the next one at the end of the frame.
		internal static void EndOfFrame()
		{
			if ( Next == null )
			{
				return;
			}
			Engine.Objects.ForEach( O => O.Destroyed = true );
			Engine.Objects.Clear();
			Engine.Routines.Clear();
			var Name = Next;
			Next = null;
			Scenes[Name]();
		}
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.Component
	{
		public string text = "";
		public UnityEngine.Color color;
	}

	public class TMP_InputField : UnityEngine.Component
	{
		public string text = "";
	}
}
