/// <summary>
/// Store property tabs in their order.
/// </summary>
public enum PropertyCategory
{
	GameItems = 0,
	Transport,
	Houses,
	Treasury,
	Hobby
}
