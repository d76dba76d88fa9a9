using UnityEngine;

public class PipeConnectionInteraction : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
