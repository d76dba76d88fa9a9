/*
 * Test MonoBehaviour that logs whether the global world exists, can seed the inventory with fixed
 * amounts, and puts placeholder text on the GameHud. Each frame it maps keys to inventory changes
 * and HUD calls. Start and Update both reach the world through SystemHolder.instance and find the
 * HUD with FindFirstObjectByType.
 */
using UnityEngine;

public class TestHud : MonoBehaviour
{
    /// <summary>
    /// When set in the inspector, Start adds the fixed item amounts below to the inventory.
    /// </summary>
    public bool debugItems = false;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        if(SystemHolder.instance.world != null)
        {
            Debug.Log("Tester found World");
        }
        // adjustCount adds to what is already held, so these amounts stack on any existing counts;
        // the block is skipped when no world exists.
        if(this.debugItems && SystemHolder.instance.world != null)
        {
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, 3);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, 9999);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.OverrideModule, 7);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.HackSpike, 9999);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.PowerCell,86);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.Platform,3234);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.PlasmaCell,34);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.DisintegratorCharge,1);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.LightUnit,8876);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.Congealer,543);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.Cauldron,12);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.BioVat,154);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.Loom,41);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.NanitePress,811);
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.GreenSlate,1);

        }
        // Runs whether or not debugItems is set, and looks up the GameHud again for each call.
        FindFirstObjectByType<GameHud>().SetLocation("Location Name");
        FindFirstObjectByType<GameHud>().SetSubLocation("Sublocation/Deck");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            Debug.Log("Up");
            // Keypad plus and minus change power cells by one; unlike Start, Update does not check
            // that the world exists.
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.PowerCell, 1);
        }
        if(Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            Debug.Log("Down");
            SystemHolder.instance.world.data.inventory.adjustCount(InventoryItemPrototypeId.PowerCell, -1);
        }
        if(Input.GetKeyDown(KeyCode.PageDown)) 
        { 
            // Shows the current counter and then increments it, so presses show Sector 1, Sector 2
            // and so on; PageUp does the same with the deck label.
            FindFirstObjectByType<GameHud>().SetLocation("Sector " + sector);
            sector++;
        }
        if (Input.GetKeyDown(KeyCode.PageUp))
        {
            FindFirstObjectByType<GameHud>().SetSubLocation("Deck " + deck);
            deck++;
        }
        if (Input.GetKeyDown(KeyCode.Home))
        {
            FindFirstObjectByType<GameHud>().ToggleInventoryNames();
        }
        if (Input.GetKeyDown(KeyCode.End)) 
        {
            // End and Delete call the same toggle, with false and true respectively.
            FindFirstObjectByType<GameHud>().ToggleQuestList(false);
        }
        if (Input.GetKeyDown(KeyCode.Delete))
        {
            FindFirstObjectByType<GameHud>().ToggleQuestList(true);
        }
        if(Input.GetKeyDown(KeyCode.I))
        {
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.Scrap, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.OverrideModule, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.HackSpike, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.PowerCell, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.Platform, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.PlasmaCell, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.DisintegratorCharge, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.LightUnit, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.Congealer, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.Cauldron, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.BioVat, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.Loom, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.NanitePress, 9999);
            SystemHolder.instance.world.data.inventory.setCount(InventoryItemPrototypeId.GreenSlate, 9999);
        }
    }
    /// <summary>
    /// Counters for the PageDown and PageUp labels, both starting at 1.
    /// </summary>
    int deck = 1;
    int sector = 1;
}
