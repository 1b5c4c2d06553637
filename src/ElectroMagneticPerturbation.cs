/*
 * Defines a spheroid-shaped zone around the object and rates how strongly a point inside it is
 * perturbed, from 0 outside the outer spheroid to 1 inside the inner one. Each enabled instance
 * adds itself to a shared static list, which other code scans to reach every active zone.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElectroMagneticPerturbation : MonoBehaviour
{
	public Vector3 innerRange = new Vector3( 2, 2, 1.5f );
	public Vector3 outerRange = new Vector3( 10, 10, 2f );

	public Spheroid InnerSpheroid => new Spheroid( transform.position, innerRange );
    public Spheroid OuterSpheroid => new Spheroid( transform.position, outerRange );
	
	public static List<ElectroMagneticPerturbation> Instances { get; private set; } = new List<ElectroMagneticPerturbation>();

    private void OnEnable()
    {
        Instances.Add( this );
    }
    private void OnDisable()
    {
        Instances.Remove( this );
    }



    /// <summary>
    /// With o as the negated outer signed distance and i as the inner signed distance, o &lt;= 0
    /// gives 0 and i &lt;= 0 gives 1. Between them the result is (o / (i + o))², so o = 3 and i = 1
    /// give 0.5625.
    /// </summary>
    public float Perturbation( Vector3 point )
    {
        // A point exactly at the centre returns 1 before any distance is computed.
        if( point == transform.position )
        {
            return 1;
        }
        var outSignedDistance = -OuterSpheroid.SignedDistanceToSurface( point );
        if( outSignedDistance <= 0 )
        {
            return 0;
        }
        var inSignedDistance = InnerSpheroid.SignedDistanceToSurface( point );
        if( inSignedDistance <= 0 )
        {
            return 1;
        }
        return Mathf.Pow( outSignedDistance / ( inSignedDistance + outSignedDistance ), 2 );
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color( 0.75f, 1, 0.75f, 0.75f );
        InnerSpheroid.DrawWireGizmo();

        Gizmos.color = new Color( 0.75f, 1, 0.75f, 0.5f );
        OuterSpheroid.DrawWireGizmo();
    }

}
