/// <summary>
/// Matches a picture reply shaped {"data":{"url":...}}, as read by DeserializePictureURLObject.
/// </summary>
public class FacebookJson {
	public FacebookImageURL data;
	
}

public class FacebookImageURL {
	public string url;
}
