using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interface for an interactable object.
/// </summary>
public interface IInteractable {
    /// <summary>
    /// Retrieves the primary action text, and if it's enabled.
    /// </summary>
    /// <param name="text">The text to show.</param>
    /// <param name="actionEnabled">Action is enabled.</param>
    void GetPrimaryVerb(out String text, out bool actionEnabled);

    /// <summary>
    /// Checks if the object can be interacted with.
    /// </summary>
    /// <param name="interactionMode">The mode the interaction comes in.</param>
    /// <returns>If the object is interactable or not.</returns>
    bool IsInteractable(InteractionMode interactionMode);

    /// <summary>
    /// Tries to interact with the object.
    /// </summary>
    /// <param name="interactionMode">The mode the interaction comes in.</param>
    void Interact(InteractionMode interactionMode);

    /// <summary>
    /// Gets the GameObject associated with the object.
    /// Used to get the transform in case you want it.
    /// </summary>
    /// <returns>The GameObject.</returns>
    GameObject GetGameObject();
}

/// <summary>
/// Various utilities.
/// </summary>
public static class Utils {
    /// <summary>
    /// Represents the result of a cast for a place to attach to.
    /// </summary>
    public class PlacementInfo {
        /// <summary>
        /// Whether this was successful or not.
        /// </summary>
        public bool valid;

        /// <summary>
        /// The normal vector to turn the object to.
        /// </summary>
        public Vector3 normal;

        /// <summary>
        /// The position on the target to go to.
        /// </summary>
        public Vector3 position;

        /// <summary>
        /// The attach types supported.
        /// </summary>
        public PlacementTargetProvider.PlacementTypes placeTypes;
    }

    /// <summary>
    /// Used when it is impossible for something to return out.
    /// </summary>
    public static Vector3 INVALID_VECTOR3 = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

    public static Vector3 alignObjectToSurface(Vector3 surfaceNormal) {
        var q = Quaternion.LookRotation(surfaceNormal, new Vector3(0, 1, 0));
        // LookRotation points local Z along the normal. The extra 90 degrees about X turns local Y
        // onto the normal, so the object's up faces out of the surface.
        q = q * Quaternion.Euler(90, 0, 0);
        return q.eulerAngles;
    }

    /// <summary>
    /// Gets the PropBehaviour that this transform is either attached to OR is a child of.
    /// </summary>
    /// <param name="obj">The transform.</param>
    /// <returns>The PropBehaviour or null if not found.</returns>
    public static PropBehaviour getPropBehaviour(Transform obj) {
        var res = obj.GetComponent<PropBehaviour>();
        if (res != null) return res;

        // Walks up one parent per call until a PropBehaviour is found or the root is passed.
        if (obj.parent == null) return null;
        return Utils.getPropBehaviour(obj.parent);
    }

