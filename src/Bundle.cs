/*
 * Defines the XML format of a content bundle for XmlSerializer. A Bundle root carries Id and
 * Development as attributes and its other values as child elements. It also holds a Code element,
 * a Package element with a download URL, version and checksum per platform, and one Content
 * element per entry with titles, URLs, a prefab name and an image tracker name. Apart from
 * InAppPurchase.AddCode, the classes only hold values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

// Root element. XmlRoot is optional here.
[XmlRootAttribute("Bundle")]
public class Bundle
{
    // private variables
    private int id, version, requiredVersion;
    private bool development;
    private string title, description, imageUrl, dataSetName;
    private List<Content> data;

    /// <summary>
    /// Code and Package start as empty objects, so a new Bundle has them non-null, while the
    /// Content list starts null.
    /// </summary>
    private InAppPurchase code = new InAppPurchase();
    private DataPackage package = new DataPackage();

	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to create the object when reading.
	/// </summary>
	public Bundle() {}

    /// Properties
    /// 
    //ID
    [XmlAttribute]
    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    //Development
    [XmlAttribute]
    public bool Development
    {
        get { return development; }
        set { development = value; }
    }

    //Title
    [XmlElement]
    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    //Description
    [XmlElement]
    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    //Image Url
    [XmlElement]
    public string ImageUrl
    {
        get { return imageUrl; }
        set { imageUrl = value; }
    }

    //Version
    [XmlElement]
    public int Version
    {
        get { return version; }
        set { version = value; }
    }

    //Dataset name
    [XmlElement]
    public string DataSetName
    {
        get { return dataSetName; }
        set { dataSetName = value; }
    }

    //Required version
    [XmlElement]
    public int RequiredVersion
    {
        get { return requiredVersion; }
        set { requiredVersion = value; }
    }

    //Codes
    [XmlElement]
    public InAppPurchase Code
    {
        get { return code; }
        set { code = value; }
    }

    //Packages
    [XmlElement]
    public DataPackage Package
    {
        get { return package; }
        set { package = value; }
    }

    //Content data
    [XmlElement("Content")]
    public List<Content> Data
    {
        // XmlElement on a list writes each Content as its own <Content> element directly under
        // <Bundle>, with no wrapping element.
        get { return data; }
        set { data = value; }
    }
}

/// <summary>
/// This root name applies only when a Content is the document root; inside a Bundle the element
/// name comes from the Data property.
/// </summary>
[XmlRootAttribute("Content")]
public class Content
{
    //private variables
    private int id;
    private string title, description, imageUrl, pdfUrl, prefabName, imageTrackerName;
    /// <summary>
    /// The texture has no public property, so it never appears in the XML, and nothing here sets
    /// it.
    /// </summary>
    private Texture2D image;

    //properties

    //ID
    [XmlAttribute]
    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    //Title
    [XmlElement]
    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    //Description
    [XmlElement]
    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    //Image Url
    [XmlElement]
    public string ImageUrl
    {
        get { return imageUrl; }
        set { imageUrl = value; }
    }

    //Pdf Url
    [XmlElement]
    public string PdfUrl
    {
        get { return pdfUrl; }
        set { pdfUrl = value; }
    }

    //Prefab name
    [XmlElement]
    public string PrefabName
    {
        get { return prefabName; }
        set { prefabName = value; }
    }

    //Imagetracker name
    [XmlElement]
    public string ImageTrackerName
    {
        get { return imageTrackerName; }
        set { imageTrackerName = value; }
    }

}

/// <summary>
/// Inside a Bundle this element is named Package after the property; "Packages" is used only when a
/// DataPackage is the root.
/// </summary>
[XmlRootAttribute("Packages")]
public class DataPackage
{
    //private variables
    private string iOSUrl;
    private int iOSVersion;
    /// <summary>
    /// Checksums are unsigned, so the XML value must be a whole number from 0 to 4294967295.
    /// </summary>
    private uint iOSChecksum;

    private string androidUrl;
    private int androidVersion;
    private uint androidChecksum;

    //properties

    //iOSUrl
    [XmlElement]
    public string IOSUrl
    {
        get { return iOSUrl; }
        set { iOSUrl = value; }
    }

    //iOSVersion
    [XmlElement]
    public int IOSVersion
    {
        get { return iOSVersion; }
        set { iOSVersion = value; }
    }

    //iOS checksum
    [XmlElement]
    public uint IOSChecksum
    {
        get { return iOSChecksum; }
        set { iOSChecksum = value; }
    }

    //AndroidUrl
    [XmlElement]
    public string AndroidUrl
    {
        get { return androidUrl; }
        set { androidUrl = value; }
    }

    //Android version
    [XmlElement]
    public int AndroidVersion
    {
        get { return androidVersion; }
        set { androidVersion = value; }
    }

    //Android checksum
    [XmlElement]
    public uint AndroidChecksum
    {
        get { return androidChecksum; }
        set { androidChecksum = value; }
    }

}

/// <summary>
/// XmlSerializer writes public members only, so neither private code reaches the XML and a
/// serialized Code element carries no codes.
/// </summary>
public class InAppPurchase
{
    // properties private variables
    private string iOS { get; set; }
    private string android { get; set; }

    // enum to select what os
    public enum OS
    {
        iOS,
        Android
    }

    // adds a code for a chosen operating system.
    public void AddCode(string _code, OS _os)
    {
        // A second call for the same OS replaces the earlier code; the default branch is reached
        // only by an OS value cast from an integer other than 0 or 1.
        switch (_os)
        {
            case OS.Android:
                android = _code;
                break;

            case OS.iOS:
                iOS = _code;
                break;

            default:
                Debug.LogError("Unkown OS \"" + _os + "\"");
                break;
        }
    }

}
