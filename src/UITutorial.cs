/*
 * Pages through tutorial slides one step at a time, each slide paired with a button object of the
 * same index, and leads to the scanner through the play button. The play button appears once the
 * last slide is reached, which is stored under "TutorialDone" so later launches show it from the
 * start.
 */
using UnityEngine;

public class UITutorial : MonoBehaviour {
	[SerializeField]
	private UIController _controller;

	private int _slideIndex;

	[SerializeField]
	private GameObject[] _slides;
	[SerializeField]
	private GameObject[] _slideButtons;
	[SerializeField]
	private GameObject _prevButton;
	[SerializeField]
	private GameObject _nextButton;
	[SerializeField]
	private GameObject _playButton;

	private bool _showPlayButton = false;
	// Use this for initialization
	void Awake () {
		// Check if tutorial was done
		if(PlayerPrefs.GetInt("TutorialDone") == 1)
		{
			_showPlayButton = true;
		}

		// Slides and buttons must be non-empty and equal in number, and the play button must be
		// set; otherwise the component disables itself.
		if (_slides.Length == 0 || _slideButtons.Length == 0)
		{
			Debug.LogError("Buttons and/or images not set!");
			enabled = false;
		} else if(_slides.Length != _slideButtons.Length)
		{
			Debug.LogError("Not the same amount of buttons as images");
			enabled = false;
		}
		if(_playButton == null)
		{
			Debug.LogError("Play button is not set!");
			enabled = false;
		}
	}

	private void OnEnable()
	{
		AnalyticsController.Instance.LogScreen("Tutorial");
		ChangeSlide (0);
        _playButton.SetActive(_showPlayButton);
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	/// Button events

	public void PlayButtonEvent()
	{
		_controller.PlayButtonClick();
		_controller.ToScanner();
	}

	public void ChangeSlide(int slideIndex)
	{
		_controller.PlayButtonClick();

		_slideIndex = slideIndex;
		for (int i = 0; i < _slides.Length; ++i) {
			_slides[i].SetActive(false);
			_slideButtons[i].SetActive(false);
		}
		// slideIndex must lie from 0 to _slides.Length - 1; NextSlide and PreviousSlide keep it
		// there.
		_slides[_slideIndex].SetActive(true);
		_slideButtons[_slideIndex].SetActive(true);

		_prevButton.SetActive (_slideIndex != 0);
		_nextButton.SetActive (_slideIndex+1 != _slides.Length);

		// With four slides, index 3 gives 3+1 == 4: next hides and, the first time, play appears.
		if(_slideIndex+1 == _slides.Length && !_showPlayButton)
		{
			_showPlayButton = true;
			_playButton.SetActive(true);
			
			// Safe tutorial done
			PlayerPrefs.SetInt("TutorialDone", 1);
		}
	}

	public void NextSlide()
	{
		if (_slideIndex + 1 < _slides.Length) {
			_slideIndex++;
			ChangeSlide (_slideIndex);
		}
	}
	public void PreviousSlide()
	{
		if (_slideIndex > 0) {
			_slideIndex--;
			ChangeSlide (_slideIndex);
		}
	}
}
