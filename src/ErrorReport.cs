/// <summary>
/// Server error code plus a list of messages indexed by the active language.
/// </summary>
public class ErrorReport
{
    public string ErrorCode;
    public System.Collections.Generic.List<string> ErrorMessage;
}
