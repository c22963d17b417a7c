using UnityEngine;

public class ReapplyShaders : MonoBehaviour
{
	/// <summary>
	/// Runs each time this component or its object becomes enabled.
	/// </summary>
	public void OnEnable()
	{
	}
}
