// Stand-in for Unity's Java bridge and the phone's side of it: AndroidJavaClass and AndroidJavaObject call, by
// reflection, the stand-in class of the same full name below.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly Type _type;
		private readonly object _target;

		public AndroidJavaObject(string className, params object[] args) : this(Class(className), null)
		{
			_target = Activator.CreateInstance(_type, Unwrap(args));
		}
		internal AndroidJavaObject(Type type, object target) { _type = type; _target = target; }

		internal static Type Class(string name) { return typeof(AndroidJavaObject).Assembly.GetType(name, true); }
		private static object[] Unwrap(object[] args) { return args.Select(a => a is AndroidJavaObject o ? o._target : a).ToArray(); }

		public void Call(string methodName, params object[] args)
		{
			// This picks the first method with the same name and parameter count, whatever the
			// argument types. Unity instead builds a JNI signature from the arguments' types.
			_type.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length).Invoke(_target, Unwrap(args));
		}

		public T GetStatic<T>(string fieldName)
		{
			object value = _type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value.GetType(), value) : (T)value;
		}

		/// <summary>
		/// Dispose does nothing in this stub, while Unity's releases its reference to the Java
		/// object.
		/// </summary>
		public void Dispose() {}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(Class(className), null) {}
	}
}

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static readonly UnityPlayer currentActivity = new UnityPlayer();
	}
}

namespace nl.braretra.camlib
{
	/// <summary>The phone's gallery: a folder under persistentDataPath.</summary>
	public class Bridge
	{
		public void TakeNativePicture(object activity, string filename, byte[] bytes)
		{
			string gallery = Path.Combine(UnityEngine.Application.persistentDataPath, "gallery");
			Directory.CreateDirectory(gallery);
			File.WriteAllBytes(Path.Combine(gallery, filename + ".jpg"), bytes);
			UnityEngine.Debug.Log("[Gallery] Saved " + filename + ".jpg");
		}
	}
}
