using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void MainWindowLoadsAChosenSampleIntoItsSourceBox()
	{
		using (frmMain form = new frmMain())
		{
			Assert.StartsWith(App.ProductName + " " + App.Version, form.Text);
			form.LoadSample(Sample.Enums);
			Samples.GetSourceAndTarget(Sample.Enums, out string source, out _);
			Assert.Equal(source.Replace("\r\n", "\n").Replace('\r', '\n'), form.SourceBox.Text.Replace("\r\n", "\n").Replace('\r', '\n'));
			Assert.Contains("Enums", form.Text);
		}
	}
}
