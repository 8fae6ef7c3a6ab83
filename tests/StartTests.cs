using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheWelcomeScreen()
	{
		using (GameRun game = new GameRun())
		{
			string output = game.Start("wait 3\nscreen");
			Assert.Contains("Number of levels in game: 45", output);
			Assert.Contains("canvas: WelcomeScreenCanvas", output);
		}
	}
}
