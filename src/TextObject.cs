/*
 * Holds one named text entry and its list of translations, in the shape the XML serializer reads
 * and writes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class TextObject
{
	#region Properties
	
	#region Private Variables
	private string _name;

	private List<TranslationObject> _translations;
	#endregion

	[XmlAttribute]
	public string	Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	/// <summary>
	/// Each list item is written as a Translation element inside a Translations element.
	/// </summary>
	[XmlArray("Translations"), XmlArrayItem("Translation")]
	public List<TranslationObject> Translations
	{
		get
		{
			return _translations;
		}
		set
		{
			_translations = value;
		}
	}
	#endregion
}
