using UnityEngine;

public static class Util {

    /// <summary>
    /// Seconds as "m:ss", dropping the fraction: 125.7 gives "2:05".
    /// </summary>
    public static string ConverToMinSec(float seconds) {
        int totalSeconds = (int)seconds;
        int min = totalSeconds / 60;
        int sec = totalSeconds % 60;
        return min + ":" + sec.ToString("00");
    }

    /// <summary>
    /// The first descendant of go (depth first, go itself excluded) with the tag, or null.
    /// </summary>
    public static GameObject GetChildGameObjectByTag(GameObject go, string tag) {
        foreach (Transform child in go.transform) {
            if (child.gameObject.tag == tag) {
                return child.gameObject;
            }
            GameObject found = GetChildGameObjectByTag(child.gameObject, tag);
            if (found != null) {
                return found;
            }
        }
        return null;
    }

    public static bool IsInLayer(GameObject go, LayerMask layerMask) {
        return (layerMask.value & (1 << go.layer)) != 0;
    }

    /// <summary>
    /// The position moved sideways by a random amount from -range to range.
    /// </summary>
    public static Vector3 GetXRandomPosition(Vector3 position, float range) {
        return new Vector3(position.x + Random.Range(-range, range), position.y, position.z);
    }

    /// <summary>
    /// True when the position is in front of the main camera and inside the centred part of its
    /// view that is viewRatio of the width and height: 0.9 leaves out a 5% border on each side.
    /// </summary>
    public static bool IsInMainCameraView(Vector3 position, float viewRatio) {
        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(position);
        float min = (1f - viewRatio) / 2f;
        float max = 1f - min;
        return viewportPoint.z > 0
            && viewportPoint.x >= min && viewportPoint.x <= max
            && viewportPoint.y >= min && viewportPoint.y <= max;
    }

    /// <summary>
    /// A rotation turned from the transform's toward the point by speed * deltaTime of the way.
    /// </summary>
    public static Quaternion SmoothlyLook(Transform fromTransform, Vector3 toPosition, float speed) {
        Vector3 direction = toPosition - fromTransform.position;
        // Already at the point: no direction to look in, so the rotation is kept.
        if (direction.magnitude <= 0f) {
            return fromTransform.rotation;
        }
        Quaternion lookRotation = Quaternion.LookRotation(direction);
        return Quaternion.Slerp(fromTransform.rotation, lookRotation, speed * Time.deltaTime);
    }

    /// <summary>
    /// A local rotation turned from the transform's toward the local euler angles by
    /// speed * deltaTime of the way.
    /// </summary>
    public static Quaternion LocalRotateSmoothly(Transform fromTransform, Vector3 toLocalEulerAngles, float speed) {
        return Quaternion.Slerp(fromTransform.localRotation, Quaternion.Euler(toLocalEulerAngles), speed * Time.deltaTime);
    }

    public static void ReverseArray(MachineWayPoint[] array) {
        System.Array.Reverse(array);
    }
}
