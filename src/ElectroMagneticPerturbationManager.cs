/*
 * Drives a glitch shader from the strongest perturbation felt by the player character. Each frame
 * it takes the highest value over all registered zones. When that value changes, it scales the min
 * and max intensities, writes them to one material shared by the UI images and forwards them to
 * the phone prompt.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElectroMagneticPerturbationManager : MonoBehaviour
{
    public Vector2 minMaxGlitchIntensity = new Vector2( 0.25f, 3 );

    private string minIntensityParameter = "_Glitch_Intensity_Min";
    private string maxIntensityParameter = "_Glitch_Intensity_Max";

    public Image[] visuals;
    public POLTRFaceControl phonePrompt;

    public Material glitchMaterial;
    private Material material;

    private float previousPerturbation;

    void Awake()
    {
        // Copying the material means the intensity writes change only these images, not the asset;
        // the copy must exist before the SetPerturbation call below.
        material = new Material( glitchMaterial );
        foreach( var image in visuals )
        {
            image.material = material;
        }
        SetPerturbation( Perturbation );
    }

    /// <summary>
    /// Samples each zone at the character box's nearest point to it and keeps the largest value,
    /// stopping early at 1 since no zone gives more; with no zones it is 0.
    /// </summary>
    public float Perturbation
    {
        get
        {
            var maxPerturbation = 0f;
            var characterControl = GameManager.Instance.characterControl;
            foreach( var perturbation in ElectroMagneticPerturbation.Instances )
            {
                var nearestPoint = characterControl.boxCollider.NearestPoint( characterControl.transform.position,
                                                                              perturbation.transform.position );
                var newPerturbation = perturbation.Perturbation( nearestPoint );
                if( newPerturbation == 1 )
                    return 1;
                maxPerturbation = Mathf.Max( maxPerturbation, newPerturbation );
            }
            return maxPerturbation;
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor, so with the default range a perturbation of 0.5 gives min
    /// 0.125 and max 1.5.
    /// </summary>
    void SetPerturbation( float perturbation )
    {
        var minIntensity = Mathf.Lerp( 0, minMaxGlitchIntensity.x, perturbation );
        material.SetFloat( minIntensityParameter, minIntensity );
        var maxIntensity = Mathf.Lerp( 0, minMaxGlitchIntensity.y, perturbation );
        material.SetFloat( maxIntensityParameter, maxIntensity );
        previousPerturbation = perturbation;
        phonePrompt.SetPerturbation( minIntensityParameter, minIntensity, maxIntensityParameter, maxIntensity );
    }

    void Update()
    {
        var perturbation = Perturbation;
        if( perturbation != previousPerturbation )
        {
            SetPerturbation( perturbation );
        }
    }
}
