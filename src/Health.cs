/*
 * Holds a float hit-point total. Start fills it from maxHealth and keeps that as baseHealth, which
 * respawning enemies scale. Hurt clamps it at zero and reports a death.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Core/Health")]
public class Health : MonoBehaviour
{
	public float health;
	public float maxHealth;
	public float baseHealth;
	Player player;
	
	public void Start ()
	{
		health = maxHealth;	
		baseHealth = maxHealth;
		
		player = (Player) gameObject.GetComponentInChildren(typeof(Player));
	}
	
	public void ResetHealth()
	{
		health = maxHealth;
	}
	
	/// <summary>
	/// Negative damage heals without a cap at maxHealth and skips the player's hurt reaction.
	/// </summary>
	public bool Hurt(float damage) {
		health-=damage;
		
		if(damage > 0)
			if(player) player.Hurt();
		
		if(health < 0) health = 0;
		return health == 0;
	}
}
