using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds an AudioSource and a Canvas if they are missing.
/// </summary>
[RequireComponent(typeof(AudioSource), typeof(Canvas))]
public class SplashscreenVideoDeluxe : MonoBehaviour
{
	#region Variables
	[SerializeField] 
	private RawImage _videoImage;

	[SerializeField] 
	private Image _backgroundImage;
	
	[SerializeField] 
	private AudioSource _music;
	
	/// <summary>
	/// The frame interval is 1 / framerate. For example, 25 gives 0.04 seconds.
	/// </summary>
	[SerializeField, Range(1, 120)] 
	private float _framerate = 25;
	
	[SerializeField] 
	private Color _backgroundColor = Color.black;
	
	[SerializeField] 
	private bool _backgroundEnable = true;
		
	[SerializeField] 
	private bool _musicEnable = true;
	
	[SerializeField] 
	private int _sceneId = 1;
	
	/// <summary>
	/// Every asset under Resources/Splash is cast to Texture when shown.
	/// </summary>
	private Object[] _frames;
	
	private float _timeNow;
	private int _currentFrame;
	private float _timeBetweenFrames;
	private bool _playing = true;
	#endregion

	private void Start()
	{
		//load all the frames from the resources folder "Splash"
		_frames = Resources.LoadAll("Splash");

		//check if array is not empty
		if(_frames.Length == 0)
		{
			// With playing off, Update never loads the next scene.
			Debug.LogError("No frames in Resources/Splash");

			//disable playing
			_playing = false;
			return;
		}
		
		//calculate the time between frames
		_timeBetweenFrames = 1 / _framerate;

		//first frame
		_videoImage.texture = (Texture)_frames[_currentFrame];

		//background
		_backgroundImage.enabled = _backgroundEnable;
		_backgroundImage.color = _backgroundColor;

		//background music
		if(_musicEnable)
		{
			_music.Play();
		}
		else
		{
			_music.Stop();
		}
	}
	
	/// <summary>
	/// The timer is reduced by one interval rather than cleared, which keeps the leftover time.
	/// Still, at most one frame advances per Update.
	/// </summary>
	private void Update() 
	{
		//check if the video can play
		if(_playing)
		{
			//increment time
			_timeNow += Time.deltaTime;

			//check if the frame has to display another frame
			if(_timeNow > _timeBetweenFrames)
			{
				//reset the timer
				_timeNow -= _timeBetweenFrames;

				//incremenet frame
				_currentFrame++;

				//if the last frame has ended, switch to the main scene
				if(_currentFrame > _frames.Length - 1)
				{
					//disable playing
					_playing = false;

					//load the level
					Application.LoadLevel(_sceneId);

					// Returning here prevents reading past the last frame.
					return;
				}

				//update the video image with the new frame
				_videoImage.texture = (Texture)_frames[_currentFrame];
			}
		}
	}
}
