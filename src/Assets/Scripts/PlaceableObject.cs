/*
 * Inspector data for a placeable object: the surface types it needs, its display name and whether
 * it has been placed.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlaceableObject : MonoBehaviour
{
    public PlacementTargetProvider.PlacementTypes placedOn;
    public string placeableName = "default object";

    List<PlaceableObject> currentlyCollidingWith;

    public bool isPlaced = false;
}
