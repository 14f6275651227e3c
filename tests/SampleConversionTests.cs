/*
 * Converts each built-in sample in the main window and compares the result with the sample's
 * stored Python target.
 */
using Xunit;

public class SampleConversionTests
{
	/// <summary>
	/// Line endings are unified and trailing newlines dropped, so "a\r\nb\r\n" and "a\nb" both
	/// become "a\nb" and compare equal.
	/// </summary>
	private static string Lines(string text) => text.Replace("\r\n", "\n").Replace('\r', '\n').TrimEnd('\n');

	[Theory]
	[InlineData(Sample.Enums)]
	[InlineData(Sample.WhileLoops)]
	[InlineData(Sample.ForLoops)]
	[InlineData(Sample.SelectCase)]
	[InlineData(Sample.IfElse)]
	[InlineData(Sample.TryCatchFinally)]
	[InlineData(Sample.Interfaces)]
	[InlineData(Sample.Inheritance)]
	[InlineData(Sample.Modules)]
	[InlineData(Sample.StringLiterals)]
	[InlineData(Sample.TypeComparisonAndCasting)]
	[InlineData(Sample.GarbageInput)]
	[InlineData(Sample.LineContinuations)]
	[InlineData(Sample.NamedArguments)]
	[InlineData(Sample.OptionalParameters)]
	[InlineData(Sample.Properties)]
	[InlineData(Sample.Delegates)]
	[InlineData(Sample.OperatorOverloading)]
	[InlineData(Sample.LegacyFunctionReturnStyle)]
	[InlineData(Sample.Arrays)]
	[InlineData(Sample.Collections)]
	[InlineData(Sample.StringFunctions)]
	public void SampleConvertsToItsTarget(Sample sample)
	{
		// Conversion runs with App.LimitedVersion cleared, as in the console tests, and a fresh
		// form is disposed after each sample.
		App.LimitedVersion = false;
		using (frmMain form = new frmMain())
		{
			form.LoadSample(sample);
			form.ConvertSource();
			Samples.GetSourceAndTarget(sample, out _, out string target);
			Assert.Equal(Lines(target), Lines(form.TargetBox.Text));
		}
	}
}
