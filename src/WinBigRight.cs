/// <summary>
/// Adds no members; a separate type that behaves exactly as WinBigLeft.
/// </summary>
public class WinBigRight : WinBigLeft { }
