using UnityEngine;

public class BlobShadowController : MonoBehaviour
{
    Transform mTranform;
    void Start()
    {
        mTranform = transform;
    }

    void Update()
    {
        // Stays a fixed height above the parent, whatever the parent's tilt.
        mTranform.position = mTranform.parent.position + Vector3.up * 8.246965f;
        // Faces straight down and turns with the parent's heading.
        mTranform.rotation = Quaternion.LookRotation(-Vector3.up, mTranform.parent.forward);
    }
}
