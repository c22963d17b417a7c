/*
 * Destroys every child of this object, iterating backward by index.
 */
using UnityEngine;

public class ClearTargets : MonoBehaviour
{
	public void RemoveAllTrackers()
	{
		for(int i = transform.childCount - 1; i >= 0; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
	}
}
