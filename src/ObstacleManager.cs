/*
 * Pools inactive obstacles, bonus items and cones made in Start, numberOfObstacle copies of each
 * prefab. SpawnAt wakes idle ones: half the time one obstacle at the point, a quarter of the time
 * a row of five bonus items, and a quarter a row of three cones. Row items sit 5 units apart ahead
 * of the point and shift sideways by an offset read from the direction string.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("Manager/ObstacleManager")]

[System.Serializable]
public class ObstacleManager : MonoBehaviour {
	public Obstacle[] obstacles;
	public Obstacle[] bonus;
	public Obstacle[] cones;
	public int numberOfObstacle=2;
	private ArrayList availableObject;
	private ArrayList availableBonus;
	private ArrayList availableCones;
	private int c;
	private float dir;
	private int d;
	private float r;
	public virtual void Start () {
		Obstacle obj = null;
		this.availableObject = new ArrayList();
		this.availableBonus = new ArrayList();
		this.availableCones = new ArrayList();
		for( c=0;c<this.numberOfObstacle;c++){
			for(int x=0;x<this.obstacles.Length;x++){
				var enemy = this.obstacles[x];
				obj = (Obstacle) Instantiate(enemy);
				obj.gameObject.SetActive(false);
				this.availableObject.Add(obj);
			}


			for(int x=0;x<this.bonus.Length;x++){
				var enemy = this.bonus[x];
				obj = (Obstacle) Instantiate(enemy);
				obj.gameObject.SetActive(false);
				this.availableBonus.Add(obj);
			}


			for(int x=0;x<this.cones.Length;x++){
				var enemy = this.cones[x];
				obj = (Obstacle) Instantiate(enemy);
				obj.gameObject.SetActive(false);
				this.availableCones.Add(obj);
			}
		}
	}
	public virtual bool SpawnAt(Vector3 post,String  _dir){
		// "Left" is checked first and gives -2.5 to -7.5 on x; "Right" gives 2.5 to 7.5; anything
		// else gives 0.
		if(_dir.IndexOf("Left")>=0){
			dir = UnityEngine.Random.Range(0.5f,1.5f)*-5;
		}else if(_dir.IndexOf("Right")>=0){
			dir = UnityEngine.Random.Range(0.5f,1.5f)*5;
		}else{
			dir = 0;
		}
		r = UnityEngine.Random.value;
		if(r < 0.5f){
			for(c=0;c<this.availableObject.Count;c++){
				var enemy = this.availableObject[c] as Obstacle;
				if(!enemy.gameObject.activeSelf)
				{
					enemy.transform.position = post;
					enemy.gameObject.SetActive(true);
					return true;
				}
			}
		}else if( r < 0.75f){
			for( d=0;d<5;d++)
			for(c=0;c<this.availableBonus.Count;c++){
				
				var enemy = this.availableBonus[c] as Obstacle;
				if(!enemy.gameObject.activeSelf)
				{
					enemy.transform.position = post + Vector3.forward*d*5  + Vector3.right *dir ;
					enemy.gameObject.SetActive(true);
					break;
				}
			}
		}else{
			for( d=0;d<3;d++)
			for(c=0;c<this.availableCones.Count;c++){
				var enemy = this.availableCones[c] as Obstacle;
				if(!enemy.gameObject.activeSelf)
				{
					enemy.transform.position = post + Vector3.forward*d*5 + Vector3.right *dir  ;
					enemy.gameObject.SetActive(true);
					break;
				}
			}
		}
		
		
		// The result is true only when a single obstacle was placed; both row branches end here.
		return false;
	}
}
