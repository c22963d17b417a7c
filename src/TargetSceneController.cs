/*
 * Drives one image target's scan. While the target is tracked and not yet scanned, Update grades
 * its visibility in the AR camera, and once it has stayed fully in view past the warp delay,
 * Update starts GrabAndWarp. That coroutine captures the screen without the UI, warps the target's
 * projected quad to a square texture and plays the scan effect. It then rotates the result and
 * assigns it to matching child materials. OnTrackableStateChanged shows or hides the scene as
 * tracking comes and goes, and registered handlers hear about quality, warp start, scene start and
 * tracking changes.
 */
using System.Collections.Generic;
using System.Collections;
using Vuforia;
using UnityEngine;

[RequireComponent(typeof(ImageTargetBehaviour))]
public class TargetSceneController : MonoBehaviour, ITrackableEventHandler
{
	private Image _image;

	[SerializeField]
	private TargetQuality _quality;
	public TargetQuality Quality { get { return _quality; } }

	[SerializeField]
	private bool _hasBeenWarped;

	[SerializeField]
	private bool _hasBeenScanned;

	[SerializeField]
	private bool _isWarping;
	
	[SerializeField]
	private bool _hasTracking;
	public bool HasTracking { get { return _hasTracking; } }

	[SerializeField]
	private Texture2D _texture;

	[SerializeField]
	private float _warpedTextureRotation;

	private int _warpTextureWidth = 1024;
	private int _warpTextureHeight = 1024;
	private float _warpDelayTime = 0.5f;
	private float _scanDuration = 2.667f;

	[SerializeField]
	private bool _firstTracking = true;

	private ImageTargetBehaviour _imageTargetBehaviour = null;
	private float _elapsedWarpDelayTime = 0;
	/// <summary>
	/// Incremented by each GrabAndWarp run; a run whose id is no longer current stops before
	/// touching state.
	/// </summary>
	private int _warpId = 0;
	private ScanEffectBehaviour _scanEffectBehaviour = null;

	private UIScanner _scanner = null;
	private UIViewfinder _viewfinder = null;

	private List<ITargetSceneEventHandler> _handlers = new List<ITargetSceneEventHandler>();

    private void Awake()
	{
		//required for camera/image/ui/plane controls
		_imageTargetBehaviour = GetComponent<ImageTargetBehaviour>();
		if(_imageTargetBehaviour == null)
		{
			Debug.LogError("ImageTargetBehaviour is missing");
		}
		
		// The UI is found by object name; if the canvas or UIController is missing, _viewfinder
		// and _scanner stay null.
		GameObject canvas = GameObject.Find("Canvas");
		if(canvas != null) 
		{
			UIController ui = canvas.GetComponent<UIController>();
			if(ui != null)
			{
				_viewfinder = ui.GetViewfinder();
				_scanner = ui.GetScanner();

				if(_viewfinder == null)
				{
					Debug.LogError("UIViewfinder script not found!");
				}
				
				if(_scanner == null)
				{
					Debug.LogError("UIScanner script not found!");
				}
			}
		}
		else
		{
			Debug.LogError("Canvas not found!");
		}
	}

	private void Start()
	{
		_imageTargetBehaviour.RegisterTrackableEventHandler(this);
		_scanEffectBehaviour = GetComponent<ScanEffectBehaviour>();
		
		AnalyticsController.Instance.LogEvent("Tracking", "Load", gameObject.name);
	}
	
	private void Update()
	{
		// Grading runs only while tracked and while no scan is running or done. Reset, or losing
		// tracking during a scan, reopens it.
		if(_hasTracking && !_isWarping && !_hasBeenWarped)
		{
			TargetQuality quality = TargetQuality.None;
			// A target partly or wholly off-screen is graded Partly; the warp delay only counts up
			// while the target is Full.
			if(!Helpers.IsCompletelyInCameraFrustum(Globals.ARCamera, collider.bounds, collider.transform.rotation))
			{
				quality = TargetQuality.Partly;
				_viewfinder.ChangeViewfinderState(quality);
			}
			else
			{
				quality = TargetQuality.Full;
				_viewfinder.ChangeViewfinderState(quality);
				
				if(_firstTracking)
				{
					_firstTracking = false;
					AnalyticsController.Instance.LogEvent("Tracking", "Tracked", gameObject.name);
					if(!PlayerPrefs.HasKey("Coloring-" + gameObject.name))
					{
						PlayerPrefs.SetInt("Coloring-" + gameObject.name, 1);
						AnalyticsController.Instance.LogEvent("Tracking", "Unique", gameObject.name);
					}
				}

				// Needs strictly more than 0.5 s of accumulated frames with the target fully in
				// view.
				if(_elapsedWarpDelayTime > _warpDelayTime)
				{
					foreach(ITargetSceneEventHandler handler in _handlers)
					{
						if(handler != null)
						{
							handler.OnImageTargetStartWarp();
						}
					}

					_warpedTextureRotation = CalculateRotation();
					StartCoroutine(GrabAndWarp());
				}
				
				// StartCoroutine runs GrabAndWarp up to its first yield, so _isWarping is already
				// true and the delay was reset to 0 before this line adds the frame's time.
				_elapsedWarpDelayTime += Time.deltaTime;
			}

			if(quality != _quality)
			{
				foreach(ITargetSceneEventHandler handler in _handlers)
				{
					if(handler != null)
					{
						handler.OnImageTargetQualityChanged(_quality, quality);
					}
				}
				_quality = quality;
			}
		}
	}

