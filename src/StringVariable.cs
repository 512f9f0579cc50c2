/*
 * Holds a named text value and swaps its bracketed placeholders into strings.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class StringVariable
{
    public string name;
    public string value;
    
    public static string FormatText(string text, List<StringVariable> variables)
    {
        DebugUI.Instance.Print( "FormatText" );
        
        string result = text;
        
        foreach ( StringVariable variable in variables )
        {
            // Placeholders are replaced in list order; name "pet" and value "cat" turn "my [pet]"
            // into "my cat".
            string formatStr = "[" + variable.name + "]";
            result = result.Replace(formatStr, variable.value);
        }
        
        return result;
    }
}
