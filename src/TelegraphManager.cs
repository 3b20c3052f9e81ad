/*
 * Shows ground markers by placing Projector copies above a point, facing down. All projectors are
 * kept in one list, and any inactive one is reused before a new one is instantiated under the
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class TelegraphManager : MonoBehaviour
{
    private static TelegraphManager instance;
    public static TelegraphManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TelegraphManager>();
            }
            return instance;
        }
    }

    [SerializeField] private Projector projectorPrefab;
    [SerializeField] private float projectorHeight = 10f;

    private List<Projector> projectors = new List<Projector>();

    // Skills hide their projector when done, so a hidden one is reused before a new one is made.
    public Projector CreateProjector(Texture image, Color color, Vector2 size, Vector3 position)
    {
        Projector projector = projectors.Find(p => p != null && !p.gameObject.activeSelf);
        if (projector == null)
        {
            projector = Instantiate(projectorPrefab);
            projector.transform.SetParent(transform);
            projectors.Add(projector);
        }
        // Each call gets its own copy of the prefab material, so a reused projector's new texture
        // and colour don't change other projectors.
        projector.material = new Material(projectorPrefab.material);
        projector.material.SetTexture("_ShadowTex", image);
        projector.material.color = color;
        projector.orthographicSize = size.y;
        // size.y becomes the orthographic size and x divided by y the aspect. For example, size
        // (6, 2) gives size 2 and aspect 3.
        projector.aspectRatio = size.x / size.y;
        projector.transform.position = position + Vector3.up * projectorHeight;
        // A rotation of 90 on X turns the projector's forward axis straight down onto the point.
        projector.transform.eulerAngles = new Vector3(90, 0, 0);
        projector.gameObject.SetActive(true);
        return projector;
    }
}
