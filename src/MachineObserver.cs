using UnityEngine;

/// <summary>
/// Told by a machine when it reaches the end of its route.
/// </summary>
public interface MachineObserver {
    void OnMachineArriveEndPoint(GameObject go);
}
