/*
 * Checks the static settings store and the resolution manager: first-start defaults, that saving
 * one value leaves the others as they were, and that the canvas scaler's width-or-height match
 * follows the screen's aspect ratio. Each test starts on the empty PlayerPrefs folder that
 * EngineTest gives it.
 */
using Orwell.Saving;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : EngineTest
{
    [Fact]
    public void FirstStartGivesDefaultsAndSavedValuesAreKept()
    {
        Assert.Equal(0.8f, SettingsHandler.GetSavedMusicVolume());
        Assert.Equal(0.8f, SettingsHandler.GetSavedSoundVolume());
        Assert.False(SettingsHandler.GetSavedFullscreenToggleState());

        SettingsHandler.SaveMusicVolume(0.3f);
        // The window toggle saved here is the value GetSavedFullscreenToggleState reads back.
        SettingsHandler.SaveWindowToggleState(true);

        Assert.Equal(0.3f, SettingsHandler.GetSavedMusicVolume());
        Assert.Equal(0.8f, SettingsHandler.GetSavedSoundVolume());
        Assert.True(SettingsHandler.GetSavedFullscreenToggleState());
    }

    [Fact]
    public void UiScalingFollowsTheAspectRatio()
    {
        CanvasScaler scaler = null;
        Engine.Build(() =>
        {
            scaler = new GameObject("Canvas").AddComponent<CanvasScaler>();
            new GameObject("Resolution").AddComponent<ResolutionManager>()._canvasScaler = scaler;
        });

        // 2560 by 1080 has a ratio of about 2.37, and 1920 by 1200 has a ratio of 1.6; the wider
        // screen gives match 1 and the narrower gives 0, and each frame lets the manager react to
        // the new resolution.
        Screen.SetResolution(2560, 1080, false);
        Engine.Frame();
        Assert.Equal(1f, scaler.matchWidthOrHeight);

        Screen.SetResolution(1920, 1200, false);
        Engine.Frame();
        Assert.Equal(0f, scaler.matchWidthOrHeight);
    }
}
