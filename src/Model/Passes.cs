global using ConversionPass = Copyright_LorriVik_g4031;
global using LineConverter = Copyright_LorriVik_g4031;
global using HoistingState = Copyright_LorriVik_g4031;
using ConversionData = PythonConversion.ConversionData;

/// <summary>
/// The pass state (Context, around PythonConversion's ConversionData) under the names the method
/// tables and the array declarations take it by.
/// </summary>
internal static partial class Copyright_LorriVik_g4031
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
