// Stand-in for TextMeshPro's TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_TextInfo, TMP_FontAsset and TMP_StyleSheet
// (headless; not the package's code). The text is parsed for rich-text tags, which are left out of the characters;
// sizes are measured with a fixed advance of half the font size and a line height of 1.2 font sizes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }
    public class TMP_StyleSheet : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        /// Index of the character in the source text.
        public int index;
        public bool isVisible;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        static readonly HashSet<string> Tags = new HashSet<string>
        {
            "b", "i", "u", "s", "color", "size", "font", "font-weight", "style", "sprite", "br", "align", "alpha", "cspace",
            "indent", "line-height", "line-indent", "link", "lowercase", "uppercase", "allcaps", "smallcaps", "margin",
            "margin-left", "margin-right", "mark", "mspace", "nobr", "noparse", "page", "pos", "rotate", "space", "sub",
            "sup", "voffset", "width", "gradient", "material"
        };

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [NonSerialized] TMP_TextInfo m_textInfo;
        [NonSerialized] string parsed;

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value ?? "";
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set { if (m_maxVisibleCharacters == value) return; m_maxVisibleCharacters = value; SetVerticesDirty(); } }

        /// The characters of the current text, tags left out.
        public TMP_TextInfo textInfo { get { Parse(); return m_textInfo; } }

        /// <summary>
        /// TextMesh Pro fills textInfo when it generates the text's mesh; this stub instead parses
        /// on each read of textInfo, and reuses the last result only while m_text is the very same
        /// string instance.
        /// </summary>
        void Parse()
        {
            var s = m_text ?? "";
            if (m_textInfo != null && ReferenceEquals(parsed, s)) return;
            var chars = new List<TMP_CharacterInfo>();
            bool noparse = false;
            for (int i = 0; i < s.Length; i++)
            {
                int end = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (end > i)
                {
                    var tag = s.Substring(i + 1, end - i - 1);
                    int cut = tag.IndexOfAny(new[] { '=', ' ' });
                    var name = (cut < 0 ? tag : tag.Substring(0, cut)).ToLowerInvariant();
                    bool known = noparse ? name == "/noparse"
                        : name.Length > 1 && name[0] == '#' || Tags.Contains(name.StartsWith("/") ? name.Substring(1) : name);
                    if (known)
                    {
                        if (name == "noparse") noparse = true;
                        else if (name == "/noparse") noparse = false;
                        else if (name == "br") Add(chars, '\n', i);
                        else if (name == "sprite") Add(chars, '\u25A1', i);
                        i = end;
                        continue;
                    }
                }
                Add(chars, s[i], i);
            }
            m_textInfo = new TMP_TextInfo { characterCount = chars.Count, characterInfo = chars.ToArray() };
            parsed = s;
        }

        static void Add(List<TMP_CharacterInfo> chars, char c, int index)
            => chars.Add(new TMP_CharacterInfo { character = c, index = index, isVisible = !char.IsWhiteSpace(c) });

        float Advance => m_fontSize * 0.5f;
        float LineHeight => m_fontSize * 1.2f;

        /// The text's lines, long ones wrapped at spaces to the given width (none when width <= 0).
        List<int> LineLengths(float width)
        {
            var lines = new List<int>();
            int line = 0, word = 0;
            // TextMesh Pro wraps by each glyph's measured width; here a line holds width /
            // (fontSize / 2) characters, at least 1, so a width of 100 at size 36 allows 5.
            int maxChars = width > 0f ? Math.Max(1, (int)(width / Advance)) : int.MaxValue;
            foreach (var c in textInfo.characterInfo)
            {
                if (c.character == '\n') { lines.Add(line + word); line = word = 0; continue; }
                if (c.character == ' ') { line += word + 1; word = 0; continue; }
                word++;
                if (line + word > maxChars && line > 0) { lines.Add(line - 1); line = 0; }
            }
            lines.Add(line + word);
            return lines;
        }

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var n in LineLengths(0f)) longest = Math.Max(longest, n);
                return longest * Advance;
            }
        }
        public virtual float preferredHeight => (textInfo.characterCount == 0 ? 0 : LineLengths(rectTransform.rect.width).Count) * LineHeight;
        public virtual float minWidth => 0f;
        public virtual float minHeight => 0f;
        public virtual float flexibleWidth => -1f;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        /// Text is not drawn here: no glyph quads.
        protected override void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }
}
