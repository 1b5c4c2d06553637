/*
 * Draws a sprite as a strip of quads along a polyline in UI space. OnPopulateMesh asks PointsData
 * for a list pairing each point with its distance along the line. That list starts from all Points
 * or an index range, may be lengthened past both ends, cut to a fraction of its length, and given
 * extra points where the end caps begin. Each entry becomes two vertices offset sideways by half
 * the width, with the along-line UV taken from UVTime. Each setter marks the mesh dirty only when
 * its value changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

/// <summary>
/// A <see cref="UnityEngine.UI.Graphic"/> that renders a sprite along a line.
/// </summary>
[RequireComponent(typeof(CanvasRenderer))]
public class UILineRenderer : MaskableGraphic
{
  [SerializeField]
  [HideInInspector]
  Sprite _sprite;

  /// <summary>
  /// The sprite to render along the line.
  /// </summary>
  public Sprite sprite
  {
    get
    {
      return _sprite;
    }
    set
    {
      // Replacing one sprite with another skips the layout rebuild when both have the same size
      // and the material rebuild when they share a texture; assigning the same sprite, or null
      // over null, changes nothing.
      if (_sprite != null)
      {
        if (_sprite != value)
        {
          m_SkipLayoutUpdate = _sprite.rect.size.Equals(value ? value.rect.size : Vector2.zero);
          m_SkipMaterialUpdate = _sprite.texture == (value ? value.texture : null);
          _sprite = value;
          SetAllDirty();
          return;
        }
      }
      else if (value != null)
      {
        m_SkipLayoutUpdate = value.rect.size == Vector2.zero;
        m_SkipMaterialUpdate = value.texture == null;
        _sprite = value;
        SetAllDirty();
      }

    }
  }

  public override Texture mainTexture
  {
    get
    {
      // Without a sprite, falls back to the material's main texture and then to the white texture,
      // so the line still draws in its plain colour.
      if (_sprite == null)
      {
        if (material != null && material.mainTexture != null)
        {
          return material.mainTexture;
        }
        return s_WhiteTexture;
      }

      return _sprite.texture;
    }
  }



  [SerializeField]
  [HideInInspector]
  List<Vector2> _points;

  /// <summary>
  /// The defining points of the line.
  /// </summary>
  public List<Vector2> Points
  {
    get { return _points; }
    set
    {
      // Compared by reference: editing the current list in place and assigning it again does not
      // mark the mesh dirty. Lists under two points are refused with an error and the old list is
      // kept.
      if (_points != value)
      {
        if (value.Count < 2)
        {
          Debug.LogError("UI Line Renderer needs at least 2 points");
          return;
        }
        _points = value;
        SetVerticesDirty();
      }
    }
  }

  [SerializeField]
  [HideInInspector]
  float _width = 1;

  /// <summary>
  /// The width of the line, defines how thick is it.
  /// </summary>
  public float Width
  {
    get { return _width; }
    set
    {
      if (_width != value)
      {
        _width = value;
        SetVerticesDirty();
      }
    }
  }


  /// <summary>
  /// StopAfter ends the mesh on the first and last points; ExtendByWidth adds half the width beyond
  /// each end, along the end segments.
  /// </summary>
  public enum LineEndType
  {
    StopAfter,
    ExtendByWidth
  }

  [SerializeField]
  [HideInInspector]
  LineEndType _lineEnd;

  /// <summary>
  /// Defines the way the ends of the line are handled.
  /// </summary>
  public LineEndType LineEnd
  {
    get { return _lineEnd; }
    set
    {
      if (_lineEnd != value)
      {
        _lineEnd = value;
        SetVerticesDirty();
      }
    }
  }

  public enum UVModeEnum
  {
    Stretched,
    Caped
  }

  [SerializeField]
  [HideInInspector]
  UVModeEnum _uvMode;

  /// <summary>
  /// Defines the way the sprite is mapped to the line.
  /// </summary>
  public UVModeEnum UVMode
  {
    get { return _uvMode; }
    set
    {
      if (_uvMode != value)
      {
        _uvMode = value;
        SetVerticesDirty();
      }
    }
  }
  [SerializeField]
  [HideInInspector]
  bool _capedByWidth;
  /// <summary>
  /// When <see cref="UILineRenderer.UVModeEnum.Caped"/>, defines wether or not 
  /// caps are set by <see cref="UILineRenderer.CapSize"/> 
  /// or are as big as the given <see cref="UILineRenderer.Width"/>.
  /// </summary>
  public bool CapedByWidth
  {
    get { return _capedByWidth; }
    set
    {
      if (_capedByWidth != value)
      {
        _capedByWidth = value;
        SetVerticesDirty();
      }
    }
  }
  [SerializeField]
  [HideInInspector]
  float _capSize = 25;
  /// <summary>
  /// When <see cref="UILineRenderer.UVModeEnum.Caped"/> 
  /// and <see cref="UILineRenderer.CapedByWidth"/> is false, 
  /// is the defining size of the line's caps.
  /// </summary>
  public float CapSize
  {
    get
    {
      // Cap size is then half the width: the constructor's width of 50 gives 25.
      if (CapedByWidth)
      {
        return Width / 2;
      }
      return _capSize;
    }
    set
    {
      // Negative sizes are stored as 0; a size of 0 maps the whole line to the middle of the
      // sprite.
      value = Mathf.Max(value, 0);
      if (_capSize != value)
      {
        _capSize = value;
        SetVerticesDirty();
      }
    }
  }

  /// <summary>
  /// Full draws every point; Fraction keeps a share of the total length; Indexes keeps a range of
  /// point indices that may fall between points.
  /// </summary>
  public enum SectionModeEnum
  {
    Full,
    Fraction,
    Indexes
  }

  [SerializeField]
  [HideInInspector]
  SectionModeEnum _sectionMode;

  /// <summary>
  /// Defines wether or not every point is rendered.
  /// </summary>
  public SectionModeEnum SectionMode
  {
    get { return _sectionMode; }
    set
    {
      if (_sectionMode != value)
      {
        _sectionMode = value;
        SetVerticesDirty();
      }
    }
  }

  [SerializeField]
  [HideInInspector]
  Vector2 _fractionSection = new Vector2(0, 1);

  /// <summary>
  /// When <see cref="UILineRenderer.SectionModeEnum.Fraction"/>
  /// the fraction of the line rendered, 
  /// from the first to the last point.
  /// </summary>
  public Vector2 FractionSection
  {
    get { return _fractionSection; }
    set
    {
      // x is kept in 0..1 and y in x..1: (0.8, 0.3) becomes (0.8, 0.8), and OnPopulateMesh then
      // draws nothing because x is not below y.
      value.x = Mathf.Clamp01(value.x);
      value.y = Mathf.Clamp(value.y, value.x, 1);
      if (_fractionSection != value)
      {
        _fractionSection = value;
        SetVerticesDirty();
      }
    }
  }

  [SerializeField]
  [HideInInspector]
  Vector2 _indexSection = new Vector2(0, 1);

  /// <summary>
  /// When <see cref="UILineRenderer.SectionModeEnum.Indexes"/>
  /// The points rendered : 
  /// floor(x) first point, 
  /// ceiling(y) last point, 
  /// interpolate the remaining fraction on previous and next points
  /// </summary>
  public Vector2 IndexSection
  {
    get { return _indexSection; }
    set
    {
      // Only y ≥ x is kept here; the upper bound on y is applied in SectionIndexPoints.
      value.x = Mathf.Clamp(value.x, 0, Points.Count - 1);
      value.y = Mathf.Max(value.y, value.x);
      if (_indexSection != value)
      {
        _indexSection = value;
        SetVerticesDirty();
      }
    }
  }

  /// <summary>
  /// With Points (0,0) and (0,100), width 50 and ExtendByWidth, the entries are 0 at (0,-25), 25 at
  /// (0,0), 125 at (0,100) and 150 at (0,125). Caped with CapedByWidth then finds cap points at 25
  /// and 125, which already exist, so the caps end exactly on the original endpoints.
  /// </summary>
  List<Tuple<float, Vector2>> PointsData(out float lineLength)
  {
    List<Vector2> points;
    if (SectionMode == SectionModeEnum.Indexes)
    {
      points = SectionIndexPoints();
    }
    else
    {
      points = Points;
    }

    List<Tuple<float, Vector2>> pointsData = new List<Tuple<float, Vector2>>();

    lineLength = 0;

    // A single point, possible from an index section whose x and y fall on the same whole index,
    // gives an empty list and length 0.
    if (points.Count < 2)
    {
      return pointsData;
    }

    if (LineEnd == LineEndType.ExtendByWidth)
    {
      // The extra point sits half a width back along the first segment and distances start from
      // it, so the original first point sits at Width / 2.
      Vector2 added = points[0] + (points[0] - points[1]).normalized * Width / 2;

      pointsData.Add(lineLength, added);

      lineLength += Width / 2;
    }

    pointsData.Add(lineLength, points[0]);
    for (int i = 1; i < points.Count; i++)
    {
      lineLength += Vector2.Distance(points[i - 1], points[i]);
      pointsData.Add(lineLength, points[i]);
    }

    if (LineEnd == LineEndType.ExtendByWidth)
    {
      var added = points[points.Count - 1] + (points[points.Count - 1] - points[points.Count - 2]).normalized * Width / 2;

      lineLength += Width / 2;

      pointsData.Add(lineLength, added);
    }

    if (SectionMode == SectionModeEnum.Fraction)
    {
      // Full range skips the pass; otherwise distances are rebased so the kept section starts at 0
      // and lineLength becomes the section's length.
      if (FractionSection.x > 0 || FractionSection.y < 1)
      {
        pointsData = SectionPointsDataFraction(pointsData, lineLength, out lineLength);
      }
    }

    if (UVMode == UVModeEnum.Caped)
    {
      // Limiting the cap to half the length keeps the two cap points in order; the second search
      // starts where the first stopped.
      float capSize = Mathf.Min(CapSize, lineLength / 2);
      int insertedIndex;
      AddPointDataAtDistance(pointsData, 0, capSize, lineLength, out insertedIndex);
      AddPointDataAtDistance(pointsData, insertedIndex, lineLength - capSize, lineLength, out insertedIndex);
    }

    return pointsData;
  }

  /// <summary>
  /// With length 200, section (0.25, 0.75) and entries at 0, 100 and 200, start is 50 and end 150:
  /// the result is an interpolated point stored at 0, the middle entry at 50 and an interpolated
  /// point at 100.
  /// </summary>
  List<Tuple<float, Vector2>> SectionPointsDataFraction(List<Tuple<float, Vector2>> pointsData, float oldLineLength, out float lineLength)
  {
    List<Tuple<float, Vector2>> sectionedPoints = new List<Tuple<float, Vector2>>();

    lineLength = oldLineLength * (FractionSection.y - FractionSection.x);

    float start = FractionSection.x * oldLineLength;
    float end = FractionSection.y * oldLineLength;

    bool startAdded = FractionSection.x == 0;
    if (startAdded)
    {
      sectionedPoints.Add(pointsData[0]);
    }

    Tuple<float, Vector2> lastPoint = pointsData[0];

    for (int i = 1; i < pointsData.Count; i++)
    {
      var currPoint = pointsData[i];

      if (!startAdded)
      {
        // An entry exactly at start needs no interpolation; the block below adds it at distance 0.
        if (currPoint.Item1 == start)
        {
          startAdded = true;
        }
        else
        {
          startAdded = currPoint.Item1 > start;
          if (startAdded)
          {
            float fraction = Mathf.InverseLerp(lastPoint.Item1, currPoint.Item1, start);

            Vector2 interpolated = Vector2.Lerp(lastPoint.Item2, currPoint.Item2, fraction);

            sectionedPoints.Add(0, interpolated);
          }
        }

      }

      if (startAdded)
      {
        if (currPoint.Item1 <= end)
        {
          sectionedPoints.Add(currPoint.Item1 - start, currPoint.Item2);

          if (currPoint.Item1 == end)
          {
            return sectionedPoints;
          }
        }
        else
        {
          float fraction = Mathf.InverseLerp(lastPoint.Item1, currPoint.Item1, end);

          Vector2 interpolated = Vector2.Lerp(lastPoint.Item2, currPoint.Item2, fraction);

          sectionedPoints.Add(end - start, interpolated);

          return sectionedPoints;
        }
      }

      lastPoint = currPoint;
    }

    return sectionedPoints;
  }
  /// <summary>
  /// Return a list of points + interpolated edges if needed.
  /// </summary>
  /// <returns></returns>
  List<Vector2> SectionIndexPoints()
  {
    List<Vector2> sectionedPoints = new List<Vector2>();

    Vector2 indexSection = IndexSection;
    indexSection.x = Mathf.Clamp(indexSection.x, 0, Points.Count - 1);
    indexSection.y = Mathf.Clamp(indexSection.y, indexSection.x, Points.Count - 1);

    int firstIndex = (int)Mathf.Clamp(indexSection.x, 0, Points.Count - 1);
    int lastIndex = (int)Mathf.Clamp(indexSection.y, indexSection.x, Points.Count - 1);

    if (indexSection.x == firstIndex)
    {
      sectionedPoints.Add(Points[firstIndex]);
    }
    else
    {
      float fraction = indexSection.x - firstIndex;
      Vector2 interpolator = Vector2.Lerp(Points[firstIndex], Points[firstIndex + 1], fraction);
      sectionedPoints.Add(interpolator);
    }
    for (int i = firstIndex + 1; i <= lastIndex; i++)
    {
      sectionedPoints.Add(Points[i]);
    }
    if (indexSection.y != lastIndex)
    {
      float fraction = indexSection.y - lastIndex;
      Vector2 interpolator = Vector2.Lerp(Points[lastIndex], Points[lastIndex + 1], fraction);
      sectionedPoints.Add(interpolator);
    }

    return sectionedPoints;
  }

  /// <summary>
  /// Adds an interpolated entry at the given distance unless an entry already lies there or the
  /// distance is 0 or at least the length. insertionIndex reports where the entry is, or 0 on early
  /// return, so a later search can start from it.
  /// </summary>
  void AddPointDataAtDistance(List<Tuple<float, Vector2>> pointsData, int startIndex, float distance, float lineLength, out int insertionIndex)
  {
    insertionIndex = 0;
    if (distance == 0 || distance >= lineLength)
    {
      return;
    }

    Tuple<float, Vector2> lastPoint = pointsData[0];

    for (int index = startIndex; index < pointsData.Count; index++)
    {
      insertionIndex = index;

      var currentPoint = pointsData[index];

      if (currentPoint.Item1 == distance)
      {
        return;
      }

      if (currentPoint.Item1 > distance)
      {
        float fraction = Mathf.InverseLerp(lastPoint.Item1, currentPoint.Item1, distance);

        Vector2 interpolated = Vector2.Lerp(lastPoint.Item2, currentPoint.Item2, fraction);

        pointsData.Insert(index, distance, interpolated);
        return;
      }
      lastPoint = currentPoint;
    }
  }

  /// <summary>
  /// Called each time the component needs to update its mesh.
  /// </summary>
  /// <param name="vh"></param>
  protected override void OnPopulateMesh(VertexHelper vh)
  {
    vh.Clear();

    // At least two points are needed, and the FractionSection check applies in every section mode.
    if (Points.Count >= 2)
    {
      if (FractionSection.x < FractionSection.y)
      {
        UIVertex vert = UIVertex.simpleVert;
        vert.color = color;

        var pointsData = PointsData(out float lineLength);

        for (int i = 0; i < pointsData.Count; i++)
        {
          Vector2 curr = pointsData[i].Item2;

          int prevIndex = Mathf.Clamp(i - 1, 0, pointsData.Count - 1);
          Vector2 prev = pointsData[prevIndex].Item2;
          Vector2 prevOffset = (curr - prev).normalized;

          int nextIndex = Mathf.Clamp(i + 1, 0, pointsData.Count - 1);
          Vector2 next = pointsData[nextIndex].Item2;
          Vector2 nextOffset = (next - curr).normalized;

          Vector2 dir;
          // First and last points, and points duplicating a neighbour, use one segment's
          // direction; other points average the directions of the two segments that meet there.
          if (i == 0 || curr == prev)
            dir = nextOffset;
          else if (i == pointsData.Count - 1 || curr == next)
            dir = prevOffset;
          else
            dir = (prevOffset + nextOffset) / 2;

          float uvTime = UVTime(pointsData[i], lineLength);

          // Each point gives a vertex on each side of the line, half the width away, with UV x of
          // 0 on one side and 1 on the other.
          vert.position = curr + dir.Rotate(90) * Width / 2;
          vert.uv0 = new Vector2(0, uvTime);
          vh.AddVert(vert);

          vert.position = curr + dir.Rotate(-90) * Width / 2;
          vert.uv0 = new Vector2(1, uvTime);
          vh.AddVert(vert);

          if (i > 0)
          {
            // Vertices 2i-2 and 2i-1 are the previous pair and 2i and 2i+1 the current one; for i
            // = 1 the quad is triangles (0,3,1) and (2,3,0).
            int baseIndex = 2 * i - 2;
            vh.AddTriangle(baseIndex, baseIndex + 3, baseIndex + 1);
            vh.AddTriangle(baseIndex + 2, baseIndex + 3, baseIndex);
          }


        }
      }
    }
  }

  /// <summary>
  /// Stretched maps distance linearly to 0..1. Caped maps the first CapSize, at most half the
  /// length, to 0..0.5 and the last CapSize to 0.5..1. The middle is pinned at 0.5. Length 200 and
  /// cap 25 give 10→0.2, 100→0.5, 190→0.8; length 40 caps at 20, which gives 0.5.
  /// </summary>
  float UVTime(Tuple<float, Vector2> pointData, float lineLength)
  {
    switch (UVMode)
    {
      case UVModeEnum.Stretched:
        return pointData.Item1 / lineLength;

      case UVModeEnum.Caped:
        float capSize = Mathf.Min(CapSize, lineLength / 2);

        if (pointData.Item1 < capSize)
          return pointData.Item1 / capSize * 0.5f;

        if (pointData.Item1 > lineLength - capSize)
          return (pointData.Item1 - lineLength + capSize) / capSize * 0.5f + 0.5f;

        return 0.5f;
    }

    return 0;
  }

  public UILineRenderer()
  {
    // These assignments run after the field initialisers, so the default width is 50, not 1; the
    // default line goes straight up 100 units from the origin.
    _points = new List<Vector2>
    {
      Vector2.zero,
      new Vector2(0, 100)
    };
    _width = 50;
    _capSize = 25;
    _fractionSection = new Vector2(0, 1);
    _indexSection = new Vector2(0, 1);
  }
}
