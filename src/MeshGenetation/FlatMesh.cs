/*
 * Holds a list of FlatShape entries plus vertex color and UV settings on an object that needs a
 * MeshFilter and MeshRenderer. When the object is selected, it draws each shape's gizmos relative
 * to its transform, and it can scale every shape's points by one factor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeshGenetation {
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class FlatMesh : MonoBehaviour {
        public Color vertexColor = Color.white;
        public float UVZoom = 15f;
        public Vector2 UVOffset;
        public bool offsetUVByPosition;

        public List<FlatShape> shapes = new() {
            new(),
        };

        void OnDrawGizmosSelected() {
            for(int i = 0; i < shapes.Count; i++) {
                shapes[i].GizmosInstructions(transform);
            }
        }

        public void MultiplyPoints(float factor) {
            for(int i = 0; i < shapes.Count; i++) {
                shapes[i].MultiplyPoints(factor);
            }
        }
    }
}
