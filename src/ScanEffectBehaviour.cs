/*
 * Attaches a scrolling rainbow quad with a particle child to the image target it sits on. Execute
 * shows and starts them, Stop hides them, and Update scrolls both while animating.
 */
using UnityEngine;
using Vuforia;

public class ScanEffectBehaviour : MonoBehaviour
{
	private Material _material;
	private GameObject _quad;
	private GameObject _particle;
	private float _offset;
	private Vector2 _size;
	private float _speed = 0.25f;
	private bool _animating;

	private void Awake()
	{
		_material = Resources.Load("RainbowMaterial") as Material;

		_quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
		_quad.renderer.material = _material;
		_quad.transform.parent = transform;
		_quad.transform.localRotation = Quaternion.Euler(90, 0, 0);
		_quad.name = "Rainbow Effect";
		
		_particle = Resources.Load("RainbowParticles") as GameObject;
		_particle = Instantiate(_particle) as GameObject;
		_particle.transform.parent = _quad.transform;
		_particle.name = "Rainbow Particles";

		_quad.SetActive(false);

		// The target's size, scaled by 0.01, sets the quad's x and y scale.
		_size = GetComponent<ImageTargetBehaviour>().GetSize() * 0.01f;
		_quad.transform.localScale = new Vector3(_size.x, _size.y, 1);

		_particle.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public void Execute(float width, float height)
	{
		_animating = true;
		_quad.SetActive(true);
		_particle.particleSystem.Play();
		_offset = 0.0f;
	}

	public void Stop()
	{
		_animating = false;
		_quad.SetActive(false);
		_particle.particleSystem.Stop();
	}

	private void Update()
	{
		if(_animating)
		{
			// The offset grows by 0.25 per second with no bound; after 2 s it is 0.5, shifting
			// both the texture offset and the particles along local x.
			_offset += Time.deltaTime * _speed;
			_quad.renderer.material.mainTextureOffset = new Vector2(_offset, 0);
			_particle.transform.localPosition = new Vector3(_offset, 0, 0);
		}
	}
}
