/*
 * Disables its own object again after its particle system's duration, or after one second without
 * one, each time the object is enabled.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Core/Explotion")]
public class Explotion : MonoBehaviour
{
	public void OnEnable() {
		
		gameObject.SetActive(true);
		StartCoroutine(Disabling());
		
	}
				
	public IEnumerator Disabling()
	{
		
		if(particleSystem) yield return new WaitForSeconds(particleSystem.duration);
		else yield return new WaitForSeconds(1);
				
		gameObject.SetActive(false);
		
	}
	
	public void OnTriggerEnter(Collider coll)
	{	
	}

}
