/*
 * Unity component tagging a door prefab with its allowed connection type.
 */
using UnityEngine;

public class LevelDoorPrefab : MonoBehaviour
{
    public LevelConnectionType allowedConnectionType;
}