	/// <summary>
	/// Clears the scan flags so Update can scan again, and hides the child that has the same name
	/// as this object.
	/// </summary>
	public void Reset()
	{
		// Reset scan process
		_quality = TargetQuality.None;
		_hasBeenScanned = false;
		_hasBeenWarped = false;
		_isWarping = false;
		
		//Reset storyboard
		Transform imageTargetChild = transform.FindChild(transform.name);
		if(imageTargetChild != null)
		{
			imageTargetChild.gameObject.SetActive(false);
		}
		else
		{
			Debug.LogError("GameObject " + transform.name + " has no child with the same name.");
		}
	}

	public void RegisterEventHandler(ITargetSceneEventHandler eventHandler)
	{
		if (!_handlers.Contains(eventHandler))
			_handlers.Add(eventHandler);
	}

	public void UnregisterEventHandler(ITargetSceneEventHandler eventHandler)
	{
		_handlers.Remove(eventHandler);
	}
	
	private void OnDestroy() 
	{
		_imageTargetBehaviour.UnregisterTrackableEventHandler(this);
		TrackerManager.Instance.GetStateManager().DestroyTrackableBehavioursForTrackable(_imageTargetBehaviour.Trackable, true);
	}
	
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		bool wasTracking 	= previousStatus == TrackableBehaviour.Status.DETECTED || previousStatus == TrackableBehaviour.Status.TRACKED || previousStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;
		_hasTracking		= newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;

		if(wasTracking && !_hasTracking)
		{
			// Child index 1 holds the target scene. Losing tracking hides it, pauses its audio and
			// cancels a running scan by clearing _isWarping.
			if(transform.childCount > 1)
			{
				transform.GetChild(1).gameObject.SetActive(false);
			}

			foreach(AudioSource a in transform.GetComponentsInChildren<AudioSource>())
			{
				a.Pause();
			}

			_viewfinder.ChangeViewfinderState(TargetQuality.None);
			_scanner.ToggleCameraButton(false);
			StopScanEffect();
			_isWarping = false;
		}
		
		// Tracking regained after a finished scan shows the scene again without a new scan.
		if(_hasTracking && _hasBeenWarped)
		{
			//if already warped and not currently warping, show target scene
			if(transform.childCount > 1)
			{
				transform.GetChild(1).gameObject.SetActive(true);
			}
			_viewfinder.ChangeViewfinderState(TargetQuality.Full);
			_scanner.ToggleCameraButton(true);
		}
		
