/*
 * Holds a static string table loaded from the Resources text asset "Languages/languages_texts".
 * setLanguage parses the XML, takes the root's child element named after the language and maps
 * each entry's name attribute to its inner text. getString then looks keys up. Until setLanguage
 * has run, every lookup returns an empty string.
 */
using System.Collections;
using System.Xml;
using UnityEngine;

public class LangScript
{
	//The default language
	private static string currentLanguage = AppConfigurationScript.DefaultLanguage;
	
	//key: string identifier; value: string value with same identifier
	private static Hashtable Strings;
	
	public LangScript ()
	{
	}


	/**
	 * Read all string values from the
	 * xml file with the selected language
	 * 
	 */
	public static void setLanguage(string language) {
		//Read xml file
		TextAsset textAsset = (TextAsset) Resources.Load("Languages/languages_texts", typeof(TextAsset));
		
		XmlDocument xml = new XmlDocument(); //create an xml document object
		xml.LoadXml(textAsset.text); //load the file.
		
		Strings = new Hashtable(); //create memory for Hashtable
		
		//Fill out the Hashtable with the strings given in the xml file
		XmlElement lang = xml.DocumentElement[language];
		if(lang!=null){
			IEnumerator elemEnum = lang.GetEnumerator(); //get the enumeration
			while (elemEnum.MoveNext()) {
				XmlElement curr_string = (XmlElement)elemEnum.Current;
				// Hashtable.Add throws on a repeated key, so name attributes must be unique within
				// one language element.
				Strings.Add(curr_string.GetAttribute("name"), curr_string.InnerText); //add attribue name and value
			}
			currentLanguage = language;
		}else{
			Debug.Log("The specified language does not exist: " + language + ", switch to default language");
			// Retries with the default language; currentLanguage is only changed once a matching
			// element is found.
			setLanguage(AppConfigurationScript.DefaultLanguage);
		}
	}
	
	
	/**
	 * Get the current language
	 */
	public static string getLanguage() {
		return currentLanguage;
	}
	
	
	/**
	 * Get the string with the identifier
	 */
	public static string getString(string name) {
		if(Strings == null) //if cancel in main menu
			return string.Empty;
		if(!Strings.ContainsKey(name)) { //if the value does not exist
			Debug.LogError("The specified string does not exist: " + name);
			// A missing key logs an error and yields an empty string instead of throwing.
			return string.Empty;
		}
		return (string)Strings[name];
	}
}
