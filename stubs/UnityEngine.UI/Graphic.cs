// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, VertexHelper, UIVertex, Image and Text (headless; not Unity's
// code). A dirty graphic rebuilds its mesh once a frame, after layout; the mesh lands in its CanvasRenderer.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;

        public static readonly UIVertex simpleVert = new UIVertex
        {
            normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f), color = new Color32(255, 255, 255, 255)
        };
    }

    public class VertexHelper
    {
        internal readonly List<UIVertex> verts = new List<UIVertex>();
        internal readonly List<int> indices = new List<int>();

        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        protected static Texture2D s_WhiteTexture = WhiteTexture();
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        [NonSerialized] protected bool m_SkipLayoutUpdate;
        [NonSerialized] protected bool m_SkipMaterialUpdate;
        [NonSerialized] bool vertsDirty;

        /// A small named texture standing for Unity's white texture (made with whichever constructor Texture2D has).
        static Texture2D WhiteTexture()
        {
            foreach (var args in new[] { new object[] { 4, 4 }, new object[0] })
            {
                try { var t = (Texture2D)Activator.CreateInstance(typeof(Texture2D), args); t.name = "UnityWhite"; return t; }
                catch (MissingMethodException) { }
            }
            return null;
        }

        public virtual Color color { get => m_Color; set { if (m_Color.Equals(value)) return; m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        /// <summary>
        /// With no material set, this stub's getter gives null; Unity's Graphic falls back to its
        /// default material.
        /// </summary>
        public virtual Material material { get => m_Material; set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Texture mainTexture => s_WhiteTexture;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        /// Layout, material and vertices; a layout or material update the caller flagged as skippable is skipped once.
        public virtual void SetAllDirty()
        {
            if (m_SkipLayoutUpdate) m_SkipLayoutUpdate = false;
            else SetLayoutDirty();
            if (m_SkipMaterialUpdate) m_SkipMaterialUpdate = false;
            else SetMaterialDirty();
            SetVerticesDirty();
        }

        public virtual void SetLayoutDirty() { if (IsActive()) UIUpdate.MarkLayout(rectTransform); }
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            vertsDirty = true;
            UIUpdate.MarkGraphic(this);
        }
        public virtual void SetMaterialDirty() { if (IsActive()) UIUpdate.MarkGraphic(this); }

        /// Transitions are instant here: the tint goes straight to the CanvasRenderer.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            var cr = canvasRenderer;
            if (cr == null) return;
            if (!useAlpha) targetColor.a = cr.GetColor().a;
            cr.SetColor(targetColor);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        /// <summary>
        /// This stub leaves the CanvasRenderer holding its last mesh; Unity's Graphic clears the
        /// CanvasRenderer on disable.
        /// </summary>
        protected override void OnDisable()
        {
            UIUpdate.MarkLayout(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange() => SetVerticesDirty();

        internal void Rebuild()
        {
            if (!vertsDirty) return;
            vertsDirty = false;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            canvasRenderer?.SetMesh(vh);
        }

        /// A quad over the rect in the graphic's color.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform.rect;
            var v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(r.xMin, r.yMin); v.uv0 = new Vector2(0f, 0f); vh.AddVert(v);
            v.position = new Vector3(r.xMin, r.yMax); v.uv0 = new Vector2(0f, 1f); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMax); v.uv0 = new Vector2(1f, 1f); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMin); v.uv0 = new Vector2(1f, 0f); vh.AddVert(v);
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    /// <summary>
    /// This stub's Image draws the base quad and keeps the white texture whatever its sprite;
    /// Unity's Image meshes the sprite and returns its texture.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
    }

    /// <summary>
    /// This stub's Text draws one quad in its color and is no ILayoutElement, so layout sees zero
    /// sizes for it; Unity's Text builds glyphs from its font and reports its text's size.
    /// </summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                m_Text = value ?? "";
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
    }
}
