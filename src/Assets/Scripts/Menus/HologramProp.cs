/*
 * Shows a copy of a prop prefab under this object as a preview and recolours it. SpawnHologram
 * makes one copy at a time, DestroyHologram removes it so another can be spawned, and SetState
 * switches every material slot between correctMaterial and wrongMaterial.
 */
using System.Collections.Generic;
using UnityEngine;

public class HologramProp : MonoBehaviour {
    public GameObject lastHologram;
    public Material correctMaterial;
    public Material wrongMaterial;
    private MeshRenderer[] myRenderers;
    private bool state;

    public void SpawnHologram(PropPrototypeId id) {
        // A copy already exists, so nothing is loaded until DestroyHologram clears it.
        if (lastHologram != null) {
            return;
        }

        var holoPropPrefab = Resources.Load<GameObject>($"PropPrefabs/{id.ToString()}");
        var holder = new GameObject();
        // Instantiating under an inactive holder keeps the copy's scripts from waking before they
        // are stripped.
        holder.SetActive(false);
        var child = Instantiate(holoPropPrefab, holder.transform);
        foreach (var monoBeh in child.GetComponentsInChildren<MonoBehaviour>(true)) {
            DestroyImmediate(monoBeh); // gone before the copy joins an active parent
        }
        child.transform.SetParent(transform);
        Destroy(holder);
        lastHologram = child;
        lastHologram.transform.localPosition = Vector3.zero;
        lastHologram.transform.localRotation = Quaternion.identity;

        myRenderers = lastHologram.GetComponentsInChildren<MeshRenderer>();
        // state starts true to match the materials set just below, so a later SetState(true) does
        // nothing.
        state = true;
        UpdateMaterials(true);
        foreach (var col in child.GetComponentsInChildren<Collider>()) {
            Destroy(col);
        }
    }

    public void DestroyHologram() {
        if (lastHologram == null) {
            return;
        }

        Destroy(lastHologram);
        lastHologram = null;
    }

    public void SetState(bool newState) {
        if (newState == state) {
            return;
        }

        state = newState;
        UpdateMaterials(state);
    }

    private void UpdateMaterials(bool greenState) {
        foreach (var myRenderer in myRenderers) {
            var matList = new List<Material>();
            myRenderer.GetMaterials(matList);
            for (int i = 0; i < matList.Count; i++) {
                // Every slot gets the same material, whatever it held before.
                matList[i] = greenState ? correctMaterial : wrongMaterial;
            }

            myRenderer.SetMaterials(matList);
        }
    }
}
