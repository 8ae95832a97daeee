/// <summary>
/// Declares no members; a VoucherType holds only unnamed values, default 0.
/// </summary>
public enum VoucherType
{
}
