using UnityEngine;
using System.Collections;

[AddComponentMenu("Manager/DecorationManager")]

/// <summary>
/// <para>This class manages our dynamically created decorative objects.</para>
/// </summary>
public class DecorManager : MonoBehaviour{
	
	public GameObject[] deco;
	public int numberOfDeco = 2;
	
    private ArrayList availableDeco;
    private int i;
    
   
    
    /// <summary>
    /// <para>Use this for initialization</para>
    /// </summary>
    public void Start () {
        
        GameObject clone = null;
        availableDeco = new ArrayList();
        // The pool holds numberOfDeco * deco.Length objects and never grows.
        for(i=0;i<numberOfDeco;i++){
        	for(int j=0;j<deco.Length;j++){
		        clone = (GameObject) Instantiate(deco[j]);
		        clone.SetActive(false);
		        availableDeco.Add (clone); // lets add a clone now
        	}
        }
    }
    
    /// <summary>
    /// Activates the first inactive copy at the given position; it returns false when all are in
    /// use, and the decoration is then skipped.
    /// </summary>
    public virtual bool SpawnAt(Vector3 post){
    	for(i=0;i<availableDeco.Count;i++){
    		// Copies are chosen in pool order, so the earlier prefabs in deco are used first.
    		if(!(availableDeco[i] as GameObject).activeSelf){
    			(availableDeco[i] as GameObject).SetActive(true);
    			(availableDeco[i] as GameObject).transform.position = post;
    			return true;
    		}
    	}
    	return false;
    }
}
