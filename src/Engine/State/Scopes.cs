using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The nesting level of local-variable scopes in the current method: each block opens one.
/// Level is the depth locals are recorded at.
/// </summary>
internal sealed class VariableScopes
{
    public int Level { get; private set; }

    public void Push() => Level++;

    public void Pop()
    {
        if (Level > 0)
            Level--;
    }

    public void Reset() => Level = 0;
}

/// <summary>
/// Follows whether the end of a function can be reached without a return, so that a default
/// return is added only where Python would otherwise fall off the end. Each If, Select or Try is a
/// frame of alternative branches; a return or throw ends the current path.
/// </summary>
internal sealed class ReturnPathTracker
{
    private sealed class Frame
    {
        public bool Entry, AnyBranchReachesEnd, CanBeSkipped;
    }

    private List<Frame> frames = new List<Frame>();

    /// <summary>
    /// True while the code being converted can still be reached; set to false by a return.
    /// </summary>
    public bool ReachesEnd { get; set; } = true;
    public bool IsReachable { get => ReachesEnd; set => ReachesEnd = value; }

    /// <summary>
    /// Opens a construct. canBeSkipped is true for a conditional (If, Case), whose branches may all
    /// be passed over until an Else shows up, and false for Try, whose body always runs.
    /// </summary>
    public void PushBranch(bool canBeSkipped)
    {
        frames.Add(new Frame { Entry = ReachesEnd, CanBeSkipped = canBeSkipped });
    }

    /// <summary>
    /// Starts the next branch of the open construct. isUnconditional is true for Else and Case
    /// Else, after which the construct can no longer be skipped.
    /// </summary>
    public void NextBranch(bool isUnconditional)
    {
        if (frames.Count == 0)
            return;
        Frame frame = frames[frames.Count - 1];
        frame.AnyBranchReachesEnd |= ReachesEnd;
        ReachesEnd = frame.Entry;
        if (isUnconditional)
            frame.CanBeSkipped = false;
    }

    public void PopBranch()
    {
        if (frames.Count == 0)
            return;
        Frame frame = frames[frames.Count - 1];
        frames.RemoveAt(frames.Count - 1);
        ReachesEnd = frame.Entry && (frame.AnyBranchReachesEnd || ReachesEnd || frame.CanBeSkipped);
    }

    public ReturnPathTracker Clone => new ReturnPathTracker
    {
        ReachesEnd = ReachesEnd,
        frames = frames.Select(f => new Frame { Entry = f.Entry, AnyBranchReachesEnd = f.AnyBranchReachesEnd, CanBeSkipped = f.CanBeSkipped }).ToList()
    };
}

/// <summary>
/// An open block of the main pass. Lines queued with AddBeforeClose and AddAfterClose are written
/// around the block's closing line, indented like it, for example the test of an exit flag after
/// an inner loop. A Try block also remembers whether return paths were tracked before its Finally.
/// </summary>
internal sealed class BlockInfo
{
    public readonly BlockType Type;
    public readonly bool ConvertedToIf;
    public bool InFinally { get; private set; }
    public bool SavedReturnTracking { get; private set; }
    private List<string> beforeClose = new List<string>();
    private List<string> afterClose = new List<string>();

    public BlockInfo(BlockType type, bool convertedToIf = false)
    {
        Type = type;
        ConvertedToIf = convertedToIf;
    }

    public void AddBeforeClose(string line) => beforeClose.Add(line);

    public void AddAfterClose(string line) => afterClose.Add(line);

    public void EnterFinally(bool trackingReturnPaths)
    {
        InFinally = true;
        SavedReturnTracking = trackingReturnPaths;
    }

    public void BeforeClose(string closingLine, StringBuilder output, BlockType closedType) => Write(beforeClose, closingLine, output, closedType);

    public void Close(string closingLine, StringBuilder output, BlockType closedType) => Write(afterClose, closingLine, output, closedType);

    private void Write(List<string> queued, string closingLine, StringBuilder output, BlockType closedType)
    {
        if (closedType != Type)
            return;
        string indentation = closingLine.Substring(0, closingLine.Length - closingLine.TrimStart().Length);
        foreach (string line in queued)
            output.Append("\r\n" + indentation + line);
        queued.Clear();
    }

    public BlockInfo Clone
    {
        get
        {
            BlockInfo copy = (BlockInfo)MemberwiseClone();
            copy.beforeClose = new List<string>(beforeClose);
            copy.afterClose = new List<string>(afterClose);
            return copy;
        }
    }
}

/// <summary>
/// The code model's memory of what expressions resolved to. What a name means can change with the
/// line, the method (its parameters and locals), the type and the file, so each reset forgets
/// what was learned in that scope.
/// </summary>
internal static class ScopeTracker
{
    private static readonly Dictionary<string, (TypeSymbol Type, bool TypeAccess)> resolved = new Dictionary<string, (TypeSymbol, bool)>();

    public static bool TryGetResolved(string expression, out TypeSymbol type, out bool typeAccess)
    {
        bool found = resolved.TryGetValue(expression, out var entry);
        type = entry.Type;
        typeAccess = entry.TypeAccess;
        return found;
    }

    public static void StoreResolved(string expression, TypeSymbol type, bool typeAccess) => resolved[expression] = (type, typeAccess);

    public static void ResetLine()
    {
        resolved.Clear();
        CodeModel.Instance.LambdaParameterTypes.Clear();
    }

    public static void ResetMethod() => resolved.Clear();

    public static void ResetType() => resolved.Clear();

    public static void ResetFile() => resolved.Clear();
}
