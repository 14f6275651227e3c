global using LineConverter = ConversionPass;
global using HoistingState = ConversionPass;
using ConversionData = PythonConversion.ConversionData;

/// <summary>
/// The pass state (Context, around PythonConversion's ConversionData) under the names the method
/// tables and the array declarations take it by.
/// </summary>
internal static partial class ConversionPass
{
	internal sealed class State : Context
	{
		public State(ConversionData data) : base(data) {}

		public static implicit operator State(ConversionData data) => data == null ? null : new State(data);
	}

	internal sealed class ArrayHoistInfo : Context
	{
		public ArrayHoistInfo(ConversionData data) : base(data) {}

		public static implicit operator ArrayHoistInfo(ConversionData data) => data == null ? null : new ArrayHoistInfo(data);
	}
}
