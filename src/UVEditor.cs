using UnityEngine;

// simple script allows you to offset the mesh UVs


[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class UVEditor : MonoBehaviour
{

    public float uOffset;
    public float vOffset;

    [SerializeField]
    private bool updateEveryFrame;
    private Mesh mMesh;
    [SerializeField]
    private Vector2[] mOriginalUVs;

    /// <summary>
    /// The UVs are copied once, the first time, and kept serialized with the component, so offsets apply to the
    /// originals and never build up when Start runs again.
    /// </summary>
    void Start()
    {
        // sharedMesh is edited, in edit mode too, so every user of this mesh sees the offset.
        mMesh = GetComponent<MeshFilter>().sharedMesh;

        if (mOriginalUVs == null || mOriginalUVs.Length != mMesh.uv.Length)
        {
            mOriginalUVs = new Vector2[mMesh.uv.Length];
            for (int i = 0; i < mOriginalUVs.Length; i++)
            {
                mOriginalUVs[i] = new Vector2(mMesh.uv[i].x, mMesh.uv[i].y);
            }
        }

        // For example, a uOffset of 0.25 moves every UV 0.25 from its original position, however
        // often this runs.
        OffsetUVs(this.uOffset, this.vOffset);

    }


    void Update()
    {
        if (updateEveryFrame)
        {
            OffsetUVs(this.uOffset, this.vOffset);
        }
    }

    void OffsetUVs(float u, float v)
    {
        Vector2[] uvs = new Vector2[mMesh.uv.Length];

        for (int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2(
                mOriginalUVs[i].x + u,
                mOriginalUVs[i].y + v
            );
        }

        mMesh.uv = uvs;
    }
}
