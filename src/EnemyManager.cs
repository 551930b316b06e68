/*
 * Pools inactive enemy copies made in Start; while spawning is switched on, SpawnAt wakes the
 * first idle one near a point, under a cap that grows over time.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("Manager/Enemy Manager")]

[System.Serializable]
public class EnemyManager : MonoBehaviour {
	public Enemy[] enemies;
	public int numberOfEnemies=5;
	public int maxEnemy=2;
	private bool enableSpawn;
	private ArrayList availableEnemy;
	private int c;
	private int numOfEnemy;
	private int enemySpawned;
	public virtual void Start () {
		enableSpawn = false;
		Enemy obj = null;
		this.availableEnemy = new ArrayList();
		for( c=0;c<this.numberOfEnemies;c++){
			for(int x=0;x<this.enemies.Length;x++){
				var enemy = enemies[x];
				obj = (Enemy) Instantiate(enemy);
				obj.gameObject.SetActive(false);
				this.availableEnemy.Add(obj);
			}
		}
	}
	public virtual void EnableSpawn(){
		enableSpawn = true;
	}
	public virtual void DisableSpawn() {
		enableSpawn = false;
	}
	public virtual bool SpawnAt(Vector3 post){
		if (!enableSpawn) {return false;}
		numOfEnemy = 0;
		// Counts active enemies in the first numberOfEnemies slots. With maxEnemy 2, two active
		// enemies still pass the check, so a third may appear.
		for( c=0;c<this.numberOfEnemies;c++){
			var enemy = this.availableEnemy[c] as Enemy;
			if(enemy.gameObject.activeSelf){
				numOfEnemy++;
			}
		}
		if(numOfEnemy > maxEnemy ||post == null){
			return false;
		}
		enemySpawned++;
		// On the eleventh accepted call the cap rises by one and the count restarts.
		if(enemySpawned > 10){
			maxEnemy++;
			enemySpawned=0;
		}
		for( c=0;c<this.numberOfEnemies;c++){
			var enemy = this.availableEnemy[c] as Enemy;
			if(!enemy.gameObject.activeSelf){
				enemy.gameObject.SetActive(true);
				// Slot c gets an x offset of ((c%3)-1)*2, so slots 0, 1 and 2 land at -2, 0 and
				// +2.
				enemy.ReSpawn(new Vector3(post.x+((c%3)-1)*2,post.y,post.z));
				return true;
			}
		}
		return false;
	}
}
