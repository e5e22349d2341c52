using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/*
	DownloadManager - class is used to download files from given server and use them instead of files inside Resources folder 
  
	Class is created for purpose of testing balance XML file.
 
	---IMPORTANT---
 
	Files that are going to be downloaded should have same name as you would referance them on Resources.Load() method
	and same name on server side i.e:
 
    testfile.xml => DownloadManager.GetXml("testfile")
 
	Usage (from other scripts):
	DownloadManager.AddDownloadCallback(callbackForWhenFilesAreDownloaded);
	
	private void callbackForWhenFilesAreDownloaded(){
		XmlDocument doc = DownloadManager.GetXml("testfile");
	}
 
 */
using System.Xml.Serialization;

public class DownloadManager : MonoBehaviour
{
    public delegate void DownloadCallback();

	public string ftpAndroid = "http://builds.example/builds/ColliderAndroid/";
	public string ftpIphone = "http://builds.example/builds/ColliderRelease/";
	public string ftpStandalone = "http://builds.example/builds/ColliderStandalone/";
	public string[] files;
	private static DownloadCallback callbacks;
	private string ftpAdress;
	/// <summary>
	/// Counts finished downloads, failed ones included, so callbacks fire once all the files have
	/// been tried.
	/// </summary>
	private int finishedDownloads;
	private static bool useDownloadedFiles;

	void Start()
	{
		// Always uses the standalone address; the Android and iPhone fields are never read here.
		ftpAdress = ftpStandalone;		
		// Needs a DebugItems object in the scene; its flag decides whether GetXml reads downloaded
		// files at all.
		useDownloadedFiles = GameObject.Find("DebugItems").GetComponent<DebugItems>().useDownloadedFiles;
		foreach (string file in files)
		{
			StartCoroutine(DownloadFile(ftpAdress + file));
		}
	}

	private IEnumerator DownloadFile(string url)
	{
		WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            // The substring keeps the leading slash, so the path ends up with a double slash
            // before the file name.
            string filename = url.Substring(url.LastIndexOf('/'));
            string path = Application.persistentDataPath + "/" + filename;
            StreamWriter stream = new StreamWriter(path);
            stream.Write(www.text);
            stream.Close();
        }

		finishedDownloads++;
		// If any callback is added after the last download has finished, it never runs.
		if (callbacks != null && finishedDownloads == files.Length)
		{
			callbacks();
		}
	}

	public static void AddDownloadCallback(DownloadCallback callback)
	{
		callbacks += callback;
	}

	/// <summary>
	/// Gets xml file.
	/// </summary>
	/// <returns>The xml.</returns>
	/// <param name="xmlName">Xml name without .xml extension.</param>
	public static XmlDocument GetXml(string xmlName)
	{
		// path to file that we downloaded
		string xmlPath = Application.persistentDataPath + "/" + xmlName;
		string xmlString;
		// get info about ".../xmlName.xml" file
		FileInfo infoFile = new FileInfo(xmlPath + ".xml");
		// create xml document
        XmlDocument doc = new XmlDocument();
        // With a null resolver, no external entities or DTDs are fetched while the document loads.
        doc.XmlResolver = null;
		// if: file doesn't exist OR useDownloadedFiles == false => load default file from Resources folder
		if (infoFile == null || !infoFile.Exists || useDownloadedFiles == false)
		{
			Debug.Log(string.Format("DownloadManager.GetXml(); cannot download {0}.xml file at {1}, loading file from Resources folder", xmlName, xmlPath));
			TextAsset textasset = Resources.Load("Balance/" + xmlName) as TextAsset;
			if (textasset == null)
			{
				Debug.LogError(string.Format("File {0}.xml doesn't exist in Resources folder!!", xmlName));
				return null;
			}
			doc.LoadXml(textasset.text);
		}
		// else: reading and serializing file ".../xmlName.xml" file
		else
		{
			// Strict UTF-8 throws on invalid bytes instead of replacing them.
			Encoding encoding = new UTF8Encoding(true, true);
			TextReader tr = new StreamReader(xmlPath + ".xml", encoding);
			xmlString = tr.ReadToEnd();
			tr.Close();
			doc.LoadXml(xmlString);
		}
		return doc;
	}
}
