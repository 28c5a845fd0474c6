using System;
using UnityEngine;

/// <summary>
/// Text localize: Stores multiple languages for a given string.
/// </summary>
[Serializable]
public class TextLocalized
{

    [SerializeField]
    string [] _text;

    /// <summary>
    /// Sets the text for a specific language.
    /// </summary>
    /// <param name="language">Language.</param>
    /// <param name="text">Text.</param>
    public void SetText(GameLanguage.Type language, string text)
    {
        // The array is sized to the language count on the first set, and languages never set stay
        // null.
        if (_text == null)
            _text = new string[GameLanguage.GetInstance().LanguageCount];

        _text[(int)language] = text;
    }

    /// <summary>
    /// Gets the text for a specified language. Returns null if not set.
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="language">Language.</param>
    public string GetText(GameLanguage.Type language) 
    {
        // The array only exists after the first set, so before it there is no text.
        return _text == null ? null : _text[(int)language];
    }

    /// <summary>
    /// Gets the text with the current language from  <see cref="GameLanguage"/>.
    /// </summary>
    /// <returns>The text.</returns>
    public string GetText()
    {
        return GetText(GameLanguage.GetInstance().Language);
    }
}
