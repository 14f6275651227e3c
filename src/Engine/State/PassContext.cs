using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ConversionData = PythonConversion.ConversionData;

internal static partial class ConversionPass
{
    /// <summary>
    /// The pass state the member converters use, on PythonConversion's ConversionData (also named
    /// SharedPassContext, ConversionPass.Context): shared members are written with their class inside methods;
    /// TemporaryNames are the statements written after the line (a ByRef argument's copy-back); a
    /// conversion that put statements before the line restarts it, dropping the statements queued
    /// for it and queueing a held block first.
    /// </summary>
    internal class Context
    {
        private static readonly ConditionalWeakTable<ConversionData, PassLines> passLines = new ConditionalWeakTable<ConversionData, PassLines>();

        public readonly ConversionData Data;

        public Context(ConversionData data)
        {
            Data = data;
        }

        public static implicit operator Context(ConversionData data) => data == null ? null : new Context(data);

        public static implicit operator ConversionData(Context context) => context?.Data;

        private PassLines Lines => passLines.GetValue(Data, data => new PassLines(data));

        public bool QualifySharedMembers => Data.InsideMethod;
        public bool InsideMethod => QualifySharedMembers;

        public ref List<string> TemporaryNames => ref Data.PendingLines;
        public ref List<string> RequiresNonNullable => ref Data.PendingLines;

        public PassLines Statements => Lines;
        public PassLines PendingLines => Lines;

        public int RestartCount { get => Lines.RestartCount; set => Lines.RestartCount = value; }
        public int HoistCount { get => RestartCount; set => RestartCount = value; }

        public bool HasPendingBlock => Lines.Held.Count > 0;
        public bool HasOuterBlock => HasPendingBlock;
        public PassLines PendingBlock => Lines;
        public PassLines OuterLines => Lines;
    }

    /// <summary>
    /// The lines of a pass around the current statement: those queued after it (the conversion
    /// data's PendingLines) and a block held back to be queued after them.
    /// </summary>
    internal sealed class PassLines
    {
        private readonly ConversionData data;
        public readonly List<string> Held = new List<string>();
        public int RestartCount;

        public PassLines(ConversionData data)
        {
            this.data = data;
        }

        /// <summary>
        /// Drops the statements queued after the line; with all, the held block too.
        /// </summary>
        public void Reset(bool all = false)
        {
            data.PendingLines?.Clear();
            if (all)
                Held.Clear();
        }

        /// <summary>
        /// Queues the held block after the line (or, with afterLine false, at its front).
        /// </summary>
        public void Flush(bool afterLine)
        {
            if (data.PendingLines == null)
                data.PendingLines = new List<string>();
            data.PendingLines.InsertRange(afterLine ? data.PendingLines.Count : 0, Held);
            Held.Clear();
        }
    }
}
