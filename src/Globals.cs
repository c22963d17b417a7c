/*
 * Holds app-wide constants and shared static state, plus lazily cached lookups of scene objects.
 * Each getter searches the scene only while its cached field is null. The camera, UI canvas and
 * trackable are found by tag, and the Vuforia behaviours by type. A getter returns null when
 * nothing is found. LoadLocalVersion can replace the default version number with one read from a
 * file in persistent storage.
 */
using UnityEngine;
using System.IO;
using Vuforia;
using Object = UnityEngine.Object;

public class Globals
{
	public const string ColoringMaterialTag = "_Coloring";
	public const string UnityMaterialInstanceTag = " (Instance)";
	public const string TagFloor = "Floor";
	public const string TagARCamera = "ARCamera";
	//Photobutton from AR app
	public static GameObject photobutton;
	public static GameObject idle_photobutton;
	/// <summary>
	/// Default version, kept unless LoadLocalVersion parses a number from Version.txt.
	/// </summary>
	public static int APP_VERSION_ID = 1001;

	private static Camera _ARCamera = null;
	private static Canvas _UICanvas = null;
	private static TrackableBehaviour _trackable = null;
	private static ImageTargetBehaviour[] _imageTargetBehaviours = null;
	private static QCARBehaviour _qcarBehaviour = null;

	public static void LoadLocalVersion()
	{
		string versionPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "Version.txt";
		if(File.Exists(versionPath))
		{
			string content = File.ReadAllText(versionPath);
			try
			{
				// If int.Parse rejects the file's text, the exception is only logged and the
				// previous value stays.
				APP_VERSION_ID = int.Parse(content);
				Debug.Log("[Globals] Change bundle id to: " + APP_VERSION_ID);
			}
			catch(System.Exception e)
			{
				Debug.Log("[Globals] " + e.Message);
			}
		}
	}

	public static Camera ARCamera
	{
		get
		{
			// Unity's overloaded null check also treats a destroyed camera as null, so the tag
			// search runs again after the object is gone.
			if(_ARCamera == null)
			{
				GameObject camObj = GameObject.FindGameObjectWithTag("MainCamera");
				//cast camera
				if(camObj != null)
				{
					_ARCamera = camObj.GetComponent<Camera>();
				}
			}
			return _ARCamera;
		}
	}

	public static Canvas UICanvas
	{
		get
		{
			if(_UICanvas == null)
			{
				GameObject obj = GameObject.FindGameObjectWithTag("UI");
				if(obj != null)
				{
					_UICanvas = obj.GetComponent<Canvas>();
				}
			}
			return _UICanvas;
		}
	}

	public static TrackableBehaviour Trackable
	{
		get
		{
			if(_trackable == null)
			{
				GameObject obj = GameObject.FindGameObjectWithTag("Trackable");
				if(obj != null)
				{
					_trackable = obj.GetComponent<TrackableBehaviour>();
				}
			}
			return _trackable;
		}
	}

	public static ImageTargetBehaviour[] imageTargetBehaviours
	{
		get
		{
			// The array is cached even when empty, so image targets created after the first call
			// are not included.
			if(_imageTargetBehaviours == null)
			{
				_imageTargetBehaviours = Object.FindObjectsOfType<ImageTargetBehaviour>();
			}
			return _imageTargetBehaviours;
		}
	}

	public static QCARBehaviour qcarBehaviour
	{
		get
		{
			if(_qcarBehaviour == null)
			{
				_qcarBehaviour = Object.FindObjectOfType<QCARBehaviour>();
			}
			return _qcarBehaviour;
		}
	}

    public static GameObject[] panels = new GameObject[3];
}
