/*
 * Holds editable ground geometry as points plus faces that index into them, each face a quad or a
 * triangle that can be flagged as stairs, and a list of point-index edges that carry no wall.
 * Edge-wall queries treat an edge and its reversed pair as the same edge. Scaling acts on the
 * points named in the selection info, and the gizmo draws the stored mesh, every face outline,
 * stair previews and the wall-less edges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( MeshCollider ) )]
public class GroundCollider : MonoBehaviour
{
    /// <summary>
    /// A ground face whose a, b, c and d are indexes into points; a triangle uses only a, b and c,
    /// and its constructor sets d to -1.
    /// </summary>
    [Serializable]
    public class Square
    {
        public FaceType faceType = FaceType.quad;
        public int a;
        public int b;
        public int c;
        public int d;
        public bool selected = false;

        public SquareType type = SquareType.Square;
        public bool rotateStairs = false;
        public int steps = 5;

        /// <summary>
        /// Every constructor sets steps to 2, which takes the place of the field initializer's 5.
        /// </summary>
        public Square()
        {
            faceType = FaceType.quad;
            a = 0;
            b = 0;
            c = 0;
            d = 0;
            selected = false;

            type = SquareType.Square;
            rotateStairs = false;
            steps = 2;
        }

        public Square( int a, int b, int c, int d )
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.selected = false;

            faceType = FaceType.quad;
            type = SquareType.Square;
            rotateStairs = false;
            steps = 2;
        }
        public Square( int a, int b, int c )
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = -1;
            this.selected = false;

            faceType = FaceType.tri;
            type = SquareType.Square;
            rotateStairs = false;
            steps = 2;
        }
        public Square( Square square )
        {
            this.faceType = square.faceType;
            this.a = square.a;
            this.b = square.b;
            this.c = square.c;
            this.d = square.d;
            this.selected = square.selected;

            this.type = square.type;
            this.rotateStairs = square.rotateStairs;
            this.steps = square.steps;
        }

        /// <summary>
        /// For a triangle d is never compared, so its -1 placeholder cannot match.
        /// </summary>
        public bool ContainsIndex( int index )
        {
            switch( faceType )
            {
                case FaceType.quad:
                    if( a == index || b == index || c == index || d == index )
                        return true;
                    return false;
                case FaceType.tri:
                    if( a == index || b == index || c == index )
                        return true;
                    return false;
            }
            return false;
        }

        /// <summary>
        /// True only when every listed index is a corner of this face; an empty list gives false,
        /// and a repeated index is checked again with the same result.
        /// </summary>
        public bool ContainsIndexes( IList<int> indexes )
        {
            if( indexes.Count == 0 )
                return false;
            foreach( int index in indexes )
            {
                if( !ContainsIndex( index ) )
                    return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Selected point indexes, a middle position, and a selected face index that starts at -1.
    /// </summary>
    [Serializable]
    public class SelectionInfo
    {

        public List<int> selectionIndexes;
        public Vector3 middlePos;
        public int squareSelectionIndex;
        public SelectionInfo()
        {
            selectionIndexes = new List<int>();
            middlePos = new Vector3();
            squareSelectionIndex = -1;
        }
    }

    public float handleRadius = 0.025f;
    public bool hasWalls = true;
    public float wallsHeight = 4;
    public bool showWalls = false;
    public List<Vector3> points = new List<Vector3>()
    {
        new Vector3(-1,-1,-1),
        new Vector3(-1,1,1),
        new Vector3(1,-1,-1),
        new Vector3(1,1,1)
    };

    /// <summary>
    /// The gizmo outlines a quad as a-b, b-d, d-c, c-a, so a and d are opposite corners, as are b
    /// and c.
    /// </summary>
    public List<Square> squares = new List<Square>()
    {
        new Square(0,1,2,3)
    };

    public List<Vector2Int> edgesWithoutWall = new List<Vector2Int>();
    public SelectionInfo selectionInfo = new SelectionInfo();

    [HideInInspector]
    public Mesh mesh;


    /// <summary>
    /// Gathers three corners for a triangle or four for a quad and passes them to the Centroid
    /// extension.
    /// </summary>
    public Vector3 SquareMiddlePoint( Square square )
    {
        var squarePoints = new List<Vector3>();
        squarePoints.Add( points[square.a] );
        squarePoints.Add( points[square.b] );
        squarePoints.Add( points[square.c] );
        if( square.faceType == FaceType.quad )
            squarePoints.Add( points[square.d] );
        return squarePoints.Centroid();
    }

    /// <summary>
    /// An edge has a wall unless it is listed in either direction, so (2,5) and (5,2) count as one
    /// edge.
    /// </summary>
    public bool EdgeHasWall( Vector2Int segment )
    {
        return !edgesWithoutWall.Contains( segment ) && !edgesWithoutWall.Contains( new Vector2Int( segment.y, segment.x ) );
    }

    /// <summary>
    /// Checks the pair as given first, then reversed; index comes from whichever Contains call ran
    /// last, so when only the reversed pair is listed it refers to that entry.
    /// </summary>
    public bool EdgeHasWall( Vector2Int segment, out int index )
    {

        if( edgesWithoutWall.Contains( segment, out index ) )
        {
            return false;
        }
        else
        {
            return !edgesWithoutWall.Contains( new Vector2Int( segment.y, segment.x ), out index );
        }
    }
    /// <summary>
    /// Setting a wall removes the entry located by the overload above. Clearing one adds the pair
    /// only when neither direction is listed yet, which keeps each edge in the list at most once.
    /// </summary>
    public void SetEdgeWall( Vector2Int segment, bool setWall )
    {
        if( setWall )
        {
            if( !EdgeHasWall( segment, out int index ) )
            {
                edgesWithoutWall.RemoveAt( index );
            }
        }
        else
        {
            if( EdgeHasWall( segment ) )
            {
                edgesWithoutWall.Add( segment );
            }
        }
    }
    /// <summary>
    /// Scales each selected point about center; for example, point (2,0,0) with center (1,0,0) and
    /// scale (2,1,1) becomes (3,0,0).
    /// </summary>
    public void ScalePoints( Vector3 scale, Vector3 center )
    {
        for( int i = 0; i < selectionInfo.selectionIndexes.Count; i++ )
        {
            var point = points[selectionInfo.selectionIndexes[i]];
            point -= center;
            point = Vector3.Scale( point, scale );
            point += center;
            points[selectionInfo.selectionIndexes[i]] = point;
        }
    }



    public enum FaceType
    {
        quad,
        tri
    }
    public enum SquareType
    {
        Square,
        Stairs
    }


    #region Gizmos

    private void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color( 0.5f, 1, 1, 0.25f );
        // With walls present but hidden, only submesh 0 is drawn; otherwise every submesh is
        // drawn.
        if( hasWalls && !showWalls )
        {
            Gizmos.DrawMesh( mesh, 0 );
        }
        else
        {
            Gizmos.DrawMesh( mesh );
            Gizmos.color = new Color( 1, 1, 1, 0.1f );
        }

        foreach( var square in squares )
        {
            switch( square.type )
            {
                case SquareType.Square:
                    Gizmos.color = new Color( 0.75f, 0.75f, 0.75f );
                    break;
                case SquareType.Stairs:
                    Gizmos.color = new Color( 0.75f, 0.75f, 0.75f, 0.75f );
                    break;
            }
            Gizmos.DrawLine( points[square.a], points[square.b] );
            Gizmos.DrawLine( points[square.c], points[square.a] );

            switch( square.faceType )
            {
                case FaceType.quad:
                    Gizmos.DrawLine( points[square.b], points[square.d] );
                    Gizmos.DrawLine( points[square.d], points[square.c] );
                    // Stair previews need more than one step; rotateStairs swaps b and c, so the
                    // run starts from edge a-c instead of edge a-b.
                    if( square.type == SquareType.Stairs && square.steps > 1 )
                    {
                        if( !square.rotateStairs )
                        {
                            StairsCollider.DrawStairsGizmo( points[square.a], points[square.b], points[square.c], points[square.d], square.steps );
                        }
                        else
                        {
                            StairsCollider.DrawStairsGizmo( points[square.a], points[square.c], points[square.b], points[square.d], square.steps );
                        }
                    }
                    break;

                case FaceType.tri:
                    Gizmos.DrawLine( points[square.b], points[square.c] );
                    break;

            }
        }
        Gizmos.color = new Color( 1, 1, 0 );
        // Edges without walls are outlined in yellow over the faces.
        foreach( var edgeWall in edgesWithoutWall )
        {
            Gizmos.DrawLine( points[edgeWall.x], points[edgeWall.y] );
        }
    }
    #endregion
}
