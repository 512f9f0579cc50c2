using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A named variable and the values it can take, in config order.
/// </summary>
[System.Serializable]
public class VariableDefinition
{
    /// <purpose>defines the variable as a string</purpose>
    /// <context> Variable Data Member </context>
    public string name;

    /// <purpose>defines the possible values for variable as a list of strings </purpose>
    /// <context> Variable Data Member </context>
    public List<string> possibleValues = new List<string>();
}
