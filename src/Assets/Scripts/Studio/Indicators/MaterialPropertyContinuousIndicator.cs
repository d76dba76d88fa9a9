using UnityEngine;

/// <summary>
/// Manage a float property on a renderer's material.
/// We use this to e.g. move the signal on the UI's progress bar
/// Much more efficient than playing a tween.
/// </summary>
public class MaterialPropertyContinuousIndicator : BaseContinuousIndicator {
    public string propertyName;
    protected float progress;
    protected float lastProgress;
    public bool hardRewind;

    public override void SetState(float newState) {
        base.SetState(newState);
        if (hardRewind) {
            if (progress > newState) {
                // With hardRewind on, a drop below the current progress jumps straight down
                // instead of easing.
                progress = lastProgress = state;
            }
        }
    }

    private void Update() {
        // Each frame progress covers a deltaTime share of the remaining gap. At 60 fps, going from
        // 0 to 1 gives about 0.017 after one frame, so it eases in and never quite arrives.
        progress = Mathf.Lerp(lastProgress, state, Time.deltaTime);
        lastProgress = progress;
        MaterialPropertyBlock matpb = new MaterialPropertyBlock();
        matpb.SetFloat(propertyName, progress);
        GetComponent<MeshRenderer>().SetPropertyBlock(matpb);
    }
}
