/*
 * Gives its renderer a random material from the list each time it is enabled.
 */
using UnityEngine;

[System.Serializable]
public class RandomMaterial : MonoBehaviour {
	public Material[] materials;
	
	public virtual void Start () {
	
	}
	public virtual void OnEnable () {
		renderer.material = materials[Random.Range(0, materials.Length)];
	
	}
}
