/*
 * Writes English and German entries for one key, then checks three things: labels keyed to that
 * entry show the active language's text, switching the language updates an inactive label as well,
 * and a localized text returns the current language's entry.
 */
using System.IO;
using SmartLocalization;
using TMPro;
using UnityEngine;
using Xunit;

public class LanguageTests : EngineTest
{
    private static TextMeshProUGUI Label(string key)
    {
        var go = new GameObject("Label");
        go.AddComponent<Localize>().localizeKey = key;
        return go.AddComponent<TextMeshProUGUI>();
    }

    [Fact]
    public void TheChosenLanguagesTextsAreServed()
    {
        string folder = Path.Combine(HostSettings.DataPath, "Resources", "SmartLocalizationLanguage");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Language.en.txt"), "MENU.START=Start game");
        File.WriteAllText(Path.Combine(folder, "Language.de.txt"), "MENU.START=Spiel starten");

        TextMeshProUGUI label = null, hidden = null;
        GameLanguage english = null;
        Engine.Build(() =>
        {
            english = new GameObject("GameLanguage").AddComponent<GameLanguage>();
            english._language = GameLanguage.Type.En;
            label = Label("MENU.START");
            hidden = Label("MENU.START");
            hidden.gameObject.SetActive(false);
        });
        Engine.Frame();
        Assert.Equal("Start game", label.text);
        // The English object is destroyed and a frame run before the German one is built; the
        // asserts below follow that Build with no further frame.
        Object.Destroy(english.gameObject);
        Engine.Frame();

        Engine.Build(() => new GameObject("GameLanguage").AddComponent<GameLanguage>()._language = GameLanguage.Type.De);
        Assert.Equal("Spiel starten", label.text);
        Assert.Equal("Spiel starten", hidden.text);

        var objective = new TextLocalized();
        objective.SetText(GameLanguage.Type.En, "Find him");
        objective.SetText(GameLanguage.Type.De, "Finde ihn");
        // The German entry is expected here, matching the language chosen by the object built
        // last.
        Assert.Equal("Finde ihn", objective.GetText());
    }
}
