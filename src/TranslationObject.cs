/*
 * Holds one translation, with the language as an XML attribute and the translated text as the
 * element's own text.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("Translation")]
public class TranslationObject
{
	#region Properties
	
	#region Private Variables
	private string _language;
	private string _translation;
	#endregion

	[XmlAttribute]
	public string Language
	{
		get
		{
			return _language;
		}
		set
		{
			_language = value;
		}
	}

	[XmlText]
	public string Translation
	{
		get
		{
			return _translation;
		}
		set
		{
			_translation = value;
		}
	}
	#endregion
}
