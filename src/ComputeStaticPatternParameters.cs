using UnityEngine;

/// <summary>
/// Compute 2 practical parameters for association with <see cref="StandardStaticPattern.shader"/> using square meshes 
/// (or encapsulating circle, but may cause rotation artifacts):
/// <list type="bullet|number">
/// <item>
/// <term><see cref="MedianPosition"/></term>
/// <description>Found by averaging all given <see cref="UnityEngine.Transform"/>' positions.</description>
/// </item>
/// <item>
/// <term><see cref="MedianZRotation"/></term>
/// <description>Found by averaging all given <see cref="UnityEngine.Transform"/>' up vectors, and
/// calculating the Z-axis signed angle between the resulting vector and <see cref="UnityEngine.Vector3.up"/>.</description>
/// </item>
/// </list>
/// <para>You can add a <see cref="baseZRotation"/> bonus. 
/// Use <see cref="GetBaseRotation"/> to set it from given transforms.</para>
///<para>The given <see cref="UnityEngine.Renderer"/>s 
/// having given <see cref="UnityEngine.Material"/> features will get those values again next <see cref="Update"/>.</para>
/// </summary>
public class ComputeStaticPatternParameters : MonoBehaviour
{
  /// <summary>
  /// The material features <see cref="UnityEngine.Vector3"/> and <see cref="Float"/> to update.
  /// </summary>
  public Renderer[] renderers;
  /// <summary>
  /// The transforms used to compute positions and angles from.
  /// </summary>
  public Transform[] transforms;

  /// <summary>
  /// Base rotation parameters to change when also changing the interactor's orientation.
  /// </summary>
  /// <remarks>
  /// Use <see cref="GetBaseRotation"/> to set it from given transforms.
  /// </remarks>
  public float baseZRotation = 0;

  /// <summary>
  /// Get some base rotation related to this renderer's transforms up vectors as they are at the moment of the call.
  /// </summary>
  public void GetBaseRotation()
  {
    // MedianZRotation already includes baseZRotation, so it is taken off: an average of 30
    // degrees gives 30 however often this is called.
    baseZRotation = MedianZRotation - baseZRotation;
  }

  public Vector3 MedianPosition
  {
    get
    {
      // An empty array yields the origin.
      Vector3 position = new Vector3(0,0,0);

      if(transforms.Length != 0)
      {
        foreach(Transform t in transforms)
        {
          position += t.position;
        }

        // The arithmetic mean: x positions 0, 0 and 9 give 3.
        position /= transforms.Length;
      }

      return position;
    }
  }

  public float MedianZRotation
  {
    get
    {
      float angle = 0;

      if(transforms.Length != 0)
      {
        Vector3 direction = new Vector3(0,0,0);

        foreach(Transform t in transforms)
        {
          direction += t.up;
        }

        direction /= transforms.Length;

        // z is removed before normalizing, so only tilt within the XY plane counts. Up vectors
        // that cancel out give no usable direction.
        direction.z = 0;
        direction = direction.normalized;

        // Degrees around the world Z axis, measured from world up.
        angle = Vector3.SignedAngle(Vector3.up, direction, Vector3.forward); 
      }

      return angle + baseZRotation;
    }
  }

  private void Update()
  {
    if(renderers != null && transforms != null)
    {
      Vector3 pos = MedianPosition;
      // Computed once per frame and written to every material.
      float angle = MedianZRotation;

      foreach(Renderer r in renderers)
      {
        // Renderer.materials returns per-renderer material instances, so shared materials are left
        // unchanged.
        foreach(Material m in r.materials)
        {
          // Materials without these properties are skipped.
          if(m.HasVector("_ObjectPos"))
          {
            m.SetVector("_ObjectPos", pos);
          }
          if(m.HasFloat("_ObjectRot"))
          {
            m.SetFloat("_ObjectRot", angle);
          }
        }
      }
    }
  }
}
