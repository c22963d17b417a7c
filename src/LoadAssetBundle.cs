using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Vuforia;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class LoadAssetBundle : MonoBehaviour
{
	#region Public Members
	#region Inspector
	/// <summary>
	/// The QCAR game object, needed to turn on and off the camera.
	/// </summary>
	[SerializeField]
	private QCARBehaviour qcarBehaviour;
	
	/// <summary>
	/// The XML where all the data bundles are stored in.
	/// </summary>
	[SerializeField]
	private string xmlUrl;

	/// <summary>
	/// The development image, only enabled when performing a development build.
	/// </summary>
	[SerializeField]
	private GameObject devImage;

	/// <summary>
	/// The download platform that will be used to read the bundle URLs of you bundles.xml.
	/// </summary>
	[SerializeField]
	private Platform downloadPlatform;

	public enum Platform
	{
		Android = 0,
		iOS
	};

	public enum UpdateState
	{
		Unknown = 0,
		Latest,
		New
	};
	#endregion

	#region Properties
	#region Bundles
	public List<Bundle> Bundles
	{
		get
		{
			return bundles;
		}

		set
		{
			bundles = value;
		}
	}
	#endregion

	public string Version
	{
		get
		{
			return versionLabel;
		}
	}
	#endregion
	#endregion

	#region Private Members
	#region Objects
	/// <summary>
	/// Asset bundle object reference.
	/// </summary>
	AssetBundle assetBundle = null;
	
	/// <summary>
	/// A list of all the bundles that are available.
	/// </summary>
	private List<Bundle> bundles = null;
	
	/// <summary>
	/// The current bundle to download.
	/// </summary>
	private Bundle bundle = null;
	#endregion
	
	#region Bools
	/// <summary>
	/// True if the Asset Bundle is currently downloading.
	/// </summary>
	private bool downloading = false;
	
	/// <summary>
	/// True if the Asset Bundle has finished downloading.
	/// </summary>
	private bool downloadComplete = false;
	
	/// <summary>
	/// True if the Asset Bundle has finished loading.
	/// </summary>
	private bool bundleLoaded = false;
	#endregion
	
	#region Floats
	/// <summary>
	/// The download progress of the Asset Bundle.
	/// </summary>
	private float downloadProgress = 0.0f;
	#endregion
	
	#region Integers
	/// <summary>
	/// The version of the Asset Bundle to download, if the version is not there, download and store.
	/// </summary>
	int version = 0;
	#endregion

	#region Unsigned Integers
	/// <summary>
	/// The checksum of the Asset Bundle, this gives one last layer of security.
	/// </summary>
	uint checksum = 0;
	#endregion

	#region Strings
	/// <summary>
	/// The active version of the bundles.
	/// </summary>
	private string versionLabel = string.Empty;
	
	/// <summary>
	/// Asset Bundle URL.
	/// </summary>
	private string url = string.Empty;
	#endregion
	
	#region Bools
	/// <summary>
	/// Clears the prefs and cache.
	/// </summary>
	[SerializeField]
	private bool clearCache = false;
	#endregion
	#endregion 
	
	#region Public Methods
	/// <summary>
	/// Gets if the Asset Bundle is currently downloading.
	/// </summary>
	public bool Downloading
	{
		get { return this.downloading; }
	}
	
	/// <summary>
	/// Gets if the Asset Bundle download is complete.
	/// </summary>
	public bool DownloadComplete
	{
		get { return this.downloadComplete; }
	}
	
	/// <summary>
	/// Gets the download progress of the Asset Bundle.
	/// </summary>
	public float DownloadProgress
	{
		get { return this.downloadProgress; }
	}
	
	/// <summary>
	/// Gets if the Asset Bundle has finished loading.
	/// </summary>
	public bool LoadComplete
	{
		get { return this.bundleLoaded; }
	}
	
	/// <summary>
	/// Resets all reference values.
	/// </summary>
	public void Reset()
	{
		this.bundle = null;
		
		this.downloading = false;
		this.downloadComplete = false;
		this.bundleLoaded = false;
		
		this.downloadProgress = 0.0f;
		this.bundleLoaded = false;
		
		this.versionLabel = string.Empty;
		this.version = 0;
		this.url = string.Empty;

		this.checksum = 0;
	}
	
	/// <summary>
	/// Starts the downloading of the XML with available bundles.
	/// </summary>
	public void StartDownloading()
	{
		StartCoroutine(DownloadXML());
	}
	
	/// <summary>
	/// Downloads the XML file that contains all the available bundles.
	/// after downloading, it will load all the available bundles into memory.
	/// </summary>
	/// <returns>The asset bundle (as a coroutine).</returns>
	private IEnumerator DownloadXML()
	{
		//create a new download object
		WWW xmlDownloader = new WWW(xmlUrl);
		
		//wait for the download
		while(xmlDownloader.isDone == false)
		{
			yield return null;
		}

		//skip all the part if there is an error
		if(xmlDownloader.error == null)
		{
			//always update the player preferences xml
			PlayerPrefs.SetString("bundles", xmlDownloader.text);

		}
		else
		{
			Debug.Log("[Loader] Could not download the bundles file.");
			Debug.Log("[Loader] Bundles in player prefs: " + PlayerPrefs.GetString("bundles"));
		}
		xmlDownloader.Dispose();

		//check if the player prefs has a key, if not give an error
		if(PlayerPrefs.HasKey("bundles") == false)
		{
			Debug.Log("[Loader] No local xml available.");
			yield break;
		}
		
		Debug.Log("[Loader] Continuing to Serializer.");   

		//create the serializer
		XmlSerializer deserializer = new XmlSerializer(typeof(List<Bundle>));

		//create a stream from the stored xml
		var stream = new StringReader(PlayerPrefs.GetString("bundles"));
		
		//deserialize the bundles
		bundles = deserializer.Deserialize(stream) as List<Bundle>;
		
		//close the reader
		stream.Close();
		
		//load the bundles
		Debug.Log("[Loader] Bundles: " + bundles.Count);
		
		//get all the downloadable bundles
		DownloadAvailable();
	}
	
	/// <summary>
	/// Downloads the Asset Bundle with the specified version (or from cache).
	/// </summary>
	/// <returns>The asset bundle (as a coroutine).</returns>
	public IEnumerator DownloadAssetBundle()
	{
		//unload the bundle
		UnloadBundle();

		//enable the cache on Unity
		if(!Caching.enabled)
		{
			Caching.enabled = true;
		}
		
		//wait while the cache is initalizing
		while(!Caching.ready)
		{
			yield return null;
		}

		//load locally
		if(url.Contains("[LOCAL]"))
		{
			//if platform is Android, skip the file:// part
			if(Application.platform == RuntimePlatform.Android)
			{
				url = url.Replace("[LOCAL]", Application.streamingAssetsPath + "/bundles/");
			}
			else
			{
				url = url.Replace("[LOCAL]", "file://" + Application.streamingAssetsPath + "/bundles/");
			}

			version = 1;
		}
		
		//start downloading the object from the URL + cache version if available
		WWW assetLoader = WWW.LoadFromCacheOrDownload(url, version, checksum);
		
		//check if it is cached, if yes, we don't need to wait
		if(!Caching.IsVersionCached(url, version))
		{
			//set the downloading to true
			downloading = true;
			
			//wait on downloading the file
			while(!assetLoader.isDone)
			{
				//show progress
				downloadProgress = assetLoader.progress;
				
				yield return null;
			}
		}
		
		//check for errors
		if(!string.IsNullOrEmpty(assetLoader.error))
		{
			Debug.LogError("[Loader] " + assetLoader.error);
			downloading = false;
		}
		else
		{
			downloadComplete = true;
			downloading = false;
		}
		
		//get the bundle
		assetBundle = assetLoader.assetBundle;
		assetLoader.Dispose();

		//continue to load the target in the scene
		StartCoroutine(LoadTarget());
	}
	
	/// <summary>
	/// Loads the xml and data file into Vuforia.
	/// </summary>
	/// <returns>The target (as a coroutine).</returns>
	public IEnumerator LoadTarget()
	{
		//load the bundle
		if(assetBundle != null)
		{
			//make sure the data set files stay inside the persistent path
			if(!IsInsideFolder(Application.persistentDataPath, Application.persistentDataPath + "/" + bundle.DataSetName + ".xml") ||
			   !IsInsideFolder(Application.persistentDataPath, Application.persistentDataPath + "/" + bundle.DataSetName + ".dat"))
			{
				Debug.LogError("[Loader] Invalid data set name \"" + bundle.DataSetName + "\".");
				yield break;
			}

			//enable the QCARBehaviour so the camera gets turned on
			qcarBehaviour.enabled = true;

			//check if the assetbundle contains a file format "-XML"
			if(assetBundle.Contains(bundle.DataSetName + "-XML") == false)
			{
				Debug.LogError("[Loader] Asset bundle does not contain \"" + bundle.DataSetName + "-XML\".");
				qcarBehaviour.enabled = false;
				yield break;
			}

			//load an STB from the bundle
			AssetBundleRequest stbRequest = assetBundle.LoadAsync(bundle.DataSetName + "-XML", typeof(TextAsset));

			//wait for it to load
			yield return stbRequest;   

			//cast it into a TextAsset and store it into the persistant path
			TextAsset stbText = stbRequest.asset as TextAsset;
			File.WriteAllBytes(Application.persistentDataPath + "/" + bundle.DataSetName + ".xml", stbText.bytes);

			//check if the file was written
			if(File.Exists(Application.persistentDataPath + "/" + bundle.DataSetName + ".xml") == false)
			{
				Debug.LogError("[Loader] Could not store the xml file \"" + bundle.DataSetName + ".xml\".");
				qcarBehaviour.enabled = false;
				yield break;
			}

			//check if the assetbundle contains a file format "-DATA"
			if(assetBundle.Contains(bundle.DataSetName + "-DATA") == false)
			{
				Debug.LogError("[Loader] Asset bundle does not contain \"" + bundle.DataSetName + "-DATA\".");
				qcarBehaviour.enabled = false;
				yield break;
			}

			//load an STB from the bundle
			AssetBundleRequest datRequest = assetBundle.LoadAsync(bundle.DataSetName + "-DATA", typeof(TextAsset));
			
			//wait for it to load
			yield return datRequest;   
			
			//cast it into a TextAsset and store it into the persistant path
			TextAsset datText = datRequest.asset as TextAsset;
			File.WriteAllBytes(Application.persistentDataPath + "/" + bundle.DataSetName + ".dat", datText.bytes);

			//check if the file was written
			if(File.Exists(Application.persistentDataPath + "/" + bundle.DataSetName + ".dat") == false)
			{
				Debug.LogError("[Loader] Could not store the data file \"" + bundle.DataSetName + ".dat\".");
				qcarBehaviour.enabled = false;
				yield break;
			}
			
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			
			//check if the tracker exists
			if(tracker == null)
			{
				Debug.LogError("[Loader] ImageTracker is not initialized, initializing now.");
			}
			
			while(tracker == null)
			{
				Debug.LogError("[Loader] Failed to load tracking data set because the ImageTracker has not been initialized.");
				tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

				//wait untill the tracker is there
				yield return new WaitForEndOfFrame();
			}
			
			//destroy old data sets
			tracker.DestroyAllDataSets(false);
			
			//create the data set
			DataSet dataSet = tracker.CreateDataSet();
			if(!dataSet.Load(Application.persistentDataPath + "/" + bundle.DataSetName + ".xml", QCARUnity.StorageType.STORAGE_ABSOLUTE))
			{
				Debug.LogError("[Loader] Failed to load data set.");
				qcarBehaviour.enabled = false;
				yield break;
			}
			
			//activate the data set
			if(!tracker.ActivateDataSet(dataSet))
			{
				Debug.LogError("[Loader] Failed to activate data set.");
				qcarBehaviour.enabled = false;
				yield break;
			}
			
			//loop each trackable and add the event handler
			foreach(var trackable in dataSet.GetTrackables())
			{
				//find new game object
				GameObject newGameObject = GameObject.Find("New Game Object"); 
				
				//set the name
				newGameObject.name = trackable.Name;
				
				//set the parent
				newGameObject.transform.parent = GameObject.Find("ImageTargets").transform;
				
				//add componenets
				newGameObject.AddComponent<MeshRenderer>();
				newGameObject.AddComponent<PrismarTrackableEventHandler>();
				newGameObject.AddComponent<ScanEffectBehaviour>();
				newGameObject.AddComponent<TargetSceneController>();

				//resize the collider
				float imageHeight = newGameObject.GetComponent<ImageTargetBehaviour>().GetSize().y / 100;
				float imageWidth = newGameObject.GetComponent<ImageTargetBehaviour>().GetSize().x / 100;
				newGameObject.AddComponent<BoxCollider>().size = new Vector3(imageWidth, 0.001f, imageHeight);
			}
	
			//continue to load the data from the asset bundle
			StartCoroutine(LoadAsset());

			//disable the QCARBehaviour so the camera gets turned off again
			qcarBehaviour.enabled = false;
		}
	}

	public IEnumerator LoadAsset()
	{
		//loop all the assets
		foreach(Content content in bundle.Data)
		{
			//load the bundle
			if(assetBundle != null)
			{
				//check if the assetbundle contains the prefab
				if(assetBundle.Contains(content.PrefabName) == false)
				{
					Debug.LogError("[Loader] Asset bundle does not contain \"" + content.PrefabName + "\".");
					continue;
				}
				
				//load the prefab from the bundle
				AssetBundleRequest request = assetBundle.LoadAsync(content.PrefabName, typeof(GameObject));
				
				//wait for it to finish loading
				yield return request;
				
				//instantiate the new asset
				GameObject newObject = Instantiate(request.asset) as GameObject;
				
				//change the name
				newObject.SetActive(false);
				newObject.name = content.PrefabName;
				
				//find the image tracker
				GameObject imageTracker = GameObject.Find(content.ImageTrackerName);
				if(imageTracker == null)
				{
					//if the target does not exist, destroy the object to prevent missing scripts
					Debug.LogError("[Loader] Dataset does not contain \"" + content.ImageTrackerName + "\" tracker");
					Destroy(newObject);
					continue;
				}

				//set the prefab as child of the target tracker
				newObject.transform.parent = imageTracker.transform;
			}
		}
		
		//set the bundle to be downloaded and loaded
		bundleLoaded = true;
		
		//unload the bundle
		UnloadBundle();
	}
	
	/// <summary>
	/// Checks whether the given path resolves to a location inside the given folder.
	/// </summary>
	private static bool IsInsideFolder(string folder, string path)
	{
		string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
	}

	/// <summary>
	/// Unloads the bundle. Should be used when the Asset Bundle is not needed anymore.
	/// </summary>
	public void UnloadBundle()
	{
		if(assetBundle != null)
		{
			//unload the bundle without destroying the objects
			assetBundle.Unload(false);
		}
	}
	
	/// <summary>
	/// Selects the bundle that matches the local version 
	/// and checks whether its version is already cached.
	/// </summary>
	/// <returns>The update state of the selected bundle.</returns>
	public UpdateState DownloadAvailable()
	{
		//check if the bundles where loaded
		if(bundles != null)
		{
			Debug.Log("[Loader] Bundles: " + bundles);
			
			//get the local version
			Globals.LoadLocalVersion();
			
			//find the bundle that equals to the id that the local version requires.
			bundle = bundles.Find(id => id.Id == Globals.APP_VERSION_ID);
			if(bundle != null)
			{
				//store the version, url and checksum of the download platform
				bool iOS = downloadPlatform == Platform.iOS;
				version = iOS ? bundle.Package.IOSVersion : bundle.Package.AndroidVersion;
				url = iOS ? bundle.Package.IOSUrl : bundle.Package.AndroidUrl;
				checksum = iOS ? bundle.Package.IOSChecksum : bundle.Package.AndroidChecksum;
				
				//build the version label string                
				versionLabel = "v" + Globals.APP_VERSION_ID + "-" + version + (bundle.Development ? "-DEV" : string.Empty);
				
				//enable the cache on Unity
				if(!Caching.enabled)
				{
					Caching.enabled = true;
				}
				
				//wait while the caching is initializing
				if(!Caching.ready)
				{
					return UpdateState.Unknown;
				}
				else
				{
					return Caching.IsVersionCached(url, version) ? UpdateState.Latest : UpdateState.New;
				}
			}
			else
			{
				versionLabel = "v" + Globals.APP_VERSION_ID + "-0";
				Debug.LogWarning("[Loader] No asset bundle found with id: " + Globals.APP_VERSION_ID);
			}
		}
		
		return UpdateState.Unknown;
	}
	#endregion
}
