/*
 * Keeps a vending machine prop's visuals current. On one tick in twelve, staggered per object, and
 * only while the handle still refers to a live vending machine, it sets each recipe button's owner
 * recipe to None. It then refreshes item sockets and parts through the shared visualisation
 * update.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using Unity.Mathematics;
using TMPro;

public class VendingMachineBehaviour : PropBehaviour, IAmMovable, TooltipProvider {


    public RecipeSelector[] recipeButtons;

    public VendingMachineBehaviour() : base(PropPrototypeId.VendingMachine) {}

    public override unsafe void Update() {
        var tickrate = 12ul;
        if ((ulong)gameObject.GetInstanceID()%tickrate != SystemHolder.instance.world.data.currentTick%tickrate) {
            return;
        }

        var world = SystemHolder.instance.world;
        var prop = world.tryGet(propHandle, PropPrototypeId.VendingMachine);
        if (prop == null) {
            return;
        }

        foreach (var recipeButton in recipeButtons) {
            // Every button is set to None on each run, so no button keeps an owner recipe between
            // runs.
            recipeButton.setOwnerRecipe(InventoryItemPrototypeId.None);
        }
        updateVisualisation();
    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
