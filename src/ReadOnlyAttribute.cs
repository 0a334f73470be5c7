using UnityEngine;

/// <summary>
/// Allows you to make a readonly property in the inspector.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute { }
