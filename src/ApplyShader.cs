/*
 * Re-fetches each shared material's shader by its own name with Shader.Find and assigns it back,
 * for every material on the Renderer.
 */
using UnityEngine;


public class ApplyShader : MonoBehaviour 
{
	private Material[] thisMaterial;
	private string[] shaders ;

	// Use this for initialization
	void Start ()
	{
		thisMaterial = GetComponent<Renderer>().sharedMaterials ;
		shaders = new string[thisMaterial.Length] ;
		for(int i = 0 ; i < thisMaterial.Length; i++)	
			shaders[i] = thisMaterial[i].shader.name ;
		for(int i = 0 ; i < thisMaterial.Length; i++)
			thisMaterial[i].shader = Shader.Find(shaders[i]) ;
	}
}
