/*
 * Shows one entry of a file browser list (a drive, folder, plain file or image) with its icon,
 * thumbnail and shortened name. One of the Set methods records the entry's path and kind and
 * updates the visuals. OnClick later uses that kind to move the browser to the path or to ask it
 * to open the file or texture.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FileItem : MonoBehaviour
{
	public enum FileType
	{
		Drive,
		Folder,
		File,
		Image,
	}

	[SerializeField]
	private FileBrowser _fileBrowser;
	[SerializeField]
	private RawImage _image;
	[SerializeField]
	private GameObject _driveIcon;
	[SerializeField]
	private GameObject _folederIcon;
	[SerializeField]
	private Text _text;
	[SerializeField]
	private int _maxNameLength;

	private string _path;
	private FileType _fileType;
	private Texture2D _texture;
	public bool showName = true;

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	public void OnClick()
	{
		if(_fileBrowser == null)
		{
			return;
		}
		// Drives and folders navigate by assigning the browser's path. Images hand over the stored
		// texture. Every other kind, here File, opens by path.
		switch(_fileType)
		{
			case FileType.Drive:
			case FileType.Folder:
				_fileBrowser.path = path;
				break;
			case FileType.Image:
				_fileBrowser.Open(_texture);
				break;
			default:
				_fileBrowser.Open(path);
				break;
		}
	}

	public void SetDrive(string drive)
	{
		Set(drive, FileType.Drive);
	}

	public void SetFolder(string path)
	{
		Set(path, FileType.Folder);
	}

	public void SetFile(string path)
	{
		Set(path, FileType.File);
	}

	public void SetImage(string path, Texture2D texture)
	{
		// Set makes the image transparent, so alpha is restored to 1 only after it runs; swapping
		// the order would hide the thumbnail.
		Set(path, FileType.Image);
		_texture = texture;
		if(_image != null)
		{
			_image.color = new Color(1f, 1f, 1f, 1f);
			_image.texture = texture;
		}
	}

	private void Set(string path, FileType fileType)
	{
		_path = path;
		_fileType = fileType;

		_driveIcon.SetActive(false);
		_folederIcon.SetActive(false);
		
		// Alpha 0 hides the thumbnail for every entry until SetImage makes it opaque again.
		_image.color = new Color(1f, 1f, 1f, 0f);

		switch(_fileType)
		{
			case FileType.Drive:
					_driveIcon.SetActive(true);
					break;
			case FileType.Folder:
					_folederIcon.SetActive(true);
					break;
		}

		// When showName is false the label keeps whatever text it already had.
		if(showName && _text != null)
		{
			if(!string.IsNullOrEmpty(_path))
			{
				// A root, such as "C:\" or "/", yields an empty name, so "C:" or "/" is shown
				// instead.
				string n = _path.Substring(_path.LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar }) + 1);
				if(string.IsNullOrEmpty(n))
				{
					n = _path.TrimEnd('\\');
				}
				// A zero or negative _maxNameLength turns truncation off; with 5, "document.txt"
				// becomes "docum...".
				if (_maxNameLength > 0 && _maxNameLength < n.Length)
				{
					n = n.Substring(0, _maxNameLength) + "...";
				}
				_text.text = n;
			}
			else
			{
				_text.text = string.Empty;
			}
		}
	}

	public string path
	{
		get
		{
			return _path;
		}
	}

	public FileType fileType
	{
		get
		{
			return _fileType;
		}
	}

	public Texture2D texture
	{
		get
		{
			return _image != null ? (Texture2D)_image.texture : null;
		}
	}




}
