using UnityEngine;

/// <summary>
/// Posts photos to Facebook and tells the scanner how it went.
/// </summary>
public class FBholder : MonoBehaviour
{
	[SerializeField]
	private UIScanner _scanner;

	private bool _notifyScanner;

	/// <summary>
	/// Posts the image with the message as its caption; with notifyScanner the scanner hears the answer.
	/// </summary>
	public void SharePhoto(string message, byte[] image, bool notifyScanner)
	{
		_notifyScanner = notifyScanner;

		WWWForm form = new WWWForm();
		form.AddBinaryData("image", image, "photo.jpg");
		form.AddField("message", message);
		FB.API("me/photos", HttpMethod.POST, OnPhotoPosted, form);
	}

	private void OnPhotoPosted(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError("[Facebook] Share failed: " + result.Error);
			if (_notifyScanner) _scanner.ShareFailed();
			return;
		}

		Debug.Log("[Facebook] Photo shared");
		if (_notifyScanner) _scanner.ShareSucceded();
	}
}
