using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SingleplayerLoadsTheStadiumWithBallAndBots()
	{
		Play.Fresh();
		Play.Singleplayer(2, 1, "Join Specs");
		Assert.Equal("1_Stadium", Application.loadedLevelName);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("Player").Length);
		Assert.NotNull(Global.football);
	}
}
