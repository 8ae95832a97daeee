using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FileBrowser : MonoBehaviour
{
	/// <summary>
	/// Prefixed to absolute file paths so WWW can load local images as URLs.
	/// </summary>
	private const string FILE_PROTOCOL = "file://";

	/// <summary>
	/// Placed in the path bar after the folder items; on each clear it is taken out of _pathRoot
	/// and hidden rather than pooled.
	/// </summary>
	[SerializeField]
	private RectTransform _pathFolderDriver;
	[SerializeField]
	private PathItem _pathFolderPrefab;
	[SerializeField]
	private GameObject _pathSperatorPrefab;
	/// <summary>
	/// Visible area of the path bar; when _pathRoot is wider, the bar is shifted left so its right
	/// end shows.
	/// </summary>
	[SerializeField]
	private RectTransform _pathClippingRectTransform;
	[SerializeField]
	private RectTransform _pathRoot;

	[SerializeField]
	private FileItem _fileItemPrefab;
	[SerializeField]
	private RectTransform _fileRoot;

	[SerializeField]
	private GameObject _emptyFolderMessage;

	[HideInInspector]
	public Action<Texture2D> OnImagePicked;

	/// <summary>
	/// Pools of hidden, detached items, filled by the Clear methods and drained by the Get methods,
	/// so a rebuild reuses objects instead of instantiating new ones.
	/// </summary>
	private Queue<PathItem> _folderPathBuffer = new Queue<PathItem>();
	private Queue<RectTransform> _seperatorBuffer = new Queue<RectTransform>();
	private Queue<FileItem> _fileItemBuffer = new Queue<FileItem>();

	private string _path;
    


    #region MonoBehaviour Function
    
    private void OnEnable()
    {
		// Rebuilds the listing each time the component is enabled, using whatever path is
		// currently set.
		StopAllCoroutines();

		Build();
	}

	#endregion

	#region Public Function

	public void Open(Texture2D texture)
	{
		// With no subscriber, a pick does nothing.
		if (OnImagePicked == null)
			return;

		OnImagePicked(texture);
	}

	public void Open(string fullname)
	{
		
	}

	public string path
	{
		get { return _path; }
		// Assigning a path rebuilds at once; a null or empty value shows the drive list.
		set
		{
			_path = value;
			Build();
		}
	}

    #endregion

    #region Private Function

    private void Build()
    {
		Clear();

		// With no path, the bar holds only the driver item, and the list gets one entry per
		// logical drive, added synchronously.
		if (string.IsNullOrEmpty(path) && _pathRoot != null && _pathFolderPrefab != null)
		{
			BuildPath(null);

			string[] drives = Directory.GetLogicalDrives();

			for (int i = 0, max = drives.Length; i < max; i++)
			{
				FileItem folderItem = GetFileItem();
				folderItem.SetDrive(drives[i]);

				RectTransform itemRectTransform = folderItem.GetComponent<RectTransform>();
				itemRectTransform.SetParent(_fileRoot);
				itemRectTransform.SetAsLastSibling();
				itemRectTransform.localScale = Vector3.one;
			}
		}
		else
		{
			// The path bar is built now, while the entries are filled over later frames by the
			// coroutine.
			DirectoryInfo directoryInfo = new DirectoryInfo(path);

			BuildPath(directoryInfo);
			StartCoroutine(BuildFileItems(directoryInfo));
		}
	}

	private void BuildPath(DirectoryInfo directoryInfo)
	{
		if (_pathRoot == null || _pathFolderPrefab == null)
			return;

		// Walks up through Parent to the root, adding one folder item per level and a separator
		// between levels; for example, C:\a\b gives three folder items and two separators.
		while (directoryInfo != null)
		{
			PathItem folderItem = GetPathFolder();
			folderItem.path = directoryInfo.FullName;

			RectTransform itemRectTransform = folderItem.GetComponent<RectTransform>();
			itemRectTransform.SetParent(_pathRoot);
			itemRectTransform.SetSiblingIndex(-1);
			itemRectTransform.localScale = Vector3.one;

			directoryInfo = directoryInfo.Parent;

			if (directoryInfo != null)
			{
				RectTransform sep = GetPathSeperator();

				if (sep != null)
				{
					sep.SetParent(_pathRoot);
					sep.SetSiblingIndex(-1);
				}
			}
		}


		_pathFolderDriver.gameObject.SetActive(true);
		_pathFolderDriver.SetParent(_pathRoot);
		_pathFolderDriver.SetSiblingIndex(-1);

		// Positioning waits a frame because the bar's width is only known after layout runs.
		StartCoroutine(ResetPathBeginPosition());
	}

	private void Clear()
	{
		// Stopping coroutines first keeps a running BuildFileItems from adding items to the list
		// being cleared.
		StopAllCoroutines();

		ClearPath();
		ClearFileItems();

		GC.Collect();
	}

	private void ClearPath()
	{
		if(_pathRoot == null)
			return;


		_pathFolderDriver.SetParent(null);
		_pathFolderDriver.gameObject.SetActive(false);

		// Children with a PathItem go to the folder pool, and any other child is taken to be a
		// separator.
		for (int i = 0, max = _pathRoot.childCount; i < max; i++)
		{
			Transform t = _pathRoot.GetChild(i);

			t.gameObject.SetActive(false);
			PathItem p = t.GetComponent<PathItem>();

			if (p != null)
			{
				_folderPathBuffer.Enqueue(p);
			}
			else
			{
				_seperatorBuffer.Enqueue(t.GetComponent<RectTransform>());
			}
		}

		// Children are detached only after the loop, so GetChild indices stay valid while
		// iterating.
		_pathRoot.DetachChildren();
		_pathRoot.anchoredPosition = Vector3.zero;
	}

	private void ClearFileItems()
	{
		if(_fileRoot == null)
			return;

		// Children without a FileItem are hidden and detached but not pooled. An image item's
		// texture, loaded for this listing alone, is destroyed.
		for (int i = 0, max = _fileRoot.childCount; i < max; i++)
		{
			Transform t = _fileRoot.GetChild(i);

			t.gameObject.SetActive(false);

			FileItem f = t.GetComponent<FileItem>();

			if (f != null)
			{
				if (f.fileType == FileItem.FileType.Image)
				{
					Destroy(f.texture);
				}
				_fileItemBuffer.Enqueue(f);
			}
		}

		_fileRoot.DetachChildren();
		_fileRoot.anchoredPosition = Vector3.zero;
	}

	private IEnumerator ResetPathBeginPosition()
	{
		yield return new WaitForEndOfFrame();

		if (_pathClippingRectTransform != null )
		{
			// If the bar is 800 wide and the clip area 500, the offset is 300 and the bar moves to
			// x = -300; if the bar fits, its position stays at zero from ClearPath.
			float offset = _pathRoot.sizeDelta.x - _pathClippingRectTransform.rect.width;
			if (offset > 0f)
			{
				_pathRoot.anchoredPosition = new Vector3(-offset, 0f, 0f);
			}
		}
	}

	private IEnumerator BuildFileItems(DirectoryInfo directory)
	{
		if (_fileRoot == null || _fileItemPrefab == null)
			yield break;

        int fileItemCount = 0;

		// Visible subfolders come first, one per frame.
		DirectoryInfo[] childDirectories = directory.GetDirectories();

		for (int i = 0, max = childDirectories.Length; i < max; i++)
		{
			if ((childDirectories[i].Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
			{
                fileItemCount += 1;

				FileItem folderItem = GetFileItem();
				folderItem.SetFolder(childDirectories[i].FullName);

				RectTransform itemRectTransform = folderItem.GetComponent<RectTransform>();
				itemRectTransform.SetParent(_fileRoot);
				itemRectTransform.SetAsLastSibling();
				itemRectTransform.localScale = Vector3.one;

				yield return new WaitForEndOfFrame();
			}
		}

		FileInfo[] files = directory.GetFiles();

		for (int i = 0, max = files.Length; i < max; i++)
		{
			// Only visible .png/.jpg files are loaded, one at a time; a file that fails to load
			// gets no entry and is not counted.
			if ((files[i].Attributes & FileAttributes.Hidden) != FileAttributes.Hidden && IsImage(files[i].Extension))
			{
				var www = new WWW(FILE_PROTOCOL + files[i].FullName);

				yield return www;

				if (string.IsNullOrEmpty(www.error))
				{
                    fileItemCount += 1;

					FileItem imageItem = GetFileItem();
					imageItem.SetImage(files[i].FullName, www.texture);

					RectTransform itemRectTransform = imageItem.GetComponent<RectTransform>();
					itemRectTransform.SetParent(_fileRoot);
					itemRectTransform.SetAsLastSibling();
					itemRectTransform.localScale = Vector3.one;
				}
				www.Dispose();
			}
		}

        // The message shows only when nothing was added; the drive listing leaves it unchanged.
        _emptyFolderMessage.SetActive(fileItemCount <= 0);
	}

	/// <summary>
	/// Reuses and reactivates a pooled item when there is one, otherwise instantiates the prefab;
	/// it returns null only when the pool is empty and no prefab is set.
	/// </summary>
	private PathItem GetPathFolder()
	{
		if (_folderPathBuffer.Count > 0)
		{
			PathItem item = _folderPathBuffer.Dequeue();
			item.gameObject.SetActive(true);

			return item;
		}

		if (_pathFolderPrefab == null)
			return null;

		GameObject gameObject = Instantiate(_pathFolderPrefab.gameObject) as GameObject;
		gameObject.SetActive(true);

		return gameObject.GetComponent<PathItem>();
	}

	private RectTransform GetPathSeperator()
	{
		if (_seperatorBuffer.Count > 0)
		{
			RectTransform item = _seperatorBuffer.Dequeue();
			item.gameObject.SetActive(true);

			return item;
		}

		if (_pathSperatorPrefab == null)
			return null;

		GameObject gameObject = Instantiate(_pathSperatorPrefab) as GameObject;
		gameObject.SetActive(true);

		return gameObject.GetComponent<RectTransform>();
	}

	private FileItem GetFileItem()
	{
		if (_fileItemBuffer.Count > 0)
		{
			FileItem item = _fileItemBuffer.Dequeue();
			item.gameObject.SetActive(true);

			return item;
		}

		if (_fileItemPrefab == null)
			return null;

		GameObject gameObject = Instantiate(_fileItemPrefab.gameObject) as GameObject;
		gameObject.SetActive(true);

		return gameObject.GetComponent<FileItem>();
	}

    /// <summary>
    /// Compares the lowercased extension exactly, so ".PNG" matches, but ".jpeg" or an empty
    /// extension does not.
    /// </summary>
    bool IsImage(string ext)
    {
        string[] acceptExts = new string[] { ".png", ".jpg" };

        ext = ext.ToLower();
        
        for (int i = 0, max = acceptExts.Length; i < max; ++i)
        {
            if (ext.CompareTo(acceptExts[i]) == 0)
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
