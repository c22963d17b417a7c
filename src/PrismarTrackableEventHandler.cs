using UnityEngine;
using Vuforia;
using Tordabex;

/// <summary>
/// While the target is tracked, shows or hides this object's renderers and colliders, and those of
/// its children, depending on whether its box is in view.
/// </summary>
public class PrismarTrackableEventHandler : MonoBehaviour, ITrackableEventHandler {

	private TrackableBehaviour mTrackableBehaviour;

	private GameObject currentActivePanel;

	private bool _hasTracking;
	private Bounds _bounds;

	void Awake()
	{
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour)
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
	}

	/// <summary>
	/// Bounds are read only here, so every frustum test in Update uses the world-space box from
	/// Start.
	/// </summary>
	void Start()
	{
		//ik ga er vanuit dat ik maar 1 camera heb en dat ik het object altijd binnen het scherm heb
		//ook clip ik geen deels van het object, ik gebruik altijd het object in zijn geheel

		_bounds = this.renderer.bounds;
	}

	void Update()
	{
		// Without tracking, the components keep whatever state they were last given.
		if (_hasTracking)
		{
			//controleren als het object volledig uit beeld is, trackingLost
			Camera cam = Camera.main;
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);

			// Fully outside hides and fully inside shows. A partly visible box matches neither
			// test and keeps its current state.
			if (!GeometryUtility.TestPlanesAABB(planes, _bounds))
			{
				OnTrackingLost();
			}
			
			//controleren als het object volledig in beeld is, trackingFound
			if (IsCompletelyInCameraFrustum(cam, _bounds, this.transform.rotation))
			{
				OnTrackingFound();
			}
		}
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		// DETECTED, TRACKED and EXTENDED_TRACKED all count as tracking.
		_hasTracking = newStatus == TrackableBehaviour.Status.TRACKED ||
					   newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED ||
					   newStatus == TrackableBehaviour.Status.DETECTED;
	}

	/// <summary>
	/// Passing true also collects components on inactive children.
	/// </summary>
	private void OnTrackingFound()
	{
		//enable renderer
		Renderer[] rendererComponents = this.GetComponentsInChildren<Renderer>(true);

		//enable colliders
		Collider[] colliderComponents = this.GetComponentsInChildren<Collider>(true);

		//enable components
		foreach (Renderer component in rendererComponents)
		{
			component.enabled = true;
		}
		foreach (Collider component in colliderComponents)
		{
			component.enabled = true;
		}
	}

	private void OnTrackingLost()
	{
		//disable renderer
		Renderer[] rendererComponents = this.GetComponentsInChildren<Renderer>(true);

		//disable colliders
		Collider[] colliderComponents = this.GetComponentsInChildren<Collider>(true);

		//disable components
		foreach (Renderer component in rendererComponents)
		{
			component.enabled = false;
		}
		foreach (Collider component in colliderComponents)
		{
			component.enabled = false;
		}
	}

	/// <summary>
	/// Determines whether the specified bounds in 3D space is completely in camera frustum.
	/// </summary>
	/// <param name="camera">The camera.</param>
	/// <param name="bounds">The bounds.</param>
	/// <param name="rotation">The rotation of an object.</param>
	/// <returns>
	///   <c>true</c> if [is completely in camera frustum] [the specified camera]; otherwise, <c>false</c>.
	/// </returns>
	/// <see cref="http://forum.unity3d.com/threads/143844-Keeping-items-inside-camera-view/page3"/>
	private static bool IsCompletelyInCameraFrustum(Camera camera, Bounds bounds, Quaternion rotation)
	{
		var planes = GeometryUtility.CalculateFrustumPlanes(camera);
		var points = new Vector3[8];

		//Get bounds corners coordinates
		Vector3 forward = rotation * Vector3.forward; // Rotate the forward vector by the quaternion rotation
		Vector3 right = rotation * Vector3.right; // Rotate the right vector by the quaternion rotation
		Vector3 up = rotation * Vector3.up; // Rotate the up vector by the quaternion rotation

		// The four bottom corners of a box around the center, turned by the given rotation and
		// sized by the half extents.
		points[0] = bounds.center - bounds.extents.z * forward - bounds.extents.x * right - bounds.extents.y * up;
		points[1] = bounds.center + bounds.extents.z * forward - bounds.extents.x * right - bounds.extents.y * up;
		points[2] = bounds.center + bounds.extents.z * forward + bounds.extents.x * right - bounds.extents.y * up;
		points[3] = bounds.center - bounds.extents.z * forward + bounds.extents.x * right - bounds.extents.y * up;

		// The top corners are the bottom ones raised by the full height, which is twice extents.y.
		points[4] = points[0] + bounds.size.y * up;
		points[5] = points[1] + bounds.size.y * up;
		points[6] = points[2] + bounds.size.y * up;
		points[7] = points[3] + bounds.size.y * up;

		foreach (Plane plane in planes)
		{
			foreach (Vector3 point in points)
			{
				// A single corner outside any plane is enough for false.
				if (!plane.GetSide(point)) return false;
			}
		}

		return true;
	}
}
