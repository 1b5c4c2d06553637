/*
 * Builds a convex collider mesh shaped as two pyramids joined by a band. It has a bottom apex at
 * origin, a four-point ring pointHeight above it, a second ring pointHeight below the top, and a
 * top apex at dimensions.y. The x and z dimensions set the rings' width and length. Setting any
 * property or enabling the component runs Repaint, which clamps the inputs, rebuilds the mesh and
 * assigns it to the MeshCollider.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( MeshCollider ) )]
[ExecuteAlways]
public class PrismCollider : MonoBehaviour
{
	[SerializeField]
	private Vector3 origin;

	[SerializeField]
	private Vector3 dimensions = new Vector3( 1.5f, 5, 0.1f );

	[SerializeField]
	private float pointHeight;

	public MeshCollider meshCollider;
	[HideInInspector]
	public Mesh mesh;

	[SerializeField]
	private bool showSolidMesh;

	public Vector3 Origin { get => origin; set { origin = value; Repaint(); } }
	public Vector3 Dimensions { get => dimensions; set { dimensions = value; Repaint(); } }
	public float PointHeight { get => pointHeight; set { pointHeight = value; Repaint(); } }

	private void OnEnable()
	{
		// Repaint uses meshCollider without a null check, so the component is fetched first.
		meshCollider = gameObject.GetComponent<MeshCollider>();
		Repaint();
	}

	/// <summary>
	/// With origin (0,0,0), dimensions (1.5,5,0.1) and pointHeight 1, the lower ring sits at y 1
	/// with corners 0.75 out along x and 0.05 along z, the upper ring sits at y 4, and the top apex
	/// is at y 5.
	/// </summary>
	public static Mesh GenerateMesh( Vector3 origin, Vector3 dimensions, float pointHeight )
	{
		var mesh = new Mesh();

		var top = origin + Vector3.up * dimensions.y;
		var midPoint = origin + Vector3.up * pointHeight;
		var midPointBottom = top - Vector3.up * pointHeight;
		var halfWidth = dimensions.x / 2;
		var halffLength = dimensions.z / 2;

		var A = origin;
		var B = new Vector3( midPoint.x - halfWidth, midPoint.y, midPoint.z );
		var C = new Vector3( midPoint.x, midPoint.y, midPoint.z + halffLength );
		var D = new Vector3( midPoint.x + halfWidth, midPoint.y, midPoint.z );
		var E = new Vector3( midPoint.x, midPoint.y, midPoint.z - halffLength );

		var a = new Vector3( midPointBottom.x - halfWidth, midPointBottom.y, midPointBottom.z );
		var b = new Vector3( midPointBottom.x, midPointBottom.y, midPointBottom.z + halffLength );
		var c = new Vector3( midPointBottom.x + halfWidth, midPointBottom.y, midPointBottom.z );
		var d = new Vector3( midPointBottom.x, midPointBottom.y, midPointBottom.z - halffLength );

		var F = top;

		var vertices = new List<Vector3>();
		vertices.Add( A ); //0
		vertices.Add( B ); //1
		vertices.Add( C ); //2
		vertices.Add( D ); //3
		vertices.Add( E ); //4
		vertices.Add( a ); //5
		vertices.Add( b ); //6
		vertices.Add( c ); //7
		vertices.Add( d ); //8
		vertices.Add( F ); //9

		mesh.SetVertices( vertices );

		// Indexes follow the vertex comments above: fans around 0 and 9 close the two pyramid
		// ends, and the second block joins each lower-ring edge to the matching upper-ring edge
		// with two triangles.
		var triangles = new List<int>();

		//sides triangles
		triangles.AddRange( new int[] {
			0,2,1,
			0,3,2,
			0,4,3,
			0,1,4,

			9,5,6,
			9,6,7,
			9,7,8,
			9,8,5,
		} );

		//the midDimension triangles matches the positions of the sides triangles
		triangles.AddRange( new int[] {
			5,1,6,
			6,1,2,

			6,2,7,
			7,2,3,

			7,3,8,
			8,3,4,

			8,4,5,
			5,4,1,
		} );

		mesh.SetTriangles( triangles, 0 );

		mesh.RecalculateNormals();
		return mesh;
	}

	public void Repaint()
	{
		// Clamped values are written back into the serialized fields, so later reads see the
		// corrected inputs.
		dimensions.x = Mathf.Max( dimensions.x, 0 );
		dimensions.y = Mathf.Max( dimensions.y, 0 );
		dimensions.z = Mathf.Max( dimensions.z, 0 );

		var halfHeight = dimensions.y / 2;
		// Capping pointHeight at half the height keeps the lower ring from rising above the upper
		// ring; at exactly half the two rings coincide.
		pointHeight = Mathf.Clamp( pointHeight, 0, halfHeight );

		mesh = GenerateMesh( origin, dimensions, pointHeight );

		meshCollider.sharedMesh = mesh;
		meshCollider.convex = true;
	}



	private void OnDrawGizmos()
	{
		// Draws both pyramids and the four ring-to-ring edges by fixed vertex index, relying on
		// the vertex order built by GenerateMesh.
		var points = mesh.vertices;
		Gizmos.matrix = transform.localToWorldMatrix;
		if( showSolidMesh )
		{
			Gizmos.color = new Color( 0, 1, 0, 0.33f );
			Gizmos.DrawMesh( mesh );
		}
		Gizmos.color = Color.green;
		Gizmos.DrawLine( points[1], points[2] );
		Gizmos.DrawLine( points[2], points[3] );
		Gizmos.DrawLine( points[3], points[4] );
		Gizmos.DrawLine( points[4], points[1] );
		Gizmos.DrawLine( points[0], points[1] );
		Gizmos.DrawLine( points[0], points[2] );
		Gizmos.DrawLine( points[0], points[3] );
		Gizmos.DrawLine( points[0], points[4] );

		Gizmos.DrawLine( points[5], points[6] );
		Gizmos.DrawLine( points[6], points[7] );
		Gizmos.DrawLine( points[7], points[8] );
		Gizmos.DrawLine( points[8], points[5] );
		Gizmos.DrawLine( points[9], points[5] );
		Gizmos.DrawLine( points[9], points[6] );
		Gizmos.DrawLine( points[9], points[7] );
		Gizmos.DrawLine( points[9], points[8] );

		Gizmos.DrawLine( points[5], points[1] );
		Gizmos.DrawLine( points[6], points[2] );
		Gizmos.DrawLine( points[7], points[3] );
		Gizmos.DrawLine( points[8], points[4] );
	}
}
