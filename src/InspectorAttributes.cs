using UnityEngine;

// Inspector drawing hints of the project. They only change how fields look in the editor, so they
// carry no behaviour here.

/// <summary>A LocalizedString shown with one tab per locale.</summary>
public class LocaleTabAttribute : PropertyAttribute { }

/// <summary>A bool shown as a two-way switch, optionally with a label for each side.</summary>
public class BooleanSwitchAttribute : PropertyAttribute
{
    public BooleanSwitchAttribute() { }
    public BooleanSwitchAttribute(string trueLabel, string falseLabel) { }
}

/// <summary>A Rect shown with its min, max, center and size.</summary>
public class DetailedRectAttribute : PropertyAttribute { }

/// <summary>A Vector2 direction picked on a dial of the given size.</summary>
public class RadialSliderAttribute : PropertyAttribute
{
    public RadialSliderAttribute(float size) { }
}

/// <summary>An int picked from the names given by the named member.</summary>
public class IntEnumPopupAttribute : PropertyAttribute
{
    public IntEnumPopupAttribute(string namesGetter) { }
}

/// <summary>A string picked from the names given by the named member.</summary>
public class StringEnumPopupAttribute : PropertyAttribute
{
    public StringEnumPopupAttribute(string namesGetter) { }
}

/// <summary>A dictionary whose string keys are shown as a tree split at the separator.</summary>
public class DictionaryHierarchyAttribute : PropertyAttribute
{
    public DictionaryHierarchyAttribute(char separator) { }
}

/// <summary>A string holding a save variable path.</summary>
public class SaveLocationAttribute : PropertyAttribute { }
