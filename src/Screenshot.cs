/*
 * Captures the screen to a PNG in a Screenshot folder under persistent data, then a coroutine
 * waits for the file and moves that folder's contents into an external screenshot folder.
 * TakeScreenshot starts this flow. After each move, files records any paths still found in the
 * data folder. MoveScreenshotToDocs moves files into a Test subfolder instead, prefixing each name
 * with the current count of files. Both moves depend on screenshotFolder, which is set in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public class Screenshot : MonoBehaviour {
	public bool screenCaptured =false;
	public int screenshotNumber=0;
	public List<string> files;
	public string screenshotFolder;

	void Start(){
		screenshotFolder = "/storage/sdcard0/Pictures/Screenshot";
	}

	public void TakeScreenshot(){
		string year,month,day,hour,min,sec;
		string imgFilename;
		
		year = System.DateTime.Now.Year.ToString();
		month = System.DateTime.Now.Month.ToString();
		day = System.DateTime.Now.Day.ToString();
		hour = System.DateTime.Now.Hour.ToString();
		min = System.DateTime.Now.Minute.ToString();
		sec = System.DateTime.Now.Second.ToString();
		
		// Fields are not zero-padded: month 3, day 7 at 9:05:02 yields "-3-7-9_5-2" after the
		// year.
		imgFilename = year + "-" + month + "-" + day + "-" + hour + "_" + min + "-" + sec;
		string screenshotDataFolder;
		screenshotDataFolder = Application.persistentDataPath+ "/Screenshot/";
		CheckFolder(screenshotDataFolder);

		// The file may not exist yet when this call returns, so moving it is left to the
		// coroutine, which polls for the file.
		Application.CaptureScreenshot(screenshotDataFolder + imgFilename + ".png");
		screenCaptured = true;

		if (screenCaptured) {
			StartCoroutine(MoveScreenshotToStorage());
		}
	}

	void LookFileInsideFolder(string path){
		CheckFolder(path);

		DirectoryInfo dir = new DirectoryInfo(path);
		FileInfo[] info = dir.GetFiles("*.*");

		foreach (FileInfo f in info) 
		{
			if(!files.Contains(f.FullName))
				files.Add (f.FullName);
		}
	}
	
	public void MoveScreenshotToDocs(){
		DirectoryInfo dir = Directory.CreateDirectory(Application.persistentDataPath + "/Screenshot/");
		FileInfo[] info = dir.GetFiles("*.*");
		int i = 0;
		foreach (FileInfo f in info) 
		{
			string path = screenshotFolder + "/Test/";
			CheckFolder(path);
			string destination = path + files.Count.ToString() + f.Name;
			File.Move(f.FullName, destination);
			
			i++;
		}
		
		screenCaptured = false;
		
		LookFileInsideFolder(Application.persistentDataPath + "/Screenshot/");
	}

	IEnumerator MoveScreenshotToStorage(){
		float delay = 0f;
		// Each frame the folder is still empty, it waits another frame until delay reaches 2.5,
		// then moves whatever is present. Delta time is added twice per pass, so the real wait is
		// about half that.
		while(delay < 3f) {
			if(isFolderEmpty(Application.persistentDataPath + "/Screenshot/") && delay < 2.5f) {
				delay += Time.deltaTime;
				yield return null;
				delay += Time.deltaTime;
			}
			else {
				CheckFolder(screenshotFolder);

				DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Screenshot/");
				FileInfo[] info = dir.GetFiles("*.*");
				int i = 0;
				foreach (FileInfo f in info) 
				{
					string destinationFolder = screenshotFolder + "/";
					string destination = destinationFolder + f.Name;
					// This moves every file in the Screenshot folder, not only the new shot. It
					// throws if the destination already exists.
					File.Move(f.FullName, destination);

					i++;
				}
				
				screenCaptured = false;

				LookFileInsideFolder(Application.persistentDataPath + "/Screenshot/");
				yield break;
			}

		}

		yield return null;
	}

	bool isFolderEmpty(string path){
		string[] files = Directory.GetFiles (path);
		// True only when the folder holds no files; subfolders are not counted, because GetFiles
		// lists files only.
		if(files != null && files.Length < 1){
			return true;
		}
		return false;
	}

	void CheckFolder(string path){
		if (!Directory.Exists (path)) {
			Directory.CreateDirectory (path);
		}
	}
}
