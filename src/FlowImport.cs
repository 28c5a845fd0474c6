/*
 * Declares FlowImport, an empty class with no fields, methods or base type, so it holds no state.
 */
using UnityEngine;
using Orwell.Applications;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.Events;
using Orwell.Desktop;
using Orwell.Desktop.Apps;
using UnityQuery;
using UnityQuery.Components;
using Orwell.Applications.Washing;
using Text = TMPro.TextMeshProUGUI; // set using TMProImplementation.

public class FlowImport {
	
}
