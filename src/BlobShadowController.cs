/*
 * Each frame, places this object at a fixed height above its parent, pointing straight down and
 * turned to follow the parent's forward.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour
{
    Transform mTransform;
    void Start()
    {
        mTransform = transform;
    }

    void Update()
    {
        mTransform.position = mTransform.parent.position + Vector3.up * 8.246965f;
        mTransform.rotation = Quaternion.LookRotation(-Vector3.up, mTransform.parent.forward);
    }
}
