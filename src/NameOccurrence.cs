using Orwell.Accounts;
using Orwell.Chats;
using Orwell.Documents;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Holds an occurence of a personId in a given textField starting at startIndex
/// </summary>
public class NameOccurrence
{
	/// <summary>
	/// Neither is used for text that is not part of a chat, mail or phone conversation.
	/// </summary>
	public enum DocumentType { Chat, Mail, Telephone, Neither } // to indicate what kind of conversation we deal with

	public TMPro.TextMeshProUGUI _textField;
    /// <summary>
    /// The actual name we found in this occurence
    /// </summary>
    public string _currentNameText;
    public string _personId;
    /// <summary>
    /// _startIndex and _length mark where the name appears inside the text field's text.
    /// </summary>
    public int _startIndex;
    public int _length;
    public DocumentType _docType;
}