		// Handlers only hear about tracking changes once a scan has completed.
		if(_hasBeenScanned)
		{
			foreach(ITargetSceneEventHandler handler in _handlers)
			{
				if(handler != null)
				{
					handler.OnTargetSceneTrackingChanged(_hasTracking);
				}
			}
		}
	}
	
	private void StartScanEffect()
	{
		if(_scanEffectBehaviour != null)
		{
			_scanEffectBehaviour.Execute(_imageTargetBehaviour.ImageTarget.GetSize().x, _imageTargetBehaviour.ImageTarget.GetSize().y);
		}
	}
	
	private void StopScanEffect()
	{
		if(_scanEffectBehaviour != null)
		{
			_scanEffectBehaviour.Stop();
		}
	}
	
	private IEnumerator GrabAndWarp()
	{
		// Claims the newest id; a scan restarted after tracking was lost makes this one stale.
		int warpId = ++_warpId;
		_elapsedWarpDelayTime = 0;
		_isWarping = true;
		
		// Hides the UI at the end of this frame so the next frame renders without it; the second
		// wait then reads that frame.
		yield return new WaitForEndOfFrame();
		Globals.UICanvas.enabled = false;

		yield return new WaitForEndOfFrame();
		Destroy(_texture);
		_texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		_texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		_texture.Apply(false);

		Globals.UICanvas.enabled = true;
		
		StartScanEffect();
		Texture2D captured = _texture;
		// The warp runs in this frame on BGR bytes; the screen-size capture is destroyed once the
		// warped texture exists.
		_texture = this.ProcessWarp(Helpers.ColorToByteArraySlow(_texture.GetPixels32()), Screen.width, Screen.height);
		Destroy(captured);
		yield return new WaitForSeconds(_scanDuration);
		
		// A scan started after this one, once tracking came back, owns the flags and the result.
		if(warpId != _warpId)
		{
			yield break;
		}
		
		_isWarping = false;
		StopScanEffect();
		
		// A scan that outlived tracking leaves the done flags unset, so Update scans again when
		// the target returns.
		if(!_hasTracking)
		{
			yield break;
		}
		
		_hasBeenWarped = true;
		_hasBeenScanned = true;

		//show the target if its the first scan
		if(transform.childCount > 1)
		{
			transform.GetChild(1).gameObject.SetActive(true);
		}

		//the trackable is now the warped texture
		Texture2D warped = _texture;
		// Rotates by the angle chosen when the scan began, then destroys the unrotated texture.
		_texture = new RotateTexture().Rotate(_texture, _warpedTextureRotation);
		Destroy(warped);
		
		foreach(Transform child in transform)
		{
			foreach(Renderer r in child.GetComponentsInChildren<Renderer>())
			{
				Material[] materials = r.materials;
				foreach(Material material in materials)
				{
					// Reading r.materials gives this renderer its own material instances. Any
					// instance whose lower-cased name contains this substring gets the scan as its
					// main texture.
					if(material != null && material.name.ToLower().Contains("kleurplaat"))
					{
						material.mainTexture = _texture;
					}
				}
			}
		}
		
		foreach(ITargetSceneEventHandler handler in _handlers)
		{
			if(handler != null)
			{
				handler.OnTargetSceneStart();
			}
		}

		_scanner.ToggleCameraButton(true);
	}

	/// <summary>
	/// Snaps the camera's roll to 0, 90, -90 or 180 degrees. Example: with camera up along world
	/// left, the left dot is 1, so isUpwards is true; the forward dot of 0 gives 90, negated to
	/// -90, which returns 90. With up along world forward, the angle is 0, which returns 0.
	/// </summary>
	private float CalculateRotation()
	{
		Vector3 cameraUp = Camera.main.transform.up;

		// Mathf.Sign returns 1 for 0, so a dot product of exactly 0 counts as upwards.
		bool isUpwards = Mathf.Sign(Vector3.Dot(Vector3.left, cameraUp)) == 1.0f;

		float angle = Vector3.Dot(Vector3.forward, cameraUp);
		
		if(angle > 0f) 
		{
	        // User looking down
	        angle = (1.0f - angle) * 90f;
	    } 
		else 
		{
	        // User looking up
	        angle = -90.0f * angle + 90.0f;
	    }
    
		if(isUpwards)
		{
			angle *= -1;
		}

	    if (angle < 45f && angle > -45f) 
		{
	        return 0;
	    } 
		else if (angle >= 45f && angle < 135f) 
		{
	        return -90f;
	    } 
		else if (angle > -135f && angle <= -45f) 
		{
	        return 90f;
	    } 
		else 
		{
	        return 180f;
	    }
	}
	
	/// <summary>
	/// Places the target's four corners from its world position and its forward and right axes,
	/// scaled by half its size. Projects them to screen points and passes them with the pixels to
	/// the native warp at 1024×1024.
	/// </summary>
	private Texture2D ProcessWarp(byte[] pixels, int width, int height)
	{
		float halfHeight 	= (0.5f * _imageTargetBehaviour.ImageTarget.GetSize().y);
		float halfWidth 	= (0.5f * _imageTargetBehaviour.ImageTarget.GetSize().x);
		
		Vector3 center			= this.transform.position;
		Vector3 topOffset		= this.transform.forward 	* halfHeight;
		Vector3 rightOffset		= this.transform.right		* halfWidth;
		
		Camera camera = Globals.ARCamera;
		PerspectiveWarpController.Corners corners = new PerspectiveWarpController.Corners();
		
		Vector2 screenPoint = camera.WorldToScreenPoint(center + topOffset - rightOffset);
		// Converts Unity's bottom-origin screen y to a top-origin value: with height 1920, y 100
		// becomes 1820.
		screenPoint.y = height - screenPoint.y;
		corners.topLeft = screenPoint;
		
		screenPoint = camera.WorldToScreenPoint(center + topOffset + rightOffset);
		screenPoint.y = height - screenPoint.y;
		corners.topRight = screenPoint;
		
		screenPoint = camera.WorldToScreenPoint(center - topOffset + rightOffset);
		screenPoint.y = height - screenPoint.y;
		corners.bottomRight = screenPoint;
		
		screenPoint = camera.WorldToScreenPoint(center - topOffset -  rightOffset);
		screenPoint.y = height - screenPoint.y;
		corners.bottomLeft = screenPoint;

		return PerspectiveWarpController.Warp(pixels, width, height, corners, _warpTextureWidth, _warpTextureHeight);

	}
}
