/*
 * Turns a VB type name, its type-argument text and its array-rank suffix into a Python type hint
 * string, and flags on the RequiredImports object which typing names the result uses. Built-in
 * integer, floating and boolean types become int, float and bool and are not made optional. Any
 * other type first converts its own type arguments recursively, with isTypeArgument set, and then
 * maps to List, Dict, Callable, a bare inner type or its own name. Optional and List wrappers are
 * added afterwards according to the NonNullableTypeArguments option. IsDelegateType picks the
 * Callable branch by checking user-declared delegates and then framework delegates.
 */
using System;
using System.Collections.Generic;

internal static class HelperMethodsVBToPython
{
    public static string ConvertTypeName(string typeName, string typeArguments, string arrayRank, PythonConverter.RequiredImports requiredImports, bool isTypeArgument = false)
    {
        // Reference types start as nullable; only the value-type cases clear this flag, so only
        // they escape the Optional wrapping below.
        bool nullable = true;
        string converted_to;

        switch (typeName)
        {
            case "String":
            case "System.String":
                converted_to = "str";
                break;
            case "Object":
            case "System.Object":
                converted_to = "object";
                break;
            case "Integer":
            case "Int32":
            case "System.Int32":
            case "UInteger":
            case "UInt32":
            case "System.UInt32":
            case "Long":
            case "Int64":
            case "System.Int64":
            case "ULong":
            case "UInt64":
            case "System.UInt64":
            case "Short":
            case "Int16":
            case "System.Int16":
            case "UShort":
            case "UInt16":
            case "System.UInt16":
            case "SByte":
            case "System.SByte":
            case "Byte":
            case "System.Byte":
                converted_to = "int";
                nullable = false;
                break;
            case "Single":
            case "System.Single":
            case "Double":
            case "System.Double":
                converted_to = "float";
                nullable = false;
                break;
            case "Boolean":
            case "System.Boolean":
                converted_to = "bool";
                nullable = false;
                break;
            default:
                string type_args = "";
                if (typeArguments.Length > 0)
                {
                    // Each argument is split into its own name, type-argument text and rank, then
                    // converted. So an argument that is itself generic or an array nests
                    // correctly, and it also sets any imports it needs.
                    List<string> args = TypeArgumentParser.SplitTypeArguments(typeArguments);
                    for (int i = 0; i < args.Count; i++)
                    {
                        if (i > 0)
                        {
                            type_args += ", ";
                        }

                        string type;
                        string mods;
                        string rank;
                        TypeNameParser.ParseTypeName(args[i], out type, out mods, out rank);
                        type_args += ConvertTypeName(type, mods, rank, requiredImports, true);
                    }
                }

                if (CollectionTypes.IsListType(typeName))
                {
                    converted_to = "List";
                    if (requiredImports != null)
                    {
                        requiredImports.NeedsListImport = true;
                    }
                }
                else if (CollectionTypes.IsDictionaryType(typeName))
                {
                    converted_to = "Dict";
                    if (requiredImports != null)
                    {
                        requiredImports.NeedsDictImport = true;
                    }
                }
                else if (NullableTypes.IsNullableType(typeName))
                {
                    // For a Nullable type the result is just its converted argument, and type_args
                    // is cleared so no brackets are added. Nullable(Of Integer) gives "int" here
                    // and becomes "Optional[int]" in the nullable step, since the flag is still
                    // true.
                    converted_to = type_args;
                    type_args = "";
                }
                else if (IsDelegateType(typeName, TypeArgumentParser.CountTypeArguments(typeArguments)))
                {
                    converted_to = "Callable";
                    type_args = FrameworkDelegates.CallableArguments(typeName, type_args);
                    if (requiredImports != null)
                    {
                        requiredImports.NeedsCallableImport = true;
                    }
                }
                else
                {
                    // Unknown types pass through under their VB name, with any converted arguments
                    // appended in brackets.
                    converted_to = typeName;
                }

                if (type_args.Length > 0)
                {
                    converted_to += "[" + type_args + "]";
                }

                break;
        }

        if (nullable)
        {
            // Wrapping happens whenever the option is off. When it is on, wrapping happens only
            // for a type that is neither a type argument nor an array element type.
            if (!isTypeArgument || !Options.Python.NonNullableTypeArguments)
            {
                if (arrayRank.Length == 0 || !Options.Python.NonNullableTypeArguments)
                {
                    // This check stops a double Optional. With the option off, an inner reference
                    // type already comes back as "Optional[str]", so a Nullable of it is not
                    // wrapped again.
                    if (!StringMethods.StartsWith(converted_to, "Optional["))
                    {
                        converted_to = "Optional[" + converted_to + "]";
                        if (requiredImports != null)
                        {
                            requiredImports.NeedsOptionalImport = true;
                        }
                    }
                }
            }
        }

        // For String with a non-empty rank, with the option on and not a type argument, the wrap
        // above is skipped and the result is "Optional[List[str]]". With the option off it is
        // "Optional[List[Optional[str]]]".
        if (arrayRank.Length > 0)
        {
            if (isTypeArgument && Options.Python.NonNullableTypeArguments)
            {
                converted_to = "List[" + converted_to + "]";
            }
            else
            {
                converted_to = "Optional[List[" + converted_to + "]]";
                if (requiredImports != null)
                {
                    requiredImports.NeedsOptionalImport = true;
                }
            }

            if (requiredImports != null)
            {
                requiredImports.NeedsListImport = true;
            }
        }

        return converted_to;
    }

    /// <summary>
    /// Returns true if either registry recognises the name with that type-argument count. The user
    /// registry is consulted first.
    /// </summary>
    public static bool IsDelegateType(string typeName, int typeArgumentCount)
    {
        if (UserDelegates.Instance.IsDelegate(typeName, typeArgumentCount))
        {
            return true;
        }

        if (FrameworkDelegates.Instance.IsDelegateType(typeName, typeArgumentCount))
        {
            return true;
        }

        return false;
    }
}
