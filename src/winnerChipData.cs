/// <summary>
/// Winner payout animation state, with winChips presumably counted up toward winMaxChips over
/// aniTime.
/// </summary>
public class winnerChipData
{
    public byte aniPlay;
    public float aniTime;
    public long winChips;
    public long winMaxChips;
}
