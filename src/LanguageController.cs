/*
 * Class that controls the language system
 */

using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LanguageController : MonoBehaviour
{
	#region Properties
	public string[] Languages
	{
		get
		{
			return _languages;
		}
	}

	#region Variables
	/// <summary>
	/// All languages available in the XML.
	/// </summary>
	[SerializeField]
	private string[] _languages;

	/// <summary>
	/// True if the system has to load the language of the system at the start of the app.
	/// </summary>
	[SerializeField]
	private bool _loadSystemLanguage;

	/// <summary>
	/// The language that has to be loaded if system language was not found.
	/// If the fallback language is invalid, the first one will be loaded.
	/// </summary>
	[SerializeField]
	private string _fallbackLanguage;

	private SortedDictionary<string, Text> _textComponents;
	private List<TextObject> _textObjects;
	#endregion
	#endregion

	#region MonoBehaviour Functions
	//this function is called only once, at the start of the application, before the Start() funciton
	private void Awake()
	{
		//if the controller has to load the language on start, load the system language
		if (_loadSystemLanguage)
		{
			if (_languages.Length > 0)
			{
				//loop all the languages
				foreach (string language in _languages)
				{
					//if the system language is in the array -> load it
					if (language == Application.systemLanguage.ToString())
					{
						Debug.Log("[Language] Choosen system language: " + language);
						LoadXml(language);
						return;
					}           
				}

				//else check if one of the languages equals the fallback, if so load it
				foreach (string language in _languages)
				{
					//if the fallback language is in the array -> load it
					if (language == _fallbackLanguage)
					{
						Debug.Log("[Language] Choosen fallback language: " + language);
						LoadXml(language);
						return;
					}           
				}

				//if no language was found in the languages array, load the first one
				Debug.Log("[Language] Choosen first language: " + _languages[0]);
				LoadXml(_languages[0]);
			}
			else
			{
				Debug.LogError("[Language] No languages set.");
			}
		}
	}
	#endregion

	#region Methods

	#region Private Functions
	/// <summary>
	/// Searches all text components in the project and adds them to a sorted array.
	/// </summary>
	private void SearchTextComponents()
	{
		//reset the array
		_textComponents = new SortedDictionary<string, Text>();

		//loop all the text components in the entire project
		Text[] textComponents = Resources.FindObjectsOfTypeAll(typeof(Text)) as Text[];
		foreach(Text textComponent in textComponents)
		{
			//get the name
			string name = textComponent.gameObject.name;

			//check if the key exists
			if(_textComponents.ContainsKey(name))
			{
				Debug.LogWarning("[Language] Got duplicate entry for \"" + name + "\".");
			}
			else
			{
				//add it to the array
				_textComponents[name] = textComponent;             
			}
		}
	}

	/// <summary>
	/// The path of the language xml.
	/// </summary>
	private static string XmlPath
	{
		get { return Path.Combine(Application.streamingAssetsPath, "languages" + Path.DirectorySeparatorChar + "languages.xml"); }
	}

	/// <summary>
	/// Reads all the text objects from the language xml, null if it could not be read.
	/// </summary>
	private List<TextObject> ReadXml()
	{
		//create the serializer
		XmlSerializer deserializer = new XmlSerializer(typeof(List<TextObject>));

		//the WWW object used to load text from a url, only Android's path holds its own scheme
		WWW www = new WWW(Application.platform == RuntimePlatform.Android ? XmlPath : "file://" + XmlPath);

		//wait for the file to load
		while(www.isDone == false)
		{
		}

		//stop if the file could not be read
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("[Language] Could not read the XML file: " + www.error);
			www.Dispose();
			return null;
		}

		//create a stream
		var stream = new StringReader(www.text);
		www.Dispose();

		//deserialize the text objects
		List<TextObject> textObjects = deserializer.Deserialize(stream) as List<TextObject>;

		//close the reader
		stream.Close();

		return textObjects;
	}

	/// <summary>
	/// Writes the text objects to the language xml.
	/// </summary>
	private void WriteXml(List<TextObject> textObjects)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(List<TextObject>));
		using(StreamWriter writer = new StreamWriter(XmlPath))
		{
			serializer.Serialize(writer, textObjects);
		}
	}

	/// <summary>
	/// A text object for the text component, with its current text in every language.
	/// </summary>
	private TextObject CreateTextObject(string name, Text textComponent)
	{
		TextObject textObject = new TextObject();
		textObject.Name = name;
		textObject.Translations = new List<TranslationObject>();
		foreach(string language in _languages)
		{
			TranslationObject translation = new TranslationObject();
			translation.Language = language;
			translation.Translation = textComponent.text;
			textObject.Translations.Add(translation);
		}
		return textObject;
	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Load XML and parses all the translations to the text components.
	/// </summary>
	/// <param name="language">Language that has to be loaded.</param>
	public void LoadXml(string language)
	{
		//load all the text components
		SearchTextComponents();

		//read the text objects
		List<TextObject> textObjects = ReadXml();
		if(textObjects == null) return;

		//continue if the array contains objects
		if(textObjects.Count > 0)
		{
			//check if the language is available
			bool languageFound = false;
			int languageId = 0;
			for(int i = 0; i < textObjects[0].Translations.Count; i++)
			{
				//check if the language name equals the argument
				if(textObjects[0].Translations[i].Language == language)
				{
					languageFound = true;
					languageId = i;
					break;
				}
			}

			//if the language was not found, give an error and do not continue
			if(languageFound == false)
			{
				Debug.LogError("[Language] Could not find language \"" + language + "\".");
				return;
			}
			
			//loop all the textobjects
			foreach(TextObject textObject in textObjects)
			{
				//check if the text component exists
				if(_textComponents.ContainsKey(textObject.Name) == false)
				{
					Debug.LogWarning("[Language] Could not find text component \"" + textObject.Name + "\".");
					continue;
				}

				//check if the text object has the language
				if(textObject.Translations.Count <= languageId)
				{
					Debug.LogWarning("[Language] No \"" + language + "\" translation for \"" + textObject.Name + "\".");
					continue;
				}

				//update the text component with the right translation
				_textComponents[textObject.Name].text = textObject.Translations[languageId].Translation;
			}
		}

		Debug.Log("[Language] Loaded the language \"" + language + "\" from XML file.");
	}
	#endregion

	#region Editor
	/// <summary>
	/// Generates an xml file from the current scene.
	/// </summary>
	public void GenerateXml()
	{
		BackupOldXml();
		SearchTextComponents();

		List<TextObject> textObjects = new List<TextObject>();
		foreach(KeyValuePair<string, Text> textComponent in _textComponents)
		{
			textObjects.Add(CreateTextObject(textComponent.Key, textComponent.Value));
		}

		WriteXml(textObjects);
		Debug.Log("[Language] Generated the XML file with " + textObjects.Count + " text objects.");
	}

	/// <summary>
	/// Updates the xml file from the text elements in the current scene.
	/// </summary>
	public void UpdateXml()
	{
		BackupOldXml();
		SearchTextComponents();

		//keep every entry of the file and add the text components it lacks
		List<TextObject> textObjects = ReadXml();
		if(textObjects == null) return;
		foreach(KeyValuePair<string, Text> textComponent in _textComponents)
		{
			if(textObjects.Exists(textObject => textObject.Name == textComponent.Key) == false)
			{
				textObjects.Add(CreateTextObject(textComponent.Key, textComponent.Value));
			}
		}

		WriteXml(textObjects);
		Debug.Log("[Language] Updated the XML file to " + textObjects.Count + " text objects.");
	}

	/// <summary>
	/// Opens the language xml.
	/// </summary>
	public void OpenXmlFile()
	{
		Application.OpenURL("file://" + XmlPath);
	}

	/// <summary>
	/// Backups the old xml file.
	/// </summary>
	private void BackupOldXml()
	{
		//get the current time
		DateTime now = DateTime.Now;

		//get a string of the date
		string date = String.Format("{0:yyyy'-'MM'-'dd HHmmss}", now);

		//create the old path
		string oldPath = XmlPath;

		//create the new path
		string newPath = Application.dataPath + 
			Path.DirectorySeparatorChar + "Scripts" + Path.DirectorySeparatorChar + 
			"Language" + Path.DirectorySeparatorChar + 
			"Backups" + Path.DirectorySeparatorChar +
			"backup - " + date + ".xml";

		//check if the directory exists
		if(Directory.Exists(newPath) == false)
		{
			//create the directory if it does not exist
			Directory.CreateDirectory(Path.GetDirectoryName(newPath));
		}

		//check if the file exists
		if(File.Exists(oldPath) == false)
		{
			return;
		}

		//copy the file
		File.Copy(oldPath, newPath);

		Debug.Log("[Language] Created a backup for the old XML.");
	}
	#endregion
	#endregion
}
