/// <summary>
/// How much of an image target the camera sees.
/// </summary>
public enum TargetQuality
{
	None,
	Partly,
	Full
}
