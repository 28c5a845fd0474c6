/*
 * Switches a header area between four line graphics so that exactly one is shown for the Reader,
 * Listener, Insider or Empty app type. Any other type leaves all four as they are.
 */
#region

using UnityEngine;
using UnityEngine.Assertions;

#endregion

namespace Orwell.Applications
{
	public class AppLinePresenter : MonoBehaviour
	{

		public GameObject _nothingOpenTop;
		public GameObject _readerLines;
		public GameObject _listenerLines;
		public GameObject _insiderLines;

		private static AppLinePresenter _instance;
		public static AppLinePresenter Instance {
			get {
				// Found with FindObjectOfType on first access, and again whenever the cached
				// reference is null, such as after that object is destroyed.
				if(_instance == null) {
					_instance = FindObjectOfType<AppLinePresenter>();
				}
				return _instance;
			}
		}

		public void ShowLines(App.AppType app)
		{
			switch (app)
			{
				case App.AppType.Reader:
					_nothingOpenTop.SetActive(false);
					_readerLines.SetActive(true);
					_listenerLines.SetActive(false);
					_insiderLines.SetActive(false);
					break;
				case App.AppType.Listener:
					_nothingOpenTop.SetActive(false);
					_readerLines.SetActive(false);
					_listenerLines.SetActive(true);
					_insiderLines.SetActive(false);
					break;
				case App.AppType.Insider:
					_nothingOpenTop.SetActive(false);
					_readerLines.SetActive(false);
					_listenerLines.SetActive(false);
					_insiderLines.SetActive(true);
					break;
				case App.AppType.Empty:
					_nothingOpenTop.SetActive(true);
					_readerLines.SetActive(false);
					_listenerLines.SetActive(false);
					_insiderLines.SetActive(false);
					break;
			}
		}




	}
}
