/*
 * Holds the player's progress and settings in static fields shared by all code, and moves them to
 * and from PlayerPrefs. Save stores the owned weapon lists as comma-terminated strings and every
 * other saved value under its own key. Load reads them back, with defaults for missing keys, then
 * runs the optional callback. Score, sound, music and the checkpoint list are not written.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PlayerData  : MonoBehaviour  {
	
	[System.NonSerialized]
	public static int continues;
	[System.NonSerialized]
	public static int cash;
	[System.NonSerialized]public static int level;
	[System.NonSerialized]public static int score;
	[System.NonSerialized]public static ArrayList ownedPrimary = new ArrayList();
	[System.NonSerialized]public static ArrayList ownedSecondary = new ArrayList();
	[System.NonSerialized]public static string primary;
	[System.NonSerialized]public static string secondary = "FNAuto";
	[System.NonSerialized]public static int currentLevel;
	[System.NonSerialized]public static string skin;
	[System.NonSerialized]public static bool sound = true;
	[System.NonSerialized]public static bool music = true;
	[System.NonSerialized]public static ArrayList scorePerCheckPoint = new ArrayList();
	
	public static void Load (System.Action  callback) {
		// Save ends every entry with a comma. "A,B," splits into A, B and an empty last piece,
		// which the loop skips. A value with no comma adds nothing, so the defaults end in one too.
		string[] primMap = PlayerPrefs.GetString("OwnedPrimary","MachineGun(Clone),").Split(',');
		for(int x = 0; x < primMap.Length-1;x++){
			// Load adds to the lists without clearing them, so the Contains check keeps a repeated
			// Load from doubling entries.
			if(!ownedPrimary.Contains(primMap[x])){
				ownedPrimary.Add(primMap[x]);
			}
		}
		string[] secMap = PlayerPrefs.GetString("OwnedSecondary","FNAuto,").Split(',');
		for(int x = 0; x < secMap.Length-1;x++){
			if(!ownedSecondary.Contains(secMap[x])){
				ownedSecondary.Add(secMap[x]);
			}
		}
		// A missing Cash key reads as 0, and Continues starts at 3.
		cash = PlayerPrefs.GetInt("Cash");
		level = PlayerPrefs.GetInt("Level",0);
		primary = PlayerPrefs.GetString("Primary","MachineGun");
		secondary = PlayerPrefs.GetString("Secondary","FNAuto");
		continues = PlayerPrefs.GetInt("Continues",3);
		currentLevel = PlayerPrefs.GetInt("currentLevel",0);
		skin = PlayerPrefs.GetString("Cloth","Black") as string;
		if(callback != null)callback();
	}
	
	public static void Save (System.Action  callback) {
				
		
		string primMap = string.Empty;
		if(ownedPrimary!=null){
			for(int x = 0; x < ownedPrimary.Count;x++){
				// Each entry gets a trailing comma, so A and B become "A,B,". An empty list gives
				// an empty string, which Load turns into no entries.
				primMap+= ownedPrimary[x]+",";
			}
		}
		PlayerPrefs.SetString("OwnedPrimary",primMap);
		
		 primMap = string.Empty;
		if(ownedSecondary!=null){
			for(int x = 0; x < ownedSecondary.Count;x++){
				primMap+= ownedSecondary[x]+",";
			}
		}
		PlayerPrefs.SetString("OwnedSecondary",primMap);
		
		PlayerPrefs.SetString("Primary",primary);
		PlayerPrefs.SetString("Secondary",secondary);
		PlayerPrefs.SetString("Cloth",skin);
		PlayerPrefs.SetInt("Continues",continues);
		PlayerPrefs.SetInt("currentLevel",currentLevel);
		PlayerPrefs.SetInt("Cash",cash);
		PlayerPrefs.SetInt("Level",level);
		if(callback != null)callback();
	}
}
