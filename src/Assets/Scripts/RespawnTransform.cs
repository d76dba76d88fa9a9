/*
 * A component with no members, so it only exists as something attachable.
 */
using UnityEngine;

public class RespawnTransform : MonoBehaviour
{

}
