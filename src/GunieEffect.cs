/*
 * Feeds the time and pos fields to this renderer's material shader every frame.
 */
using UnityEngine;

public class GunieEffect : MonoBehaviour 
{
	private Material material;
	
	public Vector4 pos;
	public float time;
	
	void Start()
	{
		material = gameObject.renderer.material;
	}
	
	void Update()
	{
		material.SetFloat("_T",time);
		material.SetVector("_lampPosition",pos);
	}
}
