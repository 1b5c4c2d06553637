using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a closed prism from a rectangle footprint, with optional corner bevels, and feeds it to
/// the MeshCollider. ExecuteAlways lets it rebuild in the editor as well as in play.
/// </summary>
[RequireComponent( typeof( MeshCollider ) )]
[ExecuteAlways]
public class ExtrudedBeveledSquareCollider : MonoBehaviour
{
	[Min( 0 )]
	public Vector2 size = new Vector2( 1, 1 );

	public enum Orientation
	{
		staight,
		slented45,
	}

	public Vector3 origin;
	[Min( 0 )]
	public float height = 1;
	[Min( 0 )]
	public float bevel;
	public Orientation orientation = Orientation.staight;
	public Orientation centerOrientation = Orientation.slented45;

	/// <summary>
	/// Looked up again in Repaint if it is unset, because OnValidate can run before OnEnable has
	/// assigned it.
	/// </summary>
	public MeshCollider meshCollider;
	[HideInInspector]
	public Mesh mesh;

	private void OnEnable()
	{
		meshCollider = gameObject.GetComponent<MeshCollider>();
		// This only rebuilds the mesh. The collider is assigned in Repaint, which runs from
		// OnValidate when inspector values change.
		mesh = GenerateMesh();
	}

	private void OnValidate()
	{

		Repaint();
	}
	private void Repaint()
	{
		if( !meshCollider )
			meshCollider = gameObject.GetComponent<MeshCollider>();
		mesh = GenerateMesh();

		meshCollider.sharedMesh = mesh;
	}

	/// <summary>
	/// The first half of the vertices is the bottom ring and the second half is the top ring, in
	/// the same order. Each side quad joins vertex i with i + offset and the next pair.
	/// </summary>
	private Mesh GenerateMesh()
	{
		var mesh = new Mesh();

		mesh.vertices = Points().ToArray();

		//triangles
		var triangles = new List<int>();
		//loop through all of the triangles
		var upperPointOffset = mesh.vertices.Length / 2;
		for( var i = 0; i < upperPointOffset; i++ )
		{
			//To determine the two triangle that create our rectangle
			//we need to get all the points of that rectangle.
			int aIndex = i;
			int bIndex = upperPointOffset + i;
			//to get the next point on our square is diferency depending our position
			//in this case if we are on the straight bottom side
			int dIndex = 0;
			int cIndex = upperPointOffset;
			// The last point wraps back to index 0 and its top partner, which closes the ring.
			if( i < upperPointOffset - 1 )
			{
				dIndex = i + 1;
				cIndex = upperPointOffset + i + 1;
			}

			//the to triangles are opposite by the same line so we need the same 2 points plus each one opposites per triangle.
			triangles.AddRange( new int[]{ 
				//we put points A and B as vertice 1 and 2 because both triangles will use them.
				aIndex, dIndex, bIndex,   //triangle to our back right
				bIndex, dIndex, cIndex    //triangle to our front left
			} );

			//only add the facing triangles for i larger than 0 because otherwise we'll overlap another vertex and create graphical aberrations
			if( i > 0 )
			{
				//in this case our 2 points are 0 and our current next point.
				triangles.AddRange( new int[] {
					//because we want to make them facing eachother in this case we need to revert the A and B triangle because we are on the opposite face.
					0, dIndex, aIndex,  //triangle to our back
					upperPointOffset, bIndex, cIndex		  //triangle to our front
				} );
			}


			mesh.triangles = triangles.ToArray();
		}

		// Normals are recalculated after all triangles are set, so lighting in the gizmo matches
		// the final winding.
		mesh.RecalculateNormals();

		return mesh;
	}

	private List<Vector3> Points()
	{
		var baseShape = BaseShape();

		var baseShapeBottom = new List<Vector3>();
		baseShapeBottom.Add( baseShape );

		var baseShapeTop = baseShapeBottom;
		for( var i = 0; i < baseShapeTop.Count; i++ )
			baseShapeTop[i] += Vector3.up * height;

		var points = new List<Vector3>();
		points.Add( baseShape );
		points.Add( baseShapeTop );
		return points;
	}

	private List<Vector3> BaseShape()
	{
		// Width is negated, so FR has negative x and FL has positive x. The corner names depend on
		// this sign.
		var width = -size.x / 2;
		var length = size.y / 2;

		var FR = new Vector3( width, 0, length );
		var FL = new Vector3( -width, 0, length );
		var BL = new Vector3( -width, 0, -length );
		var BR = new Vector3( width, 0, -length );

		var center = origin;
		if( orientation == Orientation.slented45 )
		{
			// Tilts the footprint by -45 degrees around the X axis. The center moves with it only
			// when centerOrientation is also slanted.
			var tilt = Quaternion.Euler( -45, 0, 0 );
			FR = tilt * FR;
			FL = tilt * FL;
			BL = tilt * BL;
			BR = tilt * BR;

			if( centerOrientation == Orientation.slented45 )
			{
				center = tilt * center;
			}
		}

		FR += center;
		FL += center;
		BL += center;
		BR += center;

		// Without a bevel the footprint has 4 points. With a bevel each corner becomes two points,
		// so there are 8.
		if( bevel == 0 )
		{
			return new List<Vector3> { FR, FL, BL, BR }; ;
		}
		else
		{
			var points = new List<Vector3>();
			// Each call takes a corner together with its previous and next neighbours, so the cut
			// points stay in ring order.
			points.Add( BevelAngle( BR, FR, FL ) );
			points.Add( BevelAngle( FR, FL, BL ) );
			points.Add( BevelAngle( FL, BL, BR ) );
			points.Add( BevelAngle( BL, BR, FR ) );

			return points;
		}
	}

	private List<Vector3> BevelAngle( Vector3 A, Vector3 B, Vector3 C )
	{
		var BA = BevelPoint( B, A );
		var BC = BevelPoint( B, C );

		var beveledAngle = new List<Vector3>();
		beveledAngle.Add( BA );
		beveledAngle.Add( BC );

		return beveledAngle;
	}

	private Vector3 BevelPoint( Vector3 beveledPoint, Vector3 edgeEnd )
	{
		// The bevel is capped at half the edge length, so the two cuts on one edge can meet but
		// never cross. For example, a 1-unit edge with bevel 0.8 gives a 0.5 cut.
		var bevelDistance = Mathf.Min( bevel, Vector3.Distance( beveledPoint, edgeEnd ) / 2 );
		var dir = ( edgeEnd - beveledPoint ).normalized;
		return beveledPoint + dir * bevelDistance;
	}

	private void OnDrawGizmos()
	{
		if( mesh )
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = new Color( 0, 1, 0, 0.1f );
			Gizmos.DrawMesh( mesh );

			var points = mesh.vertices;
			// Uses the same ring layout as GenerateMesh: the bottom ring first, then the top ring.
			var upperPointOffset = points.Length / 2;
			for( var i = 0; i < upperPointOffset; i++ )
			{
				var A = points[i];
				var B = points[upperPointOffset + i];
				var D = points[0];
				var C = points[upperPointOffset];
				if( i < upperPointOffset - 1 )
				{
					D = points[i + 1];
					C = points[upperPointOffset + i + 1];
				}

				Gizmos.color = Color.green;
				Gizmos.DrawLine( A, D );
				Gizmos.DrawLine( B, C );
				Gizmos.color = new Color( 0, 1, 0, 0.25f );
				Gizmos.DrawLine( A, B );
				Gizmos.DrawLine( D, C );
			}

		}
	}

}
