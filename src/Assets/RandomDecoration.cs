/*
 * Shows one randomly chosen child and deactivates every other child.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomDecoration : MonoBehaviour
{
    public void MakeRandomSelection()
    {
        int count = transform.childCount;
        // Integer Range excludes its maximum, so pick is 0 to count-1; with no children the loop
        // is skipped.
        int pick = Random.Range(0, count);
        for (int i = 0; i < count; i++)
        {
            transform.GetChild(i).gameObject.SetActive(i == pick);
        }
    }
}
