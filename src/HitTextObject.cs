/*
 * Shows a signed hit number of up to three digits, built from per-digit mesh renderers and a plus
 * or minus mesh. PlayHitText picks a digit mesh for each place and positions the pieces, restarts
 * the rise animation, and starts a coroutine. The coroutine copies alpha onto the renderer
 * materials each frame until it drops to 0.1 or lower, then hides every piece. IsPlaying reports
 * whether that fade is still under way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HitTextObject : MonoBehaviour
{

    /// <summary>
    /// Serialized so it can be changed from outside this script. PlayText sets it to 1 and waits
    /// for it to fall.
    /// </summary>
    [SerializeField]
    float alpha = 0;

    Animator myAnimator;
    [SerializeField]
    SkinnedMeshRenderer[] meshRenderers;
    /// <summary>
    /// Per-renderer material copies made in Start, so fading changes only this object's digits.
    /// </summary>
    Material[] materials;
    [SerializeField] GameObject plusMesh;
    [SerializeField] GameObject minusMesh;
    /// <summary>
    /// Indexed directly by digit value, so it needs meshes for 0 through 9 in order.
    /// </summary>
    [SerializeField] Mesh [] numberMeshes;

	// Use this for initialization
	void Start ()
    {
        myAnimator = GetComponent<Animator>();
        materials = new Material[meshRenderers.Length];
        for(int i = 0; i < meshRenderers.Length; ++i)
        {
            materials[i] = meshRenderers[i].material;
        }
	}
	
    public void PlayHitText (int number)
    {
        CreateNumber(number);
        // Layer -1 with normalized time 0 restarts the rise clip from the beginning even if it is
        // already playing.
        myAnimator.Play("HitTextRise", -1, 0f);
        StartCoroutine(PlayText());
    }


    void CreateNumber(int number)
    {
        // Zero counts as non-positive and gets the minus mesh.
        if(number > 0)
        {
            plusMesh.SetActive(true);
        }
        else
        {
            minusMesh.SetActive(true);
        }

        number = Mathf.Abs(number);

        // Digit renderers 0 to 2 are spaced 0.2 apart and centred on zero for the digit count, and
        // the sign mesh is moved to match.
        if(number < 10)
        {
            meshRenderers[0].gameObject.SetActive(true);
            meshRenderers[0].transform.localPosition = Vector3.zero;
            meshRenderers[0].sharedMesh = numberMeshes[number];

            meshRenderers[1].gameObject.SetActive(false);
            meshRenderers[2].gameObject.SetActive(false);

            plusMesh.transform.localPosition = new Vector3(0.1f,0f,0f);
            minusMesh.transform.localPosition = new Vector3(0.1f, 0f, 0f);
        }
        else if(number < 100)
        {
            // Two digits: 47 becomes [4, 7], placed at -0.1 and 0.1.
            int[] numbers = GetIntArray(number);
            meshRenderers[0].gameObject.SetActive(true);
            meshRenderers[0].transform.localPosition = new Vector3(-0.1f, 0f, 0f);
            meshRenderers[0].sharedMesh = numberMeshes[numbers[0]];

            meshRenderers[1].gameObject.SetActive(true);
            meshRenderers[1].transform.localPosition = new Vector3(0.1f, 0f, 0f);
            meshRenderers[1].sharedMesh = numberMeshes[numbers[1]];
            meshRenderers[2].gameObject.SetActive(false);

            plusMesh.transform.localPosition = new Vector3(0f, 0f, 0f);
            minusMesh.transform.localPosition = new Vector3(0f, 0f, 0f);
        }
        else if(number < 1000)
        {
            int[] numbers = GetIntArray(number);
            meshRenderers[0].gameObject.SetActive(true);
            meshRenderers[0].transform.localPosition = new Vector3(-0.2f, 0f, 0f);
            meshRenderers[0].sharedMesh = numberMeshes[numbers[0]];


            meshRenderers[1].gameObject.SetActive(true);
            meshRenderers[1].transform.localPosition = new Vector3(0f, 0f, 0f);
            meshRenderers[1].sharedMesh = numberMeshes[numbers[1]];


            meshRenderers[2].gameObject.SetActive(true);
            meshRenderers[2].transform.localPosition = new Vector3(0.2f, 0f, 0f);
            meshRenderers[2].sharedMesh = numberMeshes[numbers[2]];


            plusMesh.transform.localPosition = new Vector3(-0.1f, 0f, 0f);
            minusMesh.transform.localPosition = new Vector3(-0.1f, 0f, 0f);
        }
    }

    /// <summary>
    /// Nothing in this loop lowers alpha. It keeps writing the current alpha into every material
    /// until alpha is 0.1 or less.
    /// </summary>
    IEnumerator PlayText()
    {
        alpha = 1f;
        while(alpha > 0.1f)
        {
            foreach(Material mat in materials)
            {
                mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alpha);
            }
            yield return null;
        }
        // Forces full transparency and hides all digit and sign meshes, so IsPlaying returns false
        // afterwards.
        alpha = 0;
        foreach (Material mat in materials)
        {
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, alpha);
        }
        meshRenderers[0].gameObject.SetActive(false);
        meshRenderers[1].gameObject.SetActive(false);
        meshRenderers[2].gameObject.SetActive(false);
        plusMesh.SetActive(false);
        minusMesh.SetActive(false);
    }

    /// <summary>
    /// Splits a positive number into its decimal digits, most significant first: 305 gives [3, 0,
    /// 5]. Zero or a negative number gives an empty array.
    /// </summary>
    int[] GetIntArray(int num)
    {
        List<int> listOfInts = new List<int>();
        while (num > 0)
        {
            listOfInts.Add(num % 10);
            num = num / 10;
        }
        listOfInts.Reverse();
        return listOfInts.ToArray();
    }

    public bool IsPlaying()
    {
        if (alpha > 0.0f)
            return true;
        else
            return false;
    }

}
