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
		// A track the platform lacks moves to the end, and the menu's pictures move with it.
		Unlocks.trackData[0].available = false;
		DaltavikAPI.SP.PrepareTracksMainMenu();
		Assert.Equal("trackmaps/map_Desert", MainMenu.SP.iconLevelSelect[0].name);
		Assert.Equal("levelScreenshots/screen_Coast", MainMenu.SP.levelScreenshot[19].name);
	}
}
