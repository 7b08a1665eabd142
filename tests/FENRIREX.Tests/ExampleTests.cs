using Xunit;

namespace FENRIREX.Tests
{
	public class ExampleTests : SceneTest
	{
		[Fact]
		public void Example_PushesTheListSelectsARowAndGoesBackOnEscape()
		{
			Program.Main();

			string output = log.ToString();
			Assert.Contains("Pushed: stack [Fruit list], top Fruit list", output);
			Assert.Contains("selected row 2: Cherry", output);
			Assert.Contains("Back: stack [], top Home", output);
			Assert.Contains("  Home: alpha 1.00, shown", output.Substring(output.IndexOf("Back:")));
		}
	}
}
