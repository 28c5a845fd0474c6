// Stand-in for the localization library (SmartLocalization): a component that shows the text of
// its key, in the loaded language, in the TextMeshProUGUI on its object, at Start and on request.
using TMPro;
using UnityEngine;

namespace SmartLocalization
{
    public class Localize : MonoBehaviour
    {
        public string localizeKey;

        private void Start()
        {
            SetLocalizedText(LanguageManager.Instance);
        }

        public void SetLocalizedText(LanguageManager languageManager)
        {
            TextMeshProUGUI label = GetComponent<TextMeshProUGUI>();
            string text = languageManager.GetTextValue(localizeKey);
            if (label != null && text != null) label.text = text;
        }
    }
}
