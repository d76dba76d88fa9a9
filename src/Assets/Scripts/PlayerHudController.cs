/*
 * On wake, caches the root visual element of the UIDocument on a ScreenUIHolder found in the
 * scene.
 */
using nickmaltbie.OpenKCC.Demo;
using UnityEngine;
using UnityEngine.UIElements;

public class PlayerHudController : MonoBehaviour
{
    public VisualElement rootVisualElement;


    void Awake()
    {
        UIDocument uiDocument = FindObjectOfType<ScreenUIHolder>().GetComponent<UIDocument>();
        rootVisualElement = uiDocument.rootVisualElement;
    }
}
