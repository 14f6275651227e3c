using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// A parameter as named and omitted arguments need it: a ParameterInfo (MethodParameterBase), as the code
/// model and the member converters keep it, or an array's rank specifier.
/// </summary>
internal interface IParameter
{
    string Name { get; }
    bool IsOptional { get; }
    string DefaultValue { get; }
}

/// <summary>
/// Named and omitted arguments: with parameters a, b and an optional c = 0, "1, b := 2" is
/// "1, 2, 0"; "(, b)" with an optional a = 3 is "3, b".
/// </summary>
internal static partial class OptionalArguments
{
    private static readonly Regex Named = new Regex(@"^\s*\[?(\w+)\]?\s*:=(.*)$", RegexOptions.Singleline);

    /// <summary>
    /// Puts named arguments in their parameters' places; with any named one, the list gets a
    /// place for every parameter, those not given left empty. positions receives the parameter
    /// each argument went to. failed when a name is no parameter's.
    /// </summary>
    public static void ExpandNamedArguments(ref string argumentText, int parameterCount, IReadOnlyList<IParameter> parameters, out List<int> positions, out bool failed)
    {
        positions = new List<int>();
        failed = false;
        List<string> parts = ModelLexer.SplitTopLevel(argumentText, ',').Select(p => p.Trim()).ToList();
        if (!parts.Any(p => Named.IsMatch(p)))
        {
            positions.AddRange(Enumerable.Range(0, parts.Count));
            return;
        }
        string[] placed = new string[Math.Max(parameterCount, parts.Count)];
        int position = 0;
        foreach (string part in parts)
        {
            Match named = Named.Match(part);
            int index = named.Success ? parameters.ToList().FindIndex(p => string.Equals(p.Name, named.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) : position++;
            if (index < 0)
            {
                failed = true;
                return;
            }
            placed[index] = named.Success ? named.Groups[2].Value.Trim() : part;
            positions.Add(index);
        }
        argumentText = string.Join(", ", placed.Take(parameterCount).Select(a => a ?? ""));
    }

    /// <summary>
    /// Fills the empty arguments with their optional parameters' defaults; failed when one is not
    /// optional. A null list is a call with no arguments, which has none missing.
    /// </summary>
    public static void FillMissing(IReadOnlyList<IParameter> parameters, string[] arguments, ref bool filled, out bool failed)
    {
        failed = false;
        if (arguments == null)
            return;
        for (int i = 0; i < arguments.Length; i++)
        {
            if (arguments[i].Trim().Length > 0)
                continue;
            if (i >= parameters.Count || !parameters[i].IsOptional)
            {
                failed = true;
                return;
            }
            arguments[i] = parameters[i].DefaultValue;
            filled = true;
        }
    }
}
