using System;
using UnityEngine;

/// <summary>
/// Fog colour of one environment; DesignManager.tintColours holds one per EnvironmentType.
/// </summary>
[Serializable]
public class EnvironmentTint
{
    public EnvironmentType environmentType;
    public Color fogTintColour = new Color(0.5f, 0.5f, 0.5f, 1f);
}
