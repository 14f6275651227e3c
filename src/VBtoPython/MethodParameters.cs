/*
 * Answers questions about known method and property names, and rewrites method calls in source
 * lines, by consulting two rule lists, QuickMethods.All and Methods.All. Where both lists are
 * consulted, QuickMethods is tried first and Methods only when nothing in it matched, so a
 * QuickMethods rule wins for the same name. The single Instance keeps a cache of property-name
 * answers that lasts until ClearCache is called. ConvertMethodCalls scans dots left to right and
 * needs parentheses after the name, while ConvertMethodNames scans right to left and also handles
 * full names and property access; both stop early when App.IsCanceling is set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace VBtoPython
{
    public sealed class MethodParameters : CommonMethodParameters
    {
        /// <summary>
        /// Maps a name to whether any rule lists it as a property. Negative answers are stored too,
        /// so each name is scanned against the rule lists at most once until ClearCache. Keys use
        /// the dictionary's default string comparison, not IdentifierComparer.
        /// </summary>
        private readonly Dictionary<string, bool> propertyNameCache = new Dictionary<string, bool>();

        private MethodParameters() // Singleton prevents accidental default constructor
        {
        }

        public static readonly MethodParameters Instance = new MethodParameters();

        /// <summary>
        /// Drops every cached answer; without this, IsPropertyName keeps returning its earlier
        /// result even if the rule lists would now answer differently.
        /// </summary>
        internal void ClearCache()
        {
            propertyNameCache.Clear();
        }

        internal bool IsPropertyName(string name)
        {
            // A cache hit returns at once; the Add calls below cannot meet an existing key because
            // this lookup has just missed.
            if (propertyNameCache.TryGetValue(name, out var value))
                return value;

            foreach (var method in QuickMethods.All) // QuickMethods
            {
                if (method.PropertyNames != null)
                {
                    foreach (var propertyName in method.PropertyNames)
                    {
                        // The first rule whose PropertyNames match under IdentifierComparer ends
                        // the search; rules with null PropertyNames are skipped.
                        if (IdentifierComparer.AreEqual(name, propertyName))
                        {
                            propertyNameCache.Add(name, true);
                            return true;
                        }
                    }
                }
            }

            foreach (var method in Methods.All) // Methods
            {
                if (method.PropertyNames != null)
                {
                    foreach (var propertyName in method.PropertyNames)
                    {
                        if (IdentifierComparer.AreEqual(name, propertyName))
                        {
                            propertyNameCache.Add(name, true);
                            return true;
                        }
                    }
                }
            }

            propertyNameCache.Add(name, false);
            return false;
        }

        /// <summary>
        /// Returns the first non-null result, or null when no rule matches the name with that
        /// argument count.
        /// </summary>
        internal MethodCallInfo GetMethodCallInfo(string methodName, int argumentCount)
        {
            foreach (var method in QuickMethods.All) // QuickMethods
            {
                var methodCallQuickMethodInfo = method.GetMethodCallInfo(methodName, argumentCount);
                if (methodCallQuickMethodInfo != null)
                    return methodCallQuickMethodInfo;
            }

            foreach (var method in Methods.All) // Methods
            {
                var methodCallQuickMethodInfo = method.GetMethodCallInfo(methodName, argumentCount);
                if (methodCallQuickMethodInfo != null)
                    return methodCallQuickMethodInfo;
            }

            return null;
        }

        /// <summary>
        /// Same search as GetMethodCallInfo, limited to Methods.All.
        /// </summary>
        internal MethodCallInfo GetMethodCallInfoFromMethods(string methodName, int argumentCount)
        {
            foreach (var method in Methods.All) // Methods
            {
                var methodCallQuickMethodInfo = method.GetMethodCallInfo(methodName, argumentCount);
                if (methodCallQuickMethodInfo != null)
                    return methodCallQuickMethodInfo;
            }

            return null;
        }

        /// <summary>
        /// Same search as GetMethodCallInfo, limited to QuickMethods.All.
        /// </summary>
        internal MethodCallInfo GetMethodCallInfoFromQuickMethods(string methodName, int argumentCount)
        {
            foreach (var method in QuickMethods.All) // QuickMethods
            {
                var methodCallQuickMethodInfo = method.GetMethodCallInfo(methodName, argumentCount);
                if (methodCallQuickMethodInfo != null)
                    return methodCallQuickMethodInfo;
            }

            return null;
        }

        internal bool IsMethodCall(string methodName, int argumentCount)
        {
            foreach (var method in QuickMethods.All) // QuickMethods
            {
                if (method.IsMethodCall(methodName, argumentCount))
                    return true;
            }

            foreach (var method in Methods.All) // Methods
            {
                if (method.IsMethodCall(methodName, argumentCount))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks Methods.All only, so a name that appears only in QuickMethods gives false here
        /// and true from IsQuickMethodName.
        /// </summary>
        internal bool IsMethodName(string name)
        {
            foreach (var method in Methods.All) // Methods
            {
                if (method.HasName(name))
                    return true;
            }

            return false;
        }

        internal bool IsQuickMethodName(string name)
        {
            foreach (var method in QuickMethods.All) // QuickMethods
            {
                if (method.HasName(name))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// On a miss every string output is set to "" rather than null, and isProperty to false.
        /// </summary>
        internal bool TryGetMethodCallInfo(string methodName, int argumentCount, out string newName, out bool isProperty, out string newType, out string requiredImport, out string note)
        {
            var methodCallQuickMethodInfo = GetMethodCallInfo(methodName, argumentCount);
            if (methodCallQuickMethodInfo != null)
            {
                newName = methodCallQuickMethodInfo.NewName;
                isProperty = methodCallQuickMethodInfo.IsProperty;
                newType = methodCallQuickMethodInfo.NewType;
                requiredImport = methodCallQuickMethodInfo.RequiredImport;
                note = methodCallQuickMethodInfo.Note;
                return true;
            }
            newName = "";
            isProperty = false;
            newType = "";
            requiredImport = "";
            note = "";
            return false;
        }

        /// <summary>
        /// Only the first rule whose TryGetReturnCasts succeeds contributes, even when its output
        /// is null or empty. The list is created only when a cast is added, so a caller passing
        /// null still has null when nothing was found; otherwise casts are appended to the caller's
        /// list.
        /// </summary>
        internal void AddReturnCastsFromMethods(string methodName, int argumentCount, ref List<MethodReturnCast> returnCasts)
        {
            foreach (var method in Methods.All) // Methods
            {
                List<MethodReturnCast> output;
                if (method.TryGetReturnCasts(methodName, argumentCount, out output))
                {
                    if (output == null)
                        break;
                    foreach (var methodReturnCast in output)
                    {
                        if (returnCasts == null)
                            returnCasts = new List<MethodReturnCast>();
                        returnCasts.Add(methodReturnCast);
                    }
                    break;
                }
            }
        }

        internal void AddReturnCastsFromQuickMethods(string methodName, int argumentCount, ref List<MethodReturnCast> returnCasts)
        {
            foreach (var method in QuickMethods.All) // QuickMethods
            {
                List<MethodReturnCast> output;
                if (method.TryGetReturnCasts(methodName, argumentCount, out output))
                {
                    if (output == null)
                        break;
                    foreach (var methodReturnCast in output)
                    {
                        if (returnCasts == null)
                            returnCasts = new List<MethodReturnCast>();
                        returnCasts.Add(methodReturnCast);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rewrites calls of the form .Name( in line. Each dot outside strings is taken left to
        /// right, and the identifier after it must be followed, after any spaces, by '('. The first
        /// QuickMethods rule whose ConvertMethodCall returns true handles the call, and Methods
        /// rules are tried only if none did. Rules may change line, lineIndex and modified through
        /// ref.
        /// </summary>
        internal void ConvertMethodCalls(ref string line, StringBuilder output, List<string> lines, ref int lineIndex, bool isStatement, string indentation, Dictionary<string, int> counters, ref bool modified, bool option, ConversionPass.State state)
        {
            if (line.IndexOf('(') == -1) // A method call needs an opening parenthesis
                return;

            int indexOfDot = -1;
            while ((indexOfDot = StringUtilities.IndexOfOutsideStrings(line, '.', indexOfDot + 1)) > -1)
            {
                if (App.IsCanceling) // MultiThreadState.Canceling
                    return;

                var methodName = Identifiers.GetIdentifierAt(line, indexOfDot + 1);

                // continue resumes the search one character past this dot, so a dot without an
                // identifier after it is simply passed over.
                if (methodName.Length == 0) // there is no valid identifier after the last dot
                    continue;

                int methodNameStart = indexOfDot + 1;

                int afterMethodName = methodNameStart + methodName.Length;
                // The end-of-line test keeps NextNonSpaceChar from being asked about a position
                // past the text when the name ends the line.
                if (afterMethodName != line.Length && StringUtilities.NextNonSpaceChar(line, afterMethodName) == '(') // The method name has open parentheses afterward
                {
                    bool replaced = false;
                    foreach (var method in QuickMethods.All) // QuickMethods
                    {
                        if (method.ConvertMethodCall(ref line, output, lines, ref lineIndex, isStatement, indentation, counters, methodName, methodNameStart, ref modified, option, state))
                        {
                            // After a rewrite the next search starts two characters past this
                            // dot's index in the changed line. Example: dot at 5, indexOfDot
                            // becomes 6, next search from 7.
                            ++indexOfDot;
                            replaced = true;
                            break;
                        }
                    }
                    if (!replaced)
                    {
                        foreach (var method in Methods.All) // Methods
                        {
                            if (method.ConvertMethodCall(ref line, output, lines, ref lineIndex, isStatement, indentation, counters, methodName, methodNameStart, ref modified, option, state))
                            {
                                ++indexOfDot;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans dotted names right to left, so in a chain such as a.b.c the name c is tried before
        /// b. For each rule the full-name, call and property-access conversions are tried in that
        /// order, and the first success ends the rule loop.
        /// </summary>
        internal void ConvertMethodNames(ref string line, bool isStatement, string indentation)
        {
            // Dotted names are searched starting from the end of the string.
            int indexOfDot = line.Length;
            while ((indexOfDot = StringUtilities.LastIndexOfOutsideStrings(line, '.', indexOfDot - 1)) > -1) // searches from the end of the string
            {
                if (App.IsCanceling) // MultiThreadState.Canceling
                    return;

                var methodName = Identifiers.GetIdentifierAt(line, indexOfDot + 1);

                // continue searches again from one character left of this dot.
                if (methodName.Length == 0) // there is no valid identifier after the last dot
                    continue;

                int methodNameStart = indexOfDot + 1;

                {
                    bool replaced = false;
                    foreach (var method in QuickMethods.All) // QuickMethods
                    {
                        if (method.TryConvertFullName(ref line, isStatement, indentation, methodName, ref methodNameStart))
                        {
                            // Converters may move methodNameStart through ref. If the rewrite
                            // still starts after the dot, scanning resumes to its left: dot at 10,
                            // start 11, indexOfDot 10, next search from 9. If it starts at or
                            // before the dot, the whole changed line is rescanned from its end.
                            indexOfDot = methodNameStart > indexOfDot ? methodNameStart - 1 : line.Length; // restart from the end if the replacement starts at or before the dot
                            replaced = true;
                            break;
                        }
                        if (method.TryConvertCall(ref line, isStatement, indentation, methodName, ref methodNameStart))
                        {
                            indexOfDot = methodNameStart > indexOfDot ? methodNameStart - 1 : line.Length;
                            replaced = true;
                            break;
                        }
                        if (method.TryConvertPropertyAccess(ref line, isStatement, indentation, methodName, ref methodNameStart))
                        {
                            indexOfDot = methodNameStart > indexOfDot ? methodNameStart - 1 : line.Length;
                            replaced = true;
                            break;
                        }
                    }

                    // When no rule matched, indexOfDot is unchanged and the loop moves on to the
                    // next dot to the left.
                    if (!replaced)
                    {
                        foreach (var method in Methods.All) // Methods
                        {
                            if (method.TryConvertFullName(ref line, isStatement, indentation, methodName, ref methodNameStart))
                            {
                                indexOfDot = methodNameStart > indexOfDot ? methodNameStart - 1 : line.Length;
                                replaced = true;
                                break;
                            }
                            if (method.TryConvertCall(ref line, isStatement, indentation, methodName, ref methodNameStart))
                            {
                                indexOfDot = methodNameStart > indexOfDot ? methodNameStart - 1 : line.Length;
                                replaced = true;
                                break;
                            }
                            if (method.TryConvertPropertyAccess(ref line, isStatement, indentation, methodName, ref methodNameStart))
                            {
                                indexOfDot = methodNameStart > indexOfDot ? methodNameStart - 1 : line.Length;
                                replaced = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the last identifier in line is a call that some rule recognises.
        /// GetLastIdentifier may change line through ref. An identifier that needs no parentheses,
        /// is empty, or ends with a square bracket is rejected before any rule is asked.
        /// </summary>
        internal bool IsKnownMethodCall(string line)
        {
            MethodCallParser.GetLastIdentifier(ref line, out var identifier, out var endIndexExclusive, out var methodCallRequiresParentheses, out var endsWithSquareBracket);
            if (!methodCallRequiresParentheses || identifier.Length == 0)
                return false;
            if (endsWithSquareBracket)
                return false;

            // The same three locals, starting null, go by ref to every matcher in both loops, so
            // whatever one matcher stores in them is what the next one receives.
            string methodCalled = null;
            string methodCalledExtended = null;
            string methodCalledExtended2 = null;

            foreach (var method in QuickMethods.All) // QuickMethods
            {
                if (method.MatchesMethodCall(line, endIndexExclusive, ref methodCalled, ref methodCalledExtended, ref methodCalledExtended2, identifier))
                    return true;
            }

            foreach (var method in Methods.All) // Methods
            {
                if (method.MatchesMethodCall(line, endIndexExclusive, ref methodCalled, ref methodCalledExtended, ref methodCalledExtended2, identifier))
                    return true;
            }

            return false;
        }
    }
}
