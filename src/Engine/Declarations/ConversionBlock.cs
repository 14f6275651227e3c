/// <summary>
/// The declaration converters take the block they convert in as a CodeBlocks.Block; the main pass
/// passes its ConversionData, which converts to one.
/// </summary>
internal static partial class CodeBlocks
{
    internal sealed class Block
    {
        public readonly PythonConversion.ConversionData Data;

        private Block(PythonConversion.ConversionData data)
        {
            Data = data;
        }

        public static implicit operator Block(PythonConversion.ConversionData data) => data == null ? null : new Block(data);

        public Block Header => this;

        /// <summary>
        /// The variable-scope level of the line: locals are recorded at it, parameters at 0.
        /// </summary>
        public int Depth => Data.VariableScopes.Level;

        public VariableTracker Declarations => VariableTracker.Current;
    }
}
