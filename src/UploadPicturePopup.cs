/*
 * Walks the player through picking, cropping and uploading a profile photo. Show subscribes to the
 * Android camera and file browser picks and resets the panels. Any pick ends in InitCrop, which
 * copies the picture into _selectedImage, stores the display scale in _ratio and sizes the crop
 * view with a centred square handle. OnCrop maps the handle back to source pixels through _ratio,
 * cuts that region, scales it to IMAGE_SIZE and shows it for confirmation, so it needs a preceding
 * InitCrop. UsePicture_Click uploads the shown texture and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UploadPicturePopup : Popup
{
	/// <summary>
	/// Lower bound for the crop panel and background sizes after they shrink to fit a smaller view.
	/// </summary>
	private const float MAX_CROP_IMAGE_BACKGROUND_SIZE = 200f;

	[SerializeField]
	private GameObject _chooseOrUsePhotoRoot;
	[SerializeField]
	private GameObject _takeOrChoosePhotoPanel;
	[SerializeField]
	private GameObject _choosePhotoPanel;
	[SerializeField]
	private GameObject _usePhotoPanel;
	[SerializeField]
	private GameObject _fileBrowserPanel;
	
	[SerializeField]
	private RawImage _image;

	[SerializeField]
	private RectTransform _cropPhotoRootRectTransform;
	[SerializeField]
	private RectTransform _cropBackgroundRectTransform;
	[SerializeField]
	private RectTransform _cropSourceImageRectTransform;
	[SerializeField]
	private RectTransform _cropHandleRectTransform;
	[SerializeField]
	private RawImage _cropSourceImage;
	[SerializeField]
	private RawImage _cropImage;

    
	/// <summary>
	/// Working copy of the picked picture; InitCrop sets it and OnCrop clears it.
	/// </summary>
	private Texture2D _selectedImage;
	/// <summary>
	/// Display pixels per source pixel; OnCrop divides by it to return to source pixels.
	/// </summary>
	private float _ratio;
	/// <summary>
	/// The two layout sizes are captured on the first InitCrop, before it changes them, so later
	/// crops shrink from the designed size and not from a previous crop's.
	/// </summary>
	private Vector2 _cropPhotoPanelMaxSize;
	private Vector2 _cropImageBackgroundMaxSize;
    private bool _isInit;
	/// <summary>
	/// Serves both as the JPEG quality for the working copy and as the side of the final square
	/// picture.
	/// </summary>
	public const int IMAGE_SIZE = 100;

	/// <summary>
	/// Largest area the picture is shown at in the crop view.
	/// </summary>
	private static readonly Vector2 MAX_CROP_IMAGE_SIZE = new Vector2(725, 512);

	public Text TitleText;
	public Text TakeDescription;
	public Text UseDescription;
	public Text ChooseDescription;
	public Text UseText;
	public Text CancelText;
	public Text CropBtnText;
	public List<Text> TakeTexts;
	public List<Text> ChooseTexts;

	private void SetupString()
	{
		TitleText.text = StringDataManager.GetString("POPUPS", "UPICTURE_TITLE");
		TakeDescription.text = StringDataManager.GetString("POPUPS", "UPICTURE_TAKEDESC");
		UseDescription.text = StringDataManager.GetString("POPUPS", "UPICTURE_USEDESC");
		ChooseDescription.text = StringDataManager.GetString("POPUPS", "UPICTURE_CHOOSEDESC");
		UseText.text = StringDataManager.GetString("POPUPS", "UPICTURE_USE");
		CancelText.text = StringDataManager.GetString("POPUPS", "UPICTURE_CANCEL");
		CropBtnText.text = StringDataManager.GetString("POPUPS", "UPICTURE_CROP");

		foreach (Text item in TakeTexts)
		{
			item.text = StringDataManager.GetString("POPUPS", "UPICTURE_TAKE");
		}

		foreach (Text item in ChooseTexts)
		{
			item.text = StringDataManager.GetString("POPUPS", "UPICTURE_CHOOSE");
		}
	}

	public override void Show()
	{
		base.Show();

		SetupString();
		// The Android event is added here and removed in Hide; the file browser callback is
		// assigned, so showing again replaces it rather than adding another.
		AndroidCamera.instance.OnImagePicked += OnImagePicked;
		_fileBrowserPanel.GetComponent<FileBrowser>().OnImagePicked = OnImagePicked;

		// The current photo is the preview until a crop replaces it.
		if (ServerManager.Instance.PlayerPhoto != null)
		{
			_image.texture = ServerManager.Instance.PlayerPhoto;
		}

		_chooseOrUsePhotoRoot.SetActive(true);
		_usePhotoPanel.SetActive(false);
		_takeOrChoosePhotoPanel.SetActive(true);
		_choosePhotoPanel.SetActive(false);
		_fileBrowserPanel.SetActive(false);
		_cropPhotoRootRectTransform.gameObject.SetActive(false);
	}

	public override void Hide()
	{
		base.Hide();
		AndroidCamera.instance.OnImagePicked -= OnImagePicked;
	}

	public void GetImageFromGallery()
	{
		_chooseOrUsePhotoRoot.SetActive(false);
		_fileBrowserPanel.SetActive(true);

		SoundManager.instance.PlayButtonSound();
		// Opens both the file browser panel and the Android gallery; a pick from either ends in
		// InitCrop.
		AndroidCamera.instance.GetImageFromGallery();
	}

    public void GetImageFromCamera()
	{
		SoundManager.instance.PlayButtonSound();
		AndroidCamera.instance.GetImageFromCamera();
	}

	#region Custom image source

	private void OnImagePicked(string result)
    {
        // Empty results are ignored; anything else must be base64 text, as
        // Convert.FromBase64String throws on other input.
        if (result.Length > 0)
        {
			byte[] fileData = System.Convert.FromBase64String(result);
			// LoadImage replaces the 1x1 size with the decoded picture's size.
			Texture2D tempContent = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			tempContent.LoadImage(fileData);
			InitCrop(tempContent);
		}
	}
	#endregion

	#region Device camera and gallery

	private void OnImagePicked(AndroidImagePickResult result)
	{
		// A picture closes the file browser as its own pick does; none leaves it open.
		if (result.image != null)
			_fileBrowserPanel.SetActive(false);
		InitCrop(result.image);
	}
	
	#endregion
	
	/// <summary>
	/// Closes the browser before cropping; a null texture brings the chooser back through InitCrop.
	/// </summary>
	private void OnImagePicked(Texture2D texture)
	{
		_fileBrowserPanel.SetActive(false);
		InitCrop(texture);
	}
	
	/// <summary>
	/// Any picker cancel closes the whole popup; the error text is not read.
	/// </summary>
	public void OnChoiceCancel(string error)
	{
		Hide();
	}

	public void UsePicture_Click()
	{
		SoundManager.instance.PlayButtonSound();
		// Uploads what _image shows, which after OnCrop is the cropped square.
		ServerManager.Instance.UploadProfilePicture(_image.texture as Texture2D);

		Hide();
	}

	/// <summary>
	/// Returns to the take-or-choose step; _image still holds the last crop.
	/// </summary>
	public void SelectAgain_Click()
	{
		SoundManager.instance.PlayButtonSound();
		_usePhotoPanel.SetActive(false);
		_takeOrChoosePhotoPanel.SetActive(true);
		_choosePhotoPanel.SetActive(false);
	}

	#region Crop widget
	private bool InitCrop(Texture2D source)
	{
        if (source == null)
        {
            // Without a picture the chooser returns and the crop view stays closed.
            _chooseOrUsePhotoRoot.SetActive(true);
            return false;
        }
        if (!_isInit)
        {
            _cropPhotoPanelMaxSize = _cropPhotoRootRectTransform.sizeDelta;
            _cropImageBackgroundMaxSize = _cropBackgroundRectTransform.sizeDelta;
            _isInit = true;
        }

		int width = source.width;
		int height = source.height;
		
        _selectedImage = new Texture2D(width, height, TextureFormat.ARGB32, false);
        // The round trip through a quality-100 JPEG gives the crop its own texture, separate from
        // the caller's.
        _selectedImage.LoadImage(source.EncodeToJPG(IMAGE_SIZE));
		_selectedImage.Apply(false);

		// Scale so both sides fit: e.g. a 1450x1024 image gives ratio 0.5 and a 725x512 view, and a
		// 1024x768 one is fitted by height to 682x512. A portrait image is fitted by height to 512.
		_ratio = Mathf.Min(MAX_CROP_IMAGE_SIZE.x / width, MAX_CROP_IMAGE_SIZE.y / height);

		// Small pictures are enlarged: 100x100 gives ratio 5.12 and a 512x512 view.
		Vector2 cropImageSize = new Vector2(Mathf.Floor(width * _ratio), Mathf.Floor(height * _ratio));

		_cropSourceImageRectTransform.sizeDelta = cropImageSize;
		// The handle starts as the largest square that fits, centred, for example 512x512 on a
		// 682x512 view.
		float squareSide = cropImageSize.x < cropImageSize.y ? cropImageSize.x : cropImageSize.y;
		_cropHandleRectTransform.sizeDelta = new Vector2(squareSide, squareSide);

		_cropHandleRectTransform.localPosition = Vector3.zero;

		_cropSourceImage.texture = _selectedImage;
		_cropImage.texture = _selectedImage;

		// Panel and background shrink by the space the view leaves unused: a 682x512 view takes 43
		// off each width, never going below 200.
		Vector2 deltaVector = MAX_CROP_IMAGE_SIZE - cropImageSize;

		Vector2 newPanelSize = _cropPhotoPanelMaxSize - deltaVector;
		newPanelSize.x = Mathf.Max(newPanelSize.x, MAX_CROP_IMAGE_BACKGROUND_SIZE);
		newPanelSize.y = Mathf.Max(newPanelSize.y, MAX_CROP_IMAGE_BACKGROUND_SIZE);
		_cropPhotoRootRectTransform.sizeDelta = newPanelSize;

		Vector2 newBgSize = _cropImageBackgroundMaxSize - deltaVector;
		newBgSize.x = Mathf.Max(newBgSize.x, MAX_CROP_IMAGE_BACKGROUND_SIZE);
		newBgSize.y = Mathf.Max(newBgSize.y, MAX_CROP_IMAGE_BACKGROUND_SIZE);
		_cropBackgroundRectTransform.sizeDelta = newBgSize;

		_cropPhotoRootRectTransform.gameObject.SetActive(true);

		return true;
	}

	public void OnCrop()
	{
		Vector2 imageHalfSize = _cropSourceImageRectTransform.sizeDelta * 0.5f;
		Vector2 handlePosition = _cropHandleRectTransform.localPosition;
		Vector2 handleSize = _cropHandleRectTransform.sizeDelta;
		// The handle's position is relative to the image centre, so adding half the image size
		// gives its bottom-left corner in view pixels, the same bottom-left origin GetPixels uses.
		Vector2 handleLeftBottomPos = imageHalfSize + (handlePosition - handleSize * 0.5f);
		float ratioInverce = 1 / _ratio;
		// Example: a 1024x768 picture shown at 682x512 with a centred 512 handle has its corner at
		// (85, 0); dividing by the ratio (times 1.5) gives x 127, y 0 and a 768x768 region, which
		// fits inside 1024.
		int x = Mathf.Max(Mathf.FloorToInt(handleLeftBottomPos.x * ratioInverce), 0);
		int y = Mathf.Max(Mathf.FloorToInt(handleLeftBottomPos.y * ratioInverce), 0);
		int width = Mathf.FloorToInt(handleSize.x * ratioInverce);
		// Trimming keeps the region inside the texture when rounding or the handle reaches past an
		// edge.
		if (x + width > _selectedImage.width)
		{
			width = _selectedImage.width - x;
		}
		int height = Mathf.FloorToInt(handleSize.y * ratioInverce);
		if (y + height > _selectedImage.height)
		{
			height = _selectedImage.height - y;
		}

		Color[] pixels = _selectedImage.GetPixels(x, y, width, height);
		Texture2D cropesImage = new Texture2D(width, height);
		cropesImage.SetPixels(pixels);
		cropesImage.Apply();
		TextureScale.Bilinear (cropesImage, IMAGE_SIZE, IMAGE_SIZE);
		_image.texture = cropesImage;
		
		// Only the crop result is kept; cropping again needs a new pick.
		_selectedImage = null;
		_cropPhotoRootRectTransform.gameObject.SetActive(false);
		_chooseOrUsePhotoRoot.SetActive(true);
		_usePhotoPanel.SetActive(true);
		_takeOrChoosePhotoPanel.SetActive(false);
		_choosePhotoPanel.SetActive(false);
	}
	
	/// <summary>
	/// Back to the choose panel with the crop view and file browser closed; the picked picture goes
	/// unused.
	/// </summary>
	public void OnCancel()
	{
		_cropPhotoRootRectTransform.gameObject.SetActive(false);
		_fileBrowserPanel.gameObject.SetActive(false);
		_chooseOrUsePhotoRoot.SetActive(true);
		_usePhotoPanel.SetActive(false);
		_takeOrChoosePhotoPanel.SetActive(false);
		_choosePhotoPanel.SetActive(true);
	}
	#endregion
}
