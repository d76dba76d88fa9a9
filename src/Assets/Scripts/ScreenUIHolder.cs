/*
 * A component with no members; its UI usings go unused here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

public class ScreenUIHolder : MonoBehaviour
{
    
}
