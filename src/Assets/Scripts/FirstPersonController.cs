using System;
using System.Collections.Generic;
using UnityEngine;

/// The player: walks with W/A/S/D, looks with the mouse, and casts the ray that the interaction modes read.
public class FirstPersonController : MonoBehaviour
{
    public Camera characterCamera;
    public float walkSpeed = 5f;
    public float lookSensitivity = 2f;
    public float raycastDistance = 100f;
    public bool mouselookActive = true;
    public bool movementActive = true;

    // What is under the crosshair, nearest first; SystemHolder refreshes it every tick.
    public RaycastHit[] raycastHits = new RaycastHit[32];
    public int raycastHitsCount;

    static readonly Comparer<RaycastHit> byDistance = Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance));

    void Awake()
    {
        if (characterCamera == null)
        {
            characterCamera = GetComponentInChildren<Camera>();
        }
    }

    void Update()
    {
        if (mouselookActive)
        {
            // yaw turns the body, pitch tilts the camera
            transform.Rotate(new Vector3(0f, Input.GetAxis("Mouse X") * lookSensitivity, 0f));
            Vector3 euler = characterCamera.transform.localEulerAngles;
            // localEulerAngles reads 0..360, so 350 becomes -10 before clamping. ±89 keeps the
            // view from flipping over the top.
            float pitch = euler.x > 180f ? euler.x - 360f : euler.x;
            pitch = Math.Clamp(pitch - Input.GetAxis("Mouse Y") * lookSensitivity, -89f, 89f);
            characterCamera.transform.localEulerAngles = new Vector3(pitch, euler.y, euler.z);
        }
        if (movementActive)
        {
            Vector3 direction = Vector3.zero;
            if (Input.GetKey(KeyCode.W)) direction += new Vector3(0f, 0f, 1f);
            if (Input.GetKey(KeyCode.S)) direction -= new Vector3(0f, 0f, 1f);
            if (Input.GetKey(KeyCode.D)) direction += new Vector3(1f, 0f, 0f);
            if (Input.GetKey(KeyCode.A)) direction -= new Vector3(1f, 0f, 0f);
            if (direction != Vector3.zero)
            {
                // Only yaw is used, so looking up or down doesn't slow walking or lift it off the
                // ground.
                Quaternion yaw = Quaternion.Euler(0f, characterCamera.transform.eulerAngles.y, 0f);
                // normalized keeps a diagonal at walkSpeed instead of about 1.41 times it.
                transform.position += yaw * direction.normalized * (walkSpeed * Time.deltaTime);
            }
        }
    }

    public void updateRaycast()
    {
        Transform cameraTransform = characterCamera.transform;
        // RaycastNonAlloc fills at most 32 hits, in no set order. Any further hits are dropped,
        // and only the filled part is sorted.
        raycastHitsCount = Physics.RaycastNonAlloc(cameraTransform.position, cameraTransform.forward, raycastHits, raycastDistance);
        Array.Sort(raycastHits, 0, raycastHitsCount, byDistance);
    }

    // rotation is in euler angles as PlayerData saves it: x is the camera's pitch, y the body's yaw.
    public void teleport(Vector3 position, Vector3 rotation)
    {
        transform.position = position;
        // Pitch goes to the camera and yaw to the body, matching Update, so mouselook carries on
        // from the restored view.
        transform.eulerAngles = new Vector3(0f, rotation.y, 0f);
        characterCamera.transform.localEulerAngles = new Vector3(rotation.x, 0f, 0f);
    }
}
