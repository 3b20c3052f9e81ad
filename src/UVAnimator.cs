/*
 * Scrolls a mesh's texture every frame by adding USpeed and VSpeed, multiplied by the frame time,
 * to each UV.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class UVAnimator : MonoBehaviour
{

    [SerializeField]
    private float USpeed;
    [SerializeField]
    private float VSpeed;

    private Mesh mMesh;

    void Start()
    {
        // This is the shared mesh, so the scrolling shows on every renderer that uses the same
        // mesh asset.
        mMesh = GetComponent<MeshFilter>().sharedMesh;
    }

    void Update()
    {
        ShiftUVs();
    }

    private void ShiftUVs()
    {
        Vector2[] uv = mMesh.uv;
        Vector2[] shiftedUVs = new Vector2[uv.Length];

        for (int i = 0; i < uv.Length; i++)
        {
            // The offsets add up over time, so after 10 seconds at a USpeed of 0.5, each U value
            // has moved by 5.
            shiftedUVs[i] = new Vector2(uv[i].x + USpeed * Time.deltaTime, uv[i].y + VSpeed * Time.deltaTime);
        }

        mMesh.uv = shiftedUVs;
    }
}
