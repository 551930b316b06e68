/*
 * A shop tile for one primary gun. A click opens ShopManager's confirmation dialog with Buy or
 * Equip as the callback, picked by whether the price label is still visible. Buy checks cash,
 * records the purchase, and then runs Equip, which stores the slot name as the primary gun and
 * saves.
 */
using System;
using UnityEngine;

[Serializable]
[HideInInspector]
public class GunSlot : MonoBehaviour
{
    public TextMesh priceText;
    public int price;
    public int weaponID;
    public string gunName;
    public GameObject gun1;
    public GameObject gun2;
    public bool equipped = false;
    private ShopManager shopManager;

    public virtual void Start()
    {
        this.shopManager = (ShopManager)Camera.main.GetComponent(typeof(ShopManager));
        if (PlayerData.primary == this.gameObject.name) this.equipped = true;
    }

    public virtual void SetImage(Material newMat)
    {
        this.renderer.material = newMat;
    }

    public virtual void Clicked()
    {
        // Clicks are ignored while the tile is not fully opaque, for example while the shop fades
        // in.
        if (this.renderer.material.color.a < 1) return;
        // A visible price label means the gun is not owned. The label prefix is stripped, so "BUY
        // FOR\n500CR" shows as "FOR 500CR".
        if (this.priceText.gameObject.activeSelf == true) this.shopManager.ShowConfirmation("BUY THIS GUN\n"  + "FOR " + this.priceText.text.Replace("BUY FOR\n", string.Empty), (Gun)this.gun1.GetComponent(typeof(Gun)), new ShopManager.ActionCallable(Buy), null);
        else this.shopManager.ShowConfirmation("EQUIP THIS GUN", (Gun)this.gun1.GetComponent(typeof(Gun)), new ShopManager.ActionCallable(Equip), null);
    }

    private void Buy()
    {
        // The price may equal cash exactly and still pass. Cash cannot go below zero here.
        if (this.price <= PlayerData.cash)
        {
            // Hiding the label marks the gun as owned, so later clicks go to the Equip branch.
            this.priceText.gameObject.SetActive(false);
            PlayerData.cash -= this.price;
            // gunName holds the instantiated gun's name, which is the same string ShopItemManager
            // checks in ownedPrimary.
            PlayerData.ownedPrimary.Add(this.gunName);

            // Record Flurry Event
            SplashScreen._flurryAgent.logEvent("Player Buy " + this.gunName);

            // Buy does not save. The cash and ownership changes reach storage through the Save
            // call in Equip.
            Equip();
        }
        else
        {
            this.shopManager.ShowNotEnoughBP();
        }
    }

    private void Equip()
    {
        if (SplashScreen._flurryAgent != null) SplashScreen._flurryAgent.logEvent("Player Equip " + this.gunName);
        // The object name has "(Clone)" stripped, so it matches what ShopItemManager compares
        // against PlayerData.primary.
        PlayerData.primary = this.gameObject.name;
        PlayerData.Save(null);
    }
}
