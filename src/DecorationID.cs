/// <summary>
/// Decoration id sent to the server and used as the sprite number (deco1, deco2, ...); 0 is none.
/// </summary>
public enum DecorationID
{
	None = 0,
	Tissue,
	SugarGlider,
	Fireworks,
	CowboyHat,
	Chocolate,
	Wine
}
