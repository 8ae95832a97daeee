using System;
using UnityEngine;
using UnityEngine.UI;

public class PathItem : MonoBehaviour 
{
	[SerializeField] private FileBrowser _fileBrowser = null;
	[SerializeField] private Text _text = null;
    [SerializeField] private int _maxNameLength = 0;

	private string _path = string.Empty;

	public string path 
	{
		get { return _path; }
		set 
		{ 
			_path = value; 

			if (_text == null)
				return;
				
			if (!string.IsNullOrEmpty(_path)) 
			{
				// With no separator, LastIndexOfAny gives -1, so the whole path is kept.
				string name = _path.Substring(_path.LastIndexOfAny(new char[] { '\\', System.IO.Path.DirectorySeparatorChar }) + 1);

				// A root leaves the name empty; "C:\" falls back to "C:", "/" to "/".
				if (string.IsNullOrEmpty(name))
					name = _path.TrimEnd('\\');

                // Zero turns truncation off; with 5, "Documents" shows as "Docum...".
                if (_maxNameLength > 0 && _maxNameLength < name.Length)
                    name = name.Substring(0, _maxNameLength) + "...";

				_text.text = name;
			}
			else 
			{
				_text.text = string.Empty;
			}
		}
	}

	public void OnClick() 
	{
		if (_fileBrowser == null)
			return;
		
		_fileBrowser.path = path;
	}

	public void SetFileBrowser(FileBrowser fileBroswer) 
	{
		_fileBrowser = fileBroswer;
	}
}