    /// <summary>
    /// Gets the PropBehaviour with a clarified type that this transform is either attached to OR is a child of.
    /// </summary>
    /// <param name="obj">The transform.</param>
    /// <returns>The PropBehaviour or null if not found.</returns>
    /// <typeparam name="T">The Component type to check for in the PropBehaviour.</typeparam>
    public static T getPropBehaviour<T>(Transform obj) where T : class {
        var res = Utils.getPropBehaviour(obj);

        if (res == null) return null;
        // The found PropBehaviour is returned only if it is also a T, otherwise null.
        var castRes = res as T;
        if (castRes != null) {
            return castRes;
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Gets all components assignable to T in the hierarchy of gameObject (with a fixed order) including disabled components.
    /// </summary>
    /// <typeparam name="T">The type to filter on.</typeparam>
    /// <param name="obj">The object to search in. Can be a prefab.</param>
    /// <returns>A list of components that match T.</returns>
    public static List<T> getComponentsInChildrenFixedOrderIncludingDisabled<T>(GameObject obj) where T : class {
        var results = new List<T>();
        process(obj);

        // Depth-first with each object's own components before its children, in sibling order.
        // Going through transform children reaches inactive objects as well.
        void process(GameObject current) {
            foreach (var res in current.GetComponents<T>()) {
                results.Add(res);
            }

            for (int i = 0; i < current.transform.childCount; i++) {
                process(current.transform.GetChild(i).gameObject);
            }
        }

        return results;
    }

    /// <summary>
    /// Checks if there is something right under the cursor.
    /// </summary>
    /// <returns>The PropBehaviour under the cursor, or null.</returns>
    /// <param name="maxDist">Max distance to seek.</param>
    public static PropBehaviour CheckPropUnderCursor(float maxDist) {
        FirstPersonController player = SystemHolder.instance.playerObject;
        // Only the first stored hit is examined, so a prop behind another collider is not
        // returned.
        if (player.raycastHitsCount == 0) {
            return null;
        }
        RaycastHit ray = player.raycastHits[0];
        if (ray.distance > maxDist) {
            return null;
        }

        PropBehaviour pb = getPropBehaviour(ray.transform);

        return pb;
    }

    /// <summary>
    /// Checks for a Placement Target to see if an object can be attached.
    /// </summary>
    /// <param name="maxDist">The max distance to seek for.</param>
    public static PlacementInfo GetAttachSurfaceAtCursor(float maxDist) {
        FirstPersonController player = SystemHolder.instance.playerObject;
        PlacementInfo res = new PlacementInfo();

        //Find the first matching hit
        int foundIndex = -1;
        // Hits are scanned in stored order, and the first one with a PlacementTargetProvider wins
        // even if it is farther than maxDist.
        for (int i = 0; i < player.raycastHitsCount; i++) {
            if (player.raycastHits[i].collider.GetComponent<PlacementTargetProvider>() != null) {
                foundIndex = i;
                break;
            }
        }

        // The default PlacementInfo has valid false and zero vectors, so callers must check valid.
        if (foundIndex == -1) return res;

        RaycastHit ray = player.raycastHits[foundIndex];
        if (ray.distance > maxDist) {
            // A target beyond maxDist is rejected, and no nearer hit further down the list is
            // tried.
            return res;
        }

        PlacementTargetProvider ptp = ray.collider.GetComponent<PlacementTargetProvider>();
        if (ptp == null) return res;

        res.normal = ptp.GetPlacementNormal(ray.normal);
        res.position = ptp.GetPlacementPosition(ray.point);
        res.valid = true;
        res.placeTypes = ptp.AllowedPlacementTypes;

        return res;
    }

    /// <summary>
    /// Converts seconds to a condensed time format.
    /// </summary>
    /// <param name="seconds">Seconds to convert.</param>
    /// <returns>The converted format.</returns>
    public static string formatSecondsAsTime(double seconds) {
        var res = "";

        var secondsLeft = seconds;
        // Years are 365 days with no leap days. Each unit is floored and subtracted before the
        // next one. For example, 90061 gives "1d 1h 1m 1s".
        if (secondsLeft >= 31536000) {
            var years = Math.Floor(secondsLeft / 31536000);
            secondsLeft -= years * 60 * 60 * 24 * 365;
            res += string.Format("{0}y ", years);
        }
        if (secondsLeft >= 86400) {
            var days = Math.Floor(secondsLeft / 86400);
            secondsLeft -= days * 60 * 60 * 24;
            res += string.Format("{0}d ", days);
        }
        if (secondsLeft >= 3600) {
            var hours = Math.Floor(secondsLeft / 3600);
            secondsLeft -= hours * 60 * 60;
            res += string.Format("{0}h ", hours);
        }
        if (secondsLeft >= 60) {
            var minutes = Math.Floor(secondsLeft / 60);
            secondsLeft -= minutes * 60;
            res += string.Format("{0}m ", minutes);
        }
        // Seconds are always appended, and zero units above them are skipped. So 3600 gives "1h
        // 0s", and fractions are dropped, so 59.9 gives "59s".
        res += string.Format("{0}s", Math.Floor(secondsLeft));

        return res;
    }
}
