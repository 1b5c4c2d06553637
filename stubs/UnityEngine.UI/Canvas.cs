// Stand-in for UnityEngine's Canvas, CanvasRenderer, RectOffset and TextAnchor (headless; not Unity's code).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// A root canvas covers the screen: its rect is Screen.width x Screen.height and its world
    /// units are screen pixels (no camera projection here), so raycasts compare world corners with screen positions.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        internal static readonly List<Canvas> enabledCanvases = new List<Canvas>();
        [SerializeField] Camera m_Camera;

        static Canvas() => UIUpdate.Hook();

        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }

        /// Runs the pending layout and graphic rebuilds now.
        public static void ForceUpdateCanvases() => UIUpdate.Run(false);

        void OnEnable() { enabledCanvases.Add(this); FitScreen(); }
        void OnDisable() => enabledCanvases.Remove(this);

        internal void FitScreen()
        {
            if (!(transform is RectTransform rt) || !isActiveAndEnabled) return;
            for (var t = transform.parent; t != null; t = t.parent)
                if (t.gameObject.GetComponent<Canvas>() is Canvas c && c.enabled) return;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            var center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            if (rt.position != center) rt.position = center;
        }
    }

    /// Receives what a Graphic draws: its last mesh (read back by the host) and the tint of its transitions.
    public sealed class CanvasRenderer : Component
    {
        [NonSerialized] Color m_Color = Color.white;
        [field: NonSerialized] public UIVertex[] vertices { get; private set; } = new UIVertex[0];
        [field: NonSerialized] public int[] indices { get; private set; } = new int[0];

        public Color GetColor() => m_Color;
        public void SetColor(Color color) => m_Color = color;
        internal void SetMesh(VertexHelper vh) { vertices = vh.verts.ToArray(); indices = vh.indices.ToArray(); }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
        public int horizontal => m_Left + m_Right;
        public int vertical => m_Top + m_Bottom;
    }
}
