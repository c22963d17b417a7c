using UnityEngine;

/// <summary>
/// Plays the app's sound effects.
/// </summary>
public class AudioController : MonoBehaviour
{
	[SerializeField]
	private AudioSource _cameraCaptureSource;
	[SerializeField]
	private AudioSource _wipeSource;

	public void PlayCameraCapture()
	{
		_cameraCaptureSource.Play();
	}

	public void PlayWipe()
	{
		_wipeSource.Play();
	}
}
