using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootShowsMainMenuWithSettingsLoaded()
	{
		Play.Boot(tutorialDone: false);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(DaltavikAPI.SP.HasLoadedSettings());
		Assert.Equal(6, Unlocks.GetTotalCars());
		Assert.Equal("Coast(R)", Unlocks.trackData[10].title);
		Assert.True(Play.Shows("Enter your racer name:"));
		Assert.Empty(Engine.exceptions);
	}
}
