/*
 * Each camera pre-cull, saves the local rotation, calls the inherited Rotate, then passes the
 * saved rotation to ResetCameraLocal.
 */
using UnityEngine;

public class ExtendedViewFirstPersonGun : ExtendedView
{
    protected void OnPreCull()
    {
        Quaternion backupRotation;

        // Read before Rotate so the coroutine receives the prior value.
        backupRotation = this.transform.localRotation;
        this.Rotate(this.transform, 1f, new Vector3(), true);
        this.StartCoroutine(this.ResetCameraLocal(backupRotation, null));
    }
}
