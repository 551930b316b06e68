/*
 * Feeds the in-game HUD. Bar values scroll a material's texture offset along x, and the numeric
 * readouts rewrite their TextMesh text only when the shown value changes. Start fetches the
 * Player-tagged object's components and sets a full health bar and a green left-gun bar.
 */
using UnityEngine;

[AddComponentMenu("IngameGUI/HoloGUI")]

public class HoloGUI : MonoBehaviour {
	
    [SerializeField] private Material healthMat ;
	[SerializeField] private Material fuelMat ;
	[SerializeField] private Material lgunMat ;
	[SerializeField] private Material rgunMat ;
	[SerializeField] private TextMesh continues;
	[SerializeField] private TextMesh distance;
	[SerializeField] private TextMesh credits;
	[SerializeField] private GameObject overHeatSign;
	
	private Player player;
	private Health playerHealth;
	private int prevDist,prevBounty;
	private bool prevOH1,prevOH2;
	
	/// <summary>
	/// Left-gun bar colors: red when overheated, green otherwise.
	/// </summary>
	public static Color32 red = new Color32(255,60,60,255);
	public static Color32 green = new Color32(0,255,0,255);
	
	
	// Use this for initialization
	public virtual void Start () {
		
		distance.text = "0";
		player = (Player) GameObject.FindGameObjectWithTag ("Player").GetComponent(typeof(Player));
		playerHealth = (Health) GameObject.FindGameObjectWithTag ("Player").GetComponent(typeof(Health));
		
		UpdateHealth(1);
		
		lgunMat.color = green;
		
	}
	
    public virtual void UpdateHealth(float val){
		// A fill of 1 maps to offset 0 and a fill of 0 maps to -1, so a fill of 0.5 shifts the
		// texture by -0.5.
		val -=1;
		SetOffsetX(healthMat, val);	
	}
	
	public virtual void UpdateLGun(float val, bool isOH){
		val -=1;
		SetOffsetX(lgunMat, val);
		
		// The color changes only when the overheat state flips; prevOH1 starts false, which
		// matches the green set in Start.
		if(prevOH1 != isOH){
		   lgunMat.color = isOH?red:green;
		   prevOH1 = isOH;
		}
		// The overheat sign is set on every call, unlike the color.
		overHeatSign.SetActive(isOH);
		
	}
	
	public virtual void UpdateScore(float val){
		// The value is shown floored, so 12.7 displays as 12, and the text is untouched until the
		// whole number changes.
		if(prevDist != Mathf.FloorToInt(val)){
		   prevDist = Mathf.FloorToInt(val);
		   distance.text = prevDist.ToString();
		}
	}
	
	public virtual void UpdateContinue(int val){
		continues.text = val.ToString();
	}
	public virtual void UpdateBounty(int val){
		if(prevBounty != val){
		   prevBounty = val;
		   // Bounty text is rewritten only on change and gets a " BP" suffix.
		   credits.text = prevBounty.ToString() + " BP";	
		}
	}
	
	public virtual void UpdateDistance(float val){
		val -=1;
		SetOffsetX(rgunMat, val);
	}
	
	public virtual void UpdateFuel(float val){
		val -=1;
		SetOffsetX(fuelMat, val);
	}
	
	/// <summary>
	/// Only the horizontal offset changes; y is kept.
	/// </summary>
	private static void SetOffsetX(Material mat, float x){
		Vector2 offset = mat.mainTextureOffset;
		offset.x = x;
		mat.mainTextureOffset = offset;
	}
	
}
