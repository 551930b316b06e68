/*
 * Builds the weapon and paint shop grids and handles drag input while they are shown. GameStart
 * must run first: it instantiates each gun twice on two display pods, makes a GunSlot tile for
 * each gun, makes each paint slot, lays them out in rows of three, and marks the saved choices.
 * Afterwards Update sends input to PaintShop or WeaponShop according to ShopManager's current
 * state. WeaponShop also shows the equipped gun's models every frame and sets tile alpha from
 * ShopManager's multiplier.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shop/Shop Item Manager")]
public class ShopItemManager : MonoBehaviour
{
    public Gun[] guns;
    public GunSlot gunSlot;
    public ClothSlot[] paintSlot;
    /// <summary>
    /// Vertical mouse travel in pixels since the button went down. It is reset to 0 on release.
    /// </summary>
    public float dragSize = 0f;
    private Transform gunPodR;
    private Transform gunPodL;
    private int i = 0;
    private ShopManager shopManager;
    private int index = 0;
    private ArrayList gunIcons;
    private float clickSize;
    private float dragStart;
    private int indexStart;
    private Material mat;
    /// <summary>
    /// The three-argument Color constructor sets alpha to 1. The tint values are scaled down before
    /// use.
    /// </summary>
    private Color equippedColor = new Color(200, 200, 200);
    private Color unEquippedColor = new Color(100, 100, 100);


    public virtual void Awake()
    {
        shopManager = (ShopManager)this.GetComponent(typeof(ShopManager));
    }

    public virtual void GameStart()
    {
        this.gunPodL = GameObject.Find("GunPodL").transform;
        this.gunPodR = GameObject.Find("GunPodR").transform;
        GunSlot g = null;
        Gun g2 = null;
        this.gunIcons = new ArrayList();
        this.i = 0;

        while (i < this.guns.Length)
        {
            // This left-pod copy is only reachable through the slot's gun2.
            g2 = (Gun)GameObject.Instantiate(this.guns[i]);
            g2.transform.parent = this.gunPodL;
            g2.transform.localPosition = Vector3.zero;
            g2.transform.localEulerAngles = Vector3.zero;
            g2.gameObject.SetActive(false);
            g2.transform.localScale = Vector3.one * 0.6f;

            // The array entry is replaced by the right-pod instance, so later code reads the scene
            // copy and not the prefab.
            this.guns[i] = (Gun)GameObject.Instantiate(this.guns[i]);
            this.guns[i].transform.parent = this.gunPodR;
            this.guns[i].transform.localPosition = Vector3.zero;
            this.guns[i].transform.localEulerAngles = Vector3.zero;
            this.guns[i].gameObject.SetActive(false);
            this.guns[i].transform.localScale = Vector3.one * 0.6f;

            g = (GunSlot)GameObject.Instantiate(this.gunSlot);
            // Instantiate adds "(Clone)". Removing it lets the tile name match the saved
            // PlayerData.primary.
            g.gameObject.name = this.guns[i].name.Replace("(Clone)", string.Empty);
            g.transform.parent = shopManager.weaponGroup.transform;

            this.mat = this.guns[i].image;
            // The image material is the gun's own and is shared. Only index 0 starts opaque, so
            // the other tiles ignore clicks until WeaponShop resets the alpha.
            float newAlpha = i != 0 ? 0.25f : 1; // first gun is avail only
            Color color = this.mat.color;
            color.a = newAlpha;
            this.mat.color = color;
            // A free gun counts as owned. Its label is hidden, so a click offers Equip.
            if (PlayerData.ownedPrimary.Contains(this.guns[i].name) || guns[i].price == 0) g.priceText.gameObject.SetActive(false);
            g.gun1 = this.guns[i].gameObject;
            g.gun2 = g2.gameObject;
            g.price = this.guns[i].price;
            g.gunName = this.guns[i].name;
            g.priceText.text = "BUY FOR\n" + this.guns[i].price + "CR";
            g.transform.renderer.material = this.mat;
            float valToSet = 0.15f;

            Vector3 newVec3 = g.transform.localScale;
            newVec3.x = valToSet;
            g.transform.localScale = newVec3;

            valToSet = 0.25f;
            newVec3 = g.transform.localScale;
            newVec3.y = valToSet;
            g.transform.localScale = newVec3;

            // The three columns sit at x 0.765, 0.439 and 0.113. For example, i = 4 gives 0.765 −
            // 0.326 = 0.439.
            valToSet = 0.765f - (i % 3) * 0.326f;
            newVec3 = g.transform.localPosition;
            newVec3.x = valToSet;
            g.transform.localPosition = newVec3;

            valToSet = 0;
            newVec3 = g.transform.localPosition;
            newVec3.z = valToSet;
            g.transform.localPosition = newVec3;
            // Rows are 0.26, 0.04 and −0.2 for the first nine guns. A tenth and later gun keeps
            // the prefab's y.
            if (this.i < 3)
            {
                valToSet = 0.26f;
                newVec3 = g.transform.localPosition;
                newVec3.y = valToSet;
                g.transform.localPosition = newVec3;
            }
            else if (this.i < 6)
            {
                valToSet = 0.04f;
                newVec3 = g.transform.localPosition;
                newVec3.y = valToSet;
                g.transform.localPosition = newVec3;
            }
            else if (this.i < 9)
            {
                valToSet = -0.2f;
                newVec3 = g.transform.localPosition;
                newVec3.y = valToSet;
                g.transform.localPosition = newVec3;
            }
            g.transform.localEulerAngles = Vector3.zero;
            this.gunIcons.Add(g);

            // equippedColor * 0.02 gives (4,4,4,0.02). WeaponShop replaces the alpha each frame.
            if (g.gameObject.name == PlayerData.primary)
            {
                (this.gunIcons[i] as GunSlot).renderer.material.color = equippedColor * 0.02f;
                (this.gunIcons[i] as GunSlot).gun1.SetActive(true);
                (this.gunIcons[i] as GunSlot).gun2.SetActive(true);
            }
            i++;
        }
        this.i = 0;

        while (i < this.paintSlot.Length)
        {
            this.paintSlot[i] = (ClothSlot)GameObject.Instantiate(this.paintSlot[i]);
            this.paintSlot[i].transform.parent = shopManager.paintGroup.transform;

            float valToSet = 0.125f;

            Vector3 newVec3 = this.paintSlot[i].transform.localScale;
            newVec3.x = valToSet;
            this.paintSlot[i].transform.localScale = newVec3;

            valToSet = 0.225f;
            newVec3 = this.paintSlot[i].transform.localScale;
            newVec3.y = valToSet;
            this.paintSlot[i].transform.localScale = newVec3;

            // The columns are at x −1.2, −0.95 and −0.7. The first three slots sit at y 0.225 and
            // all later slots at y 0.
            valToSet = (i % 3) * 0.25f - 1.2f;
            newVec3 = this.paintSlot[i].transform.localPosition;
            newVec3.x = valToSet;
            this.paintSlot[i].transform.localPosition = newVec3;
            valToSet = i >= 3 ? 0 : 0.225f;
            newVec3 = this.paintSlot[i].transform.localPosition;
            newVec3.y = valToSet;
            this.paintSlot[i].transform.localPosition = newVec3;
            valToSet = 0;
            newVec3 = this.paintSlot[i].transform.localPosition;
            newVec3.z = valToSet;
            this.paintSlot[i].transform.localPosition = newVec3;
            this.paintSlot[i].transform.localEulerAngles = Vector3.zero;
            // Clicking the saved slot applies its texture at startup, as long as the slot is
            // opaque.
            if (this.paintSlot[i].gameObject.name == PlayerData.skin) this.paintSlot[i].Clicked();

            i++;
        }
        // Runs only after both grids are built.
        shopManager.DisableGroups();
    }

    public virtual void PaintShop()
    {
        // Integer division. With 7 slots, 360/7 gives 51 pixels per step.
        this.clickSize = 360 / this.paintSlot.Length;
        // Input is ignored until the shop has fully faded in (multiplier ≥ 1).
        if (shopManager.multiplier < 1)
        {
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                this.dragStart = Input.mousePosition.y;
                this.indexStart = this.index;
            }
            if (Input.GetMouseButton(0)) this.dragSize = Input.mousePosition.y - this.dragStart;
            if (Input.GetMouseButtonUp(0))
            {
                // Dragging up lowers the index. For example, with 6 slots (step 60), a 130-pixel
                // drag rounds to 2, and index 0 becomes −2, then wraps to 4.
                this.index -= Mathf.RoundToInt(dragSize / this.clickSize);
                while (this.index < 0) this.index += this.paintSlot.Length;
                this.index = this.index % this.paintSlot.Length;
                this.dragSize = 0;
            }
        }
    }

    public virtual void WeaponShop()
    {
        this.clickSize = 360 / this.guns.Length;
        if (shopManager.multiplier < 1)
        {
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {

                this.dragStart = Input.mousePosition.y;
                this.indexStart = this.index;
            }
            if (Input.GetMouseButton(0)) this.dragSize = Input.mousePosition.y - this.dragStart;
            if (Input.GetMouseButtonUp(0))
            {
                this.index -= Mathf.RoundToInt(dragSize / this.clickSize);
                while (this.index < 0) this.index += this.gunIcons.Count;
                this.index = this.index % this.gunIcons.Count;
                this.dragSize = 0;
            }
        }
        // Assumes gunIcons has one entry per gun, which GameStart guarantees.
        this.i = 0;
        while (this.i < this.guns.Length)
        {
            if ((this.gunIcons[i] as GunSlot).gameObject.name == PlayerData.primary)
            {
                (this.gunIcons[i] as GunSlot).renderer.material.color = this.equippedColor * 0.02f;
                (this.gunIcons[i] as GunSlot).gun1.SetActive(true);
                (this.gunIcons[i] as GunSlot).gun2.SetActive(true);
            }
            else
            {
                (this.gunIcons[i] as GunSlot).renderer.material.color = this.unEquippedColor * 0.01f;
                (this.gunIcons[i] as GunSlot).gun1.SetActive(false);
                (this.gunIcons[i] as GunSlot).gun2.SetActive(false);
            }
            // Tiles and price labels fade with the shop. They become clickable once the multiplier
            // reaches 1.
            float newAlpha = 1 * shopManager.multiplier;
            Color color = (this.gunIcons[i] as GunSlot).renderer.material.color;
            color.a = newAlpha;
            (this.gunIcons[i] as GunSlot).renderer.material.color = color;
            newAlpha = 1 * shopManager.multiplier;
            color = (this.gunIcons[i] as GunSlot).priceText.renderer.material.color;
            color.a = newAlpha;
            (this.gunIcons[i] as GunSlot).priceText.renderer.material.color = color;
            i++;
        }
    }

    public virtual void Update()
    {
        // Both checks read the same state, so at most one handler runs per frame.
        if (shopManager.shopState == State.paint) PaintShop();
        if (shopManager.shopState == State.weapon) WeaponShop();
    }
}
