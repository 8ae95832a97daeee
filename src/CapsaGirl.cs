/// <summary>
/// Companion girl id as the server sends it; 0 is no girl. The name is the sprite under
/// Images/CapsaGirls.
/// </summary>
public enum CapsaGirl
{
	None = 0,
	Aerin,
	Angelica,
	Celestine,
	Celina,
	Eliza,
	Silviana
}
