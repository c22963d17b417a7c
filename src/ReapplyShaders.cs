using UnityEngine;

public class ReapplyShaders : MonoBehaviour
{
	/// <summary>
	/// Runs each time this component or its object becomes enabled.
	/// </summary>
	public void OnEnable()
	{
		// Each material gets the shader of its name as this build knows it.
		foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			foreach(Material material in r.sharedMaterials)
			{
				if(material != null)
				{
					material.shader = Shader.Find(material.shader.name);
				}
			}
		}
	}
}
