// Stand-in for the enum used by the JSON package's example scripts in src/RenleRa/Json/Examples.
namespace RenleRa.Json.Examples
{
	public enum JNObjectType { BaseClass }
}
