/// <summary>
/// Stands in for the native Android keyboard used by the chat: ChatPopup polls Text, IsDone and
/// IsCanceled while it is open. Submit is the input side (whatever types into it).
/// </summary>
public static class AndroidKeyboard
{
	static bool isOpen;
	static int maxLength = int.MaxValue;

	public static string Text { get; private set; } = string.Empty;
	public static bool IsDone { get; private set; }
	public static bool IsCanceled { get; private set; }

	public static void Open()
	{
		isOpen = true;
		Text = string.Empty;
		IsDone = false;
		IsCanceled = false;
	}

	public static void Close()
	{
		isOpen = false;
	}

	public static void SetMaxLength(string length)
	{
		maxLength = int.Parse(length);
	}

	/// <summary>
	/// Types text into the open keyboard and confirms it; ignored while closed.
	/// </summary>
	public static void Submit(string text)
	{
		if (!isOpen)
			return;

		Text = text.Length > maxLength ? text.Substring(0, maxLength) : text;
		IsDone = true;
	}
}
