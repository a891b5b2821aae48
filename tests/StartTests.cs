using Xunit;

public class StartTests {
	[Fact]
	public void SplashOpensSettingsWithEveryControl() {
		Play.Start();
		string screen = Play.Do("wait 3", "screen");
		Assert.Contains("level Settings", screen);
		foreach (string text in new[] { "\"Tropical\"", "\"Off-Road B\"", "\"Settings First\"", "\"New Island\"", "\"Instructions\"", "\"About\"" })
			Assert.Contains(text, screen);
		Assert.Contains("object ModeMatch", screen);
		Assert.Contains("object CarNext", screen);
	}
}
