/*
 * On enable, plays its AudioSource with probability chance, 0.3 by default, if sound is on.
 */
using UnityEngine;

[AddComponentMenu("Misc/RandomlyDisableSound")]
[System.Serializable]
public class RandomlyDisableSound : MonoBehaviour {
	public float chance=0.3f;
	
	public virtual void OnEnable () {
		if(Random.value < chance && PlayerData.sound){
			audio.Play();
		}
	 
	}
}
