using Xunit;

public class LobbyTests : Play {
	[Fact]
	public void MenuFiguresOnFirstRun() {
		var shown = Do("wait 0.1");
		Assert.Contains("BestRecord: Best record: 0", shown);
		Assert.Contains("MenuSpeed: Speed: 10", shown);
	}
}
