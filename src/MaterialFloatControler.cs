/*
 * Writes value into the named float of the renderer's shared material each Update, in edit mode as
 * well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialFloatControler : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public Material TargetMaterial
    {
        get
        {
            if (meshRenderer == null)
            {
                return null;
            }
            // sharedMaterial is the material asset itself, so every renderer using it shows the
            // change.
            return meshRenderer.sharedMaterial;
        }
    }
    public string targetFloatProperty;
    public float value;
    private void Update()
    {
        var material = TargetMaterial;
        if (material != null && material.HasProperty(targetFloatProperty))
        {
            material.SetFloat(targetFloatProperty, value);
        }
    }

}
