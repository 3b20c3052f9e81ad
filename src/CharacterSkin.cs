/*
 * Swaps materials on a model's skinned meshes by tag: SetSkin gives each renderer under parent the
 * material of every skin entry whose tag matches the renderer's GameObject tag.
 */
using UnityEngine;

[System.Serializable]
public class CharacterSkin
{
    public string SkinName;
    public SkinData[] skinData;

    [System.Serializable]
    public class SkinData
    {
        public Material SkinMaterial;
        public string MaterialGroupTag;
    }

    public void SetSkin(Transform parent)
    {
        for (int j = 0; j < parent.GetComponentsInChildren<SkinnedMeshRenderer>().Length; j++)
        {
            SkinnedMeshRenderer renderer = parent.GetComponentsInChildren<SkinnedMeshRenderer>()[j];

            for (int i = 0; i < skinData.Length; i++)
            {
                // When several entries share a tag the last one wins; renderers with no matching
                // entry keep their material.
                if (renderer.gameObject.tag == skinData[i].MaterialGroupTag)
                {
                    renderer.material = skinData[i].SkinMaterial;
                }
            }
        }
    }
}
