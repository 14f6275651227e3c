using Xunit;

public class SampleConversionTests
{
	private static string Lines(string text) => text.Replace("\r\n", "\n").Replace('\r', '\n').TrimEnd('\n');

	[Theory]
	[InlineData(Sample.Enums)]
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
