/// <summary>
/// Receives the scan events of a TargetSceneController.
/// </summary>
public interface ITargetSceneEventHandler
{
	void OnImageTargetQualityChanged(TargetQuality previousQuality, TargetQuality newQuality);

	void OnImageTargetStartWarp();

	void OnTargetSceneStart();

	void OnTargetSceneTrackingChanged(bool hasTracking);
}
