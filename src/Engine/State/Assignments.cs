/// <summary>
/// The target of an assignment statement: the reference that starts the statement (after its
/// qualifier) with its argument list, followed by an assignment operator ("=", "+=", ...).
/// </summary>
internal static class AssignmentDetector
{
    public static bool IsAssignmentTarget(string code, string name, int nameIndex)
    {
        int dot = ModelLexer.PrevNonSpace(code, nameIndex);
        int start = dot > -1 && code[dot] == '.' && (dot == 0 || code[dot - 1] != '.') ? ModelLexer.QualifierStart(code, dot) : nameIndex;
        if (nameIndex < 0 || code.Substring(0, start).Trim().Length > 0)
            return false;
        int end = nameIndex + name.Length, open = ModelLexer.NextNonSpace(code, end);
        int close = open > -1 && code[open] == '(' ? ModelLexer.MatchClose(code, open) : -1;
        if (close > -1)
            end = close + 1;
        int equals = ModelLexer.AssignmentIndex(code, out _);
        return equals >= end && code.Substring(end, equals - end).Trim().Length == 0;
    }
}

internal static partial class AssignmentParser
{
    /// <summary>
    /// A plain assignment to the name at nameIndex: the target and the value assigned.
    /// </summary>
    public static bool TryGetAssignment(string code, string name, int nameIndex, out string assignedValue, out string assignmentTarget)
    {
        assignedValue = assignmentTarget = "";
        int equals = ModelLexer.AssignmentIndex(code, out string op);
        if (op.Length > 0 || !AssignmentDetector.IsAssignmentTarget(code, name, nameIndex))
            return false;
        assignmentTarget = code.Substring(0, equals).Trim();
        assignedValue = code.Substring(equals + 1).Trim();
        return true;
    }
}

/// <summary>
/// A property read or written through its accessor methods: "p = v" becomes "set_p(v)",
/// "p(i) = v" "set_p(i, v)", a read "x = p(i)" "x = get_p(i)".
/// </summary>
internal static class PropertyAccessorConverter
{
    public static string SetterCall(string setter, string arguments, string value) => setter + "(" + (arguments.Length > 0 ? arguments + ", " : "") + value + ")";

    public static void ConvertToSetterCall(ref string code, string name, int nameIndex, string assignmentTarget, string assignedValue, string setterName)
    {
        int open = ModelLexer.NextNonSpace(code, nameIndex + name.Length);
        int close = open > -1 && code[open] == '(' ? ModelLexer.MatchClose(code, open) : -1;
        code = code.Substring(0, nameIndex) + SetterCall(setterName, close > open ? code.Substring(open + 1, close - open - 1).Trim() : "", assignedValue);
    }

    public static void ConvertToAccessorCalls(ref string code, string name, string setterName, string getterName, int nameIndex)
    {
        if (setterName.Length > 0 && AssignmentParser.TryGetAssignment(code, name, nameIndex, out string value, out string target))
            ConvertToSetterCall(ref code, name, nameIndex, target, value, setterName);
        else if (getterName.Length > 0 && !AssignmentDetector.IsAssignmentTarget(code, name, nameIndex))
        {
            int open = ModelLexer.NextNonSpace(code, nameIndex + name.Length);
            code = code.Substring(0, nameIndex) + getterName + (open > -1 && code[open] == '(' ? "" : "()") + code.Substring(nameIndex + name.Length);
        }
    }
}
