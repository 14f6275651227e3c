using Xunit;

public class SampleConversionTests
{
	private static string Lines(string text) => text.Replace("\r\n", "\n").Replace('\r', '\n').TrimEnd('\n');

	[Theory]
	[InlineData(Sample.Enums)]
	[InlineData(Sample.WhileLoops)]
	[InlineData(Sample.ForLoops)]
	[InlineData(Sample.TryCatchFinally)]
	[InlineData(Sample.Collections)]
	[InlineData(Sample.NamedArguments)]
	[InlineData(Sample.OptionalParameters)]
	[InlineData(Sample.StringFunctions)]
	public void SampleConvertsToItsTarget(Sample sample)
	{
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
