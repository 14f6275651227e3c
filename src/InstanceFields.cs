/*
 * Collects instance-field declaration lines per class name in a static dictionary, keyed by the
 * class name current at each call, and later splices one class's collected lines into an output
 * line list. Reset clears the store between runs. Fields must be added for a class before
 * InsertInstanceFields runs for it, or nothing is emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class InstanceFields
{
    private static readonly Dictionary<string, List<string>> instanceFieldsByClass = new Dictionary<string, List<string>>();

    public static void Reset()
    {
        instanceFieldsByClass.Clear();
    }
        
    /// <summary>
    /// The index is incremented before each insert, so a comment heading, each field, and then a
    /// blank line go after the original position in that order. On return, index points at the
    /// blank line. This is a no-op for a class with no fields.
    /// </summary>
    public static void InsertInstanceFields(List<string> lines, ref int index, string indent)
    {
        string class_name = CurrentClass.Instance.ClassName;
        if (instanceFieldsByClass.ContainsKey(class_name))
        {
            index++;
            lines.Insert(index, indent + Comments.LinePrefix + "instance fields found by VB to Python Converter:");

            foreach (string field in instanceFieldsByClass[class_name])
            {
                index++;
                lines.Insert(index, indent + field);
            }

            index++;
            lines.Insert(index, "");
        }
    }
        
    public static void AddInstanceField(string field)
    {
        string class_name = CurrentClass.Instance.ClassName;
        if (!instanceFieldsByClass.ContainsKey(class_name))
        {
            instanceFieldsByClass.Add(class_name, new List<string>());
        }

        // Fields are trimmed before the duplicate check, so lines that differ only in surrounding
        // whitespace are stored once.
        if (!instanceFieldsByClass[class_name].Contains(field.Trim()))
        {
            instanceFieldsByClass[class_name].Add(field.Trim());
        }
    }
        
    public static bool CurrentClassHasInstanceFields
    {
        get
        {
            return (CurrentClass.Instance.ClassName.Length > 0 && instanceFieldsByClass.ContainsKey(CurrentClass.Instance.ClassName));
        }
    }
        
    public static bool HasFieldsOutsideClass
    {
        get
        {
            // The empty key holds fields added while no class name was current.
            return (instanceFieldsByClass.ContainsKey(""));
        }
    }
}
