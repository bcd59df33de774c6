/*
 * Each frame places this object at an offset from the target and either aims it at the target or
 * copies the target's rotation.
 */
using UnityEngine;

[System.Serializable]
public class TransformFollower : MonoBehaviour {

    [SerializeField] private Transform target;

    [SerializeField] private Vector3 offsetPosition = new Vector3(0f, 16, -1);
    [SerializeField] private Space offsetPositionSpace = Space.Self;

    [SerializeField] private bool lookAt = true;

    private void Update() {
        Refresh();
    }

    public void Refresh() {
        if (target == null)
        {
            Debug.LogWarning("Missing target ref !", this);
            return;
        }
        
        if (offsetPositionSpace == Space.Self)
        {
            // Self space applies the target's rotation and scale, so the default (0,16,-1) sits
            // above and behind it.
            transform.position = target.TransformPoint(offsetPosition);
        }
        else
        {
            transform.position = target.position + offsetPosition;
        }
        if (lookAt)
        {
            transform.LookAt(target);
        }
        else
        {
            transform.rotation = target.rotation;
        }
    }
}
