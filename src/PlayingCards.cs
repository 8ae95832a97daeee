/// <summary>
/// Card codes as the server sends them. The value is CapsaUtilities.GetCardEnum (value * 4 + suit,
/// D3 = 0 ... S2 = 51) and indexes the Images/Cards sprite sheet; J99 is the joker.
/// </summary>
public enum PlayingCards
{
	D3, C3, H3, S3,
	D4, C4, H4, S4,
	D5, C5, H5, S5,
	D6, C6, H6, S6,
	D7, C7, H7, S7,
	D8, C8, H8, S8,
	D9, C9, H9, S9,
	D10, C10, H10, S10,
	D11, C11, H11, S11,
	D12, C12, H12, S12,
	D13, C13, H13, S13,
	D1, C1, H1, S1,
	D2, C2, H2, S2,
	J99
}
