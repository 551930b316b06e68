/*
 * A clickable paint slot. When it is opaque, a click puts its texture on a material that other
 * objects share and saves the slot's object name as the player's skin.
 */
using System;
using UnityEngine;

[Serializable]
[HideInInspector]
public class ClothSlot : MonoBehaviour
{
    public int paintID;
    public string paintName;
    public Texture2D paintTexture;
    public Material mat2Change;
    public bool equipped = false;
    private ShopManager shopManager;

    public virtual void Start()
    {
        this.shopManager = (ShopManager)Camera.main.GetComponent(typeof(ShopManager));
        // The name comparison uses the same string that Clicked stores.
        if (PlayerData.skin == this.gameObject.name) this.equipped = true;
    }

    public virtual void SetImage(Material newMat)
    {
        this.renderer.material = newMat;
    }

    public virtual void Clicked()
    {
        // A slot whose alpha is below 1 is faded or greyed out and ignores clicks.
        if (this.renderer.material.color.a < 1) return;
        this.mat2Change.mainTexture = paintTexture;
        PlayerData.skin = this.gameObject.name;
        PlayerData.Save(null);
    }
}
