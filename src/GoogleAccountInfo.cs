/// <summary>
/// Hold the data that is requested back from the server
/// </summary>
public class GoogleAccountInfo
{
  public string id;
  /// <summary>
  /// The nested types mirror the shape of the returned data, so the name and image fields sit one
  /// level down.
  /// </summary>
  public Names Name;
  public string gender;
  public ImageObject image;

  public class Names
  {
    public string givenName;
    public string familyName;
  }
  public class ImageObject
  {
    public string url;
  }
}
