/*
 * Builds and previews a flight of stairs over a quad whose corners a and b form the bottom edge
 * and c and d the top edge, split into equal steps. CreateStairsMesh emits four vertices per step.
 * DrawStairsGizmo recomputes the same points to outline them. The component's own gizmo draws its
 * mesh using that layout and previews its four corner fields.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( MeshCollider ) )]
public class StairsCollider : MonoBehaviour
{
	public int steps = 1;
	public Vector3 A = new Vector3( -1, 0, 0 );
	public Vector3 B = new Vector3( 1, 0, 0 );
	public Vector3 C = new Vector3( -1, 2, 2 );
	public Vector3 D = new Vector3( 1, 2, 2 );
	public Mesh mesh;

	/// <summary>
	/// Each step adds aStep and bStep at its base and aStepUp and bStepUp one step height above.
	/// From the second step on, two more triangles join the previous step's upper points to the
	/// current base. With a at (-1,0,0), c at (-1,2,2) and 2 steps, the height is 1 and cStep is
	/// (-1,1,2), so the a side runs (-1,0,0), (-1,1,0), (-1,1,2), (-1,2,2) and ends at c.
	/// </summary>
	public static Mesh CreateStairsMesh( Vector3 a, Vector3 b, Vector3 c, Vector3 d, int steps )
	{
		var vertices = new List<Vector3>();
		var triangles = new List<int>();

		var stepHeight = new Vector3();
		stepHeight.y = ( c.y - a.y ) / steps;
		var stepHeightB = new Vector3();
		stepHeightB.y = ( d.y - b.y ) / steps;

		var cStep = c - stepHeight;
		var dStepB = d - stepHeightB;

		// With steps at 0 or below the loop is skipped and the mesh has no vertices.
		for( var i = 0; i < steps; i++ )
		{
			// This divides by steps - 1, at least 1, so a single step stays at a and b.
			var stepPos = (float)i / Mathf.Max( steps - 1, 1 );
			var aStep = Vector3.Lerp( a, cStep, stepPos );
			var bStep = Vector3.Lerp( b, dStepB, stepPos );
			var aStepUp = aStep + stepHeight;
			var bStepUp = bStep + stepHeightB;

			vertices.AddRange( new Vector3[] {
				aStep,
				bStep,
				aStepUp,
				bStepUp,
			} );

			var offset = 4 * i;
			triangles.AddRange( new int[] {
				//top
				offset+2,offset+1,offset,
				offset+3,offset+1,offset+2,
			} );

			if( i > 0 )
			{
				triangles.AddRange( new int[] {
					//back
					offset, offset-1, offset-2,
					offset, offset+1, offset-1,
				} );
			}
		}

		var mesh = new Mesh()
		{
			vertices = vertices.ToArray(),
			triangles = triangles.ToArray(),
		};

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// Saves and restores Gizmos.color so the caller keeps its colour; after each step's outline it
	/// draws a face from the previous step's upper points to the current base, matching the mesh.
	/// </summary>
	public static void DrawStairsGizmo( Vector3 a, Vector3 b, Vector3 c, Vector3 d, int steps )
	{
		var gizmoColor = Gizmos.color;
		Gizmos.color = new Color( 1f, 0.5f, 1f, 0.75f );

		var stepHeight = new Vector3();
		stepHeight.y = ( c.y - a.y ) / steps;
		var stepHeightB = new Vector3();
		stepHeightB.y = ( d.y - b.y ) / steps;

		var cStep = c - stepHeight;
		var dStepB = d - stepHeightB;

		var prevAStepUp = new Vector3();
		var prevBStepUp = new Vector3();
		for( int i = 0; i < steps; i++ )
		{
			float stepPos = (float)i / Mathf.Max( steps - 1, 1 );
			var aStep = Vector3.Lerp( a, cStep, stepPos );
			var bStep = Vector3.Lerp( b, dStepB, stepPos );
			var aStepUp = aStep + stepHeight;
			var bStepUp = bStep + stepHeightB;

			CustomGizmos.DrawWireShape( new Vector3[] {
				aStep,
				bStep,
				bStepUp,
				aStepUp
			} );
			if( i > 0 )
			{
				CustomGizmos.DrawWireShape( new Vector3[] {
					aStep,
					bStep,
					prevBStepUp,
					prevAStepUp
				} );
			}



			prevAStepUp = aStepUp;
			prevBStepUp = bStepUp;
		}

		Gizmos.color = gizmoColor;
	}

	private void OnDrawGizmos()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = new Color( 0.5f, 1, 1, 0.25f );
		Gizmos.DrawMesh( mesh );

		Gizmos.color = new Color( 0.75f, 0.75f, 0.75f );

		// Reads four vertices per step, so mesh must have been built with at least this many
		// steps.
		for( int i = 0; i < steps; i++ )
		{
			var offset = i * 4;
			Gizmos.DrawLine( mesh.vertices[offset], mesh.vertices[offset + 1] );
			Gizmos.DrawLine( mesh.vertices[offset], mesh.vertices[offset + 2] );
			Gizmos.DrawLine( mesh.vertices[offset + 1], mesh.vertices[offset + 3] );
			Gizmos.DrawLine( mesh.vertices[offset + 2], mesh.vertices[offset + 3] );
			if( i > 0 )
			{
				Gizmos.DrawLine( mesh.vertices[offset], mesh.vertices[offset - 2] );
				Gizmos.DrawLine( mesh.vertices[offset + 1], mesh.vertices[offset - 1] );
			}
		}

		DrawStairsGizmo( A, B, C, D, steps );
	}
}
