// Stand-in for the Vuforia tracker: data sets read from their XML, image targets, and tracking states that the host sets.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
	/// <summary>The AR camera: on while enabled.</summary>
	public class QCARBehaviour : MonoBehaviour {}

	/// <summary>Only a type.</summary>
	public class Image {}

	public static class QCARUnity
	{
		public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
	}

	public interface Trackable
	{
		string Name { get; }
	}

	public class ImageTarget : Trackable
	{
		private readonly Vector2 _size;
		internal ImageTarget(string name, Vector2 size) { Name = name; _size = size; }
		public string Name { get; private set; }
		public Vector2 GetSize() { return _size; }
	}

	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status { NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }
		private readonly List<ITrackableEventHandler> _handlers = new List<ITrackableEventHandler>();
		public Trackable Trackable { get; internal set; }
		public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { if (!_handlers.Contains(handler)) _handlers.Add(handler); }
		public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) { return _handlers.Remove(handler); }

		internal void SetStatus(Status status)
		{
			Status previous = CurrentStatus;
			CurrentStatus = status;
			foreach (ITrackableEventHandler h in _handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
		}
	}

	public class ImageTargetBehaviour : TrackableBehaviour
	{
		public ImageTarget ImageTarget { get { return (ImageTarget)Trackable; } }
		public Vector2 GetSize() { return ImageTarget.GetSize(); }
	}

	public class DataSet
	{
		internal readonly List<ImageTarget> targets = new List<ImageTarget>();

		/// <summary>Reads the ImageTargets of the data set XML; false when the XML or its .dat is missing.</summary>
		public bool Load(string path, QCARUnity.StorageType storageType)
		{
			// The storageType argument is ignored and the path is read as given, unlike Vuforia,
			// which resolves the path by storage type, for example against StreamingAssets for
			// STORAGE_APPRESOURCE.
			if (!File.Exists(path) || !File.Exists(Path.ChangeExtension(path, ".dat"))) return false;
			targets.Clear();
			foreach (XElement e in XDocument.Load(path).Descendants("ImageTarget"))
			{
				float[] size = ((string)e.Attribute("size")).Split(' ').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				targets.Add(new ImageTarget((string)e.Attribute("name"), new Vector2(size[0], size[1])));
			}
			return true;
		}

		public IEnumerable<Trackable> GetTrackables() { return targets; }
	}

	public abstract class Tracker {}

	public class ObjectTracker : Tracker
	{
		private readonly List<DataSet> _dataSets = new List<DataSet>();
		public DataSet CreateDataSet() { DataSet d = new DataSet(); _dataSets.Add(d); return d; }
		/// <summary>
		/// The destroyTrackables argument is ignored, and no trackable behaviours or game objects
		/// are removed, unlike Vuforia, where true also destroys the trackable behaviours of the
		/// data sets.
		/// </summary>
		public bool DestroyAllDataSets(bool destroyTrackables) { _dataSets.Clear(); return true; }

		/// <summary>Creates, for each image target, an active "New Game Object" at the origin, scaled by the target's width as Vuforia does.</summary>
		public bool ActivateDataSet(DataSet dataSet)
		{
			if (!_dataSets.Contains(dataSet)) return false;
			foreach (ImageTarget target in dataSet.targets)
			{
				GameObject go = new GameObject("New Game Object");
				go.transform.localScale = Vector3.one * target.GetSize().x;
				go.AddComponent<ImageTargetBehaviour>().Trackable = target;
			}
			return true;
		}
	}

	public class StateManager
	{
		public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject)
		{
			foreach (TrackableBehaviour b in Resources.FindObjectsOfTypeAll(typeof(TrackableBehaviour)))
				if (b.Trackable == trackable) Object.Destroy(destroyGameObject ? (Object)b.gameObject : b);
		}
	}

	public class TrackerManager
	{
		private readonly ObjectTracker _tracker = new ObjectTracker();
		private readonly StateManager _stateManager = new StateManager();
		public static TrackerManager Instance { get; } = new TrackerManager();
		public T GetTracker<T>() where T : Tracker { return _tracker as T; }
		public StateManager GetStateManager() { return _stateManager; }

		/// <summary>The host's camera sees a target (or no longer does); false when no camera is on or no such target exists.</summary>
		public static bool SetStatus(string targetName, TrackableBehaviour.Status status)
		{
			if (!Object.FindObjectsOfType<QCARBehaviour>().Any(q => q.enabled)) return false;
			TrackableBehaviour t = Object.FindObjectsOfType<TrackableBehaviour>().FirstOrDefault(b => b.Trackable != null && b.Trackable.Name == targetName);
			if (t == null) return false;
			t.SetStatus(status);
			return true;
		}
	}
}
