/*
 * Turns mouse and Escape input into game actions: clicking a tower opens its upgrade panel, a
 * building preview follows the cursor over tiles until it is placed, and a chosen spell is spawned
 * where the ground is clicked. Two fields hold the current mode, one for building and one for
 * casting a spell. prepareBuildingPreview and prepareSpell switch between these modes, and Escape
 * cancels both. Placing a tower or casting a spell deducts coins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    public Material previewMaterial;
    public Material previewBlockedMaterial;

    /// <summary>
    /// This is the live preview instance in the scene, not the asset. originalMaterials keeps its
    /// real materials so they can be put back once it is placed.
    /// </summary>
    GameObject buildingPrefab;
    Material[] originalMaterials;

    /// <summary>
    /// This holds the prefab asset itself; no spell instance exists until the player clicks.
    /// </summary>
    GameObject spellPrefab;

    void Awake()
    {
        if (BattleData.mapPrefab != null)
            Instantiate(BattleData.mapPrefab, Vector3.zero, Quaternion.identity);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape only toggles the back-to-menu panel when no mode is active; otherwise it just
            // cancels the current building or spell mode.
            if (spellPrefab == null && buildingPrefab == null)
                HUD.instance.backToMenuPanel.SetActive(!HUD.instance.backToMenuPanel.activeInHierarchy);
            spellPrefab = null;

            if (buildingPrefab != null)
            {
                Destroy(buildingPrefab);
            }

            HUD.instance.Invoke("hideMessageSystem", 0);
        }

        // With no preview active, a click on a tile that holds a tower opens its upgrade panel.
        // Any other click that is not over UI closes the panel.
        if (buildingPrefab == null)
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity,
                LayerMask.GetMask("Surface")))
            {
                if (hit.transform.GetComponent<Tile>() != null)
                {
                    if (Input.GetKeyDown(KeyCode.Mouse0))
                    {
                        if (!EventSystem.current.IsPointerOverGameObject() && hit.transform.GetComponent<Tile>().tower != null)
                        {
                            HUD.instance.showUpgradePanel(hit.transform.GetComponent<Tile>().tower);
                        }
                        else if(!EventSystem.current.IsPointerOverGameObject())
                            HUD.instance.hideUpgradePanel();
                    }
                }
                else if (Input.GetKeyDown(KeyCode.Mouse0) && !EventSystem.current.IsPointerOverGameObject())
                    HUD.instance.hideUpgradePanel();
            }
            else if (Input.GetKeyDown(KeyCode.Mouse0) && !EventSystem.current.IsPointerOverGameObject())
                HUD.instance.hideUpgradePanel();

            // Without a spell chosen there is nothing left to do this frame.
            if (spellPrefab == null)
                return;
        }

        if (spellPrefab != null) // If a spell was chosen, instantiate it when the cursor is over the ground
        {
            RaycastHit hit;
            if (Input.GetKeyDown(KeyCode.Mouse0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, LayerMask.GetMask("Ground", "Surface")))
            {
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    // The spell spawns 3 units up, above the clicked x and z, with a random
                    // orientation and spin.
                    var spell = Instantiate(spellPrefab, new Vector3(hit.point.x, 3, hit.point.z),
                        Quaternion.Euler(Random.value * 360, Random.value * 360, Random.value * 360));

                    spell.GetComponent<Rigidbody>().angularVelocity = new Vector3(
                        Random.value * 5f,
                        Random.value * 5f,
                        Random.value * 5f);

                    // The price is read from the prefab. Clearing spellPrefab afterwards ends the
                    // mode, so each choice gives exactly one cast.
                    Coins.coins -= spellPrefab.GetComponent<Spell>().price;

                    spellPrefab = null;
                    HUD.instance.Invoke("hideMessageSystem", 0);
                }
            }
        }
        else
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, LayerMask.GetMask("Surface")) && hit.transform.GetComponent<Tile>() != null)
            {
                if (!EventSystem.current.IsPointerOverGameObject())
                {
                    // The preview snaps to the centre of the tile, raised by 0.05, rather than
                    // following the exact cursor point.
                    Vector3 pos = hit.transform.position;
                    pos.y += 0.05f;
                    buildingPrefab.transform.position = pos;

                    // A tile can be built on only when it is empty and the coins cover the cost.
                    // The preview uses the normal material in that case and the blocked material
                    // otherwise.
                    if (hit.transform.GetComponent<Tile>().tower == null &&
                        Coins.coins >= buildingPrefab.GetComponent<Tower>().buildingCost)
                    {
                        if (Input.GetKeyDown(KeyCode.Mouse0))
                        {
                            // The preview object itself becomes the placed tower, so its real
                            // materials are restored before the tile records it.
                            buildingPrefab.GetComponent<MeshRenderer>().sharedMaterials = originalMaterials;
                            hit.transform.GetComponent<Tile>().tower = buildingPrefab.GetComponent<Tower>();
                            hit.transform.GetComponent<Tile>().hideTrees();

                            buildingPrefab.GetComponent<Tower>().Placed();

                            Coins.coins -= buildingPrefab.GetComponent<Tower>().buildingCost;

                            // Clearing the reference ends placement mode, so a later Escape no
                            // longer destroys the placed tower.
                            buildingPrefab = null;
                            originalMaterials = null;

                            SoundManager.Play("Building", hit.point, 0.6f, 20);
                        }
                        else
                            setPreviewMaterial(previewMaterial);
                    }
                    else
                    {
                        setPreviewMaterial(previewBlockedMaterial);
                        if (Input.GetKeyDown(KeyCode.Mouse0))
                        {
                            // The occupied-tile check runs first, so a tile that is taken reports
                            // that even when coins are also short.
                            if (hit.transform.GetComponent<Tile>().tower != null)
                            {
                                HUD.instance.showMessage("There is already a tower at this place!", 2);
                            }
                            else if (Coins.coins < buildingPrefab.GetComponent<Tower>().buildingCost)
                            {
                                HUD.instance.showMessage("You don't have enough coins to build this!", 2);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every material slot gets the same material, so a mesh with three slots ends up with three
    /// copies of it and is tinted entirely.
    /// </summary>
    void setPreviewMaterial(Material mat)
    {
        Material[] mats = new Material[buildingPrefab.GetComponent<MeshRenderer>().sharedMaterials.Length];
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i] = mat;
        }
        buildingPrefab.GetComponent<MeshRenderer>().sharedMaterials = mats;
    }

    /// <summary>
    /// Any existing preview is destroyed and spell mode is cleared first, so only one mode is ever
    /// active.
    /// </summary>
    public void prepareBuildingPreview(GameObject prefab)
    {
        if (buildingPrefab != null)
        {
            Destroy(buildingPrefab);
        }
        spellPrefab = null;

        buildingPrefab = Instantiate(prefab);
        originalMaterials = buildingPrefab.GetComponent<Renderer>().sharedMaterials;
        var mats = new Material[originalMaterials.Length];
        for (int i = 0; i < mats.Length; i++)
            mats[i] = previewMaterial;

        buildingPrefab.GetComponent<Renderer>().sharedMaterials = mats;
    }

    /// <summary>
    /// This cancels any building preview; the spell only gets an instance on the next valid click.
    /// </summary>
    public void prepareSpell(GameObject prefab)
    {
        if (buildingPrefab != null)
        {
            Destroy(buildingPrefab);
        }

        spellPrefab = prefab;
    }
}
