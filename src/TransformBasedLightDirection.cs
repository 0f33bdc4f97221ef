/*
 * Writes this object's normalized forward direction every frame into a vector property
 * ("_LightDirection" by default) of every material on the SkinnedMeshRenderers under target.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransformBasedLightDirection : MonoBehaviour
{
    public GameObject target;
    List<Material> materials;

    public string propertyName = "_LightDirection";

    void Start()
    {
        // At runtime the renderers' instanced materials are collected, so the values reach only
        // this target's own copies.
        Initialize(false);
    }

    void Initialize(bool useShared)
    {
        if (target == null)
            return;

        // Find and store all materials of the target

        SkinnedMeshRenderer[] renderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();

        materials = new List<Material>();
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            if (useShared)
            {
                if (renderer.sharedMaterials != null && renderer.sharedMaterials.Length > 0)
                {
                    foreach (Material mat in renderer.sharedMaterials)
                    {
                        materials.Add(mat);
                    }
                } else if (renderer.sharedMaterial != null)
                {
                    materials.Add(renderer.sharedMaterial);
                }
            } else
            {
                if (renderer.materials != null && renderer.materials.Length > 0)
                {
                    foreach (Material mat in renderer.materials)
                    {
                        materials.Add(mat);
                    }
                } else if (renderer.material != null)
                {
                    materials.Add(renderer.material);
                }
            }
        }
    }

    void Update()
    {
        ApplyDirection();
    }

    void ApplyDirection()
    {
        // Stays null when target was unset at Start, and then nothing is written.
        if (materials == null)
            return;

        // Grab transform; apply normalized direction to every material

        Vector3 dir = transform.forward.normalized;

        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].SetVector(propertyName, dir);
        }
    }

    [ContextMenu("Apply")]
    public void ForceApply()
    {
        // The context-menu path collects shared materials instead, which changes the material
        // assets themselves and avoids creating instances outside play mode. Update then writes to
        // these shared materials.
        Initialize(true);
        ApplyDirection();
    }
}
