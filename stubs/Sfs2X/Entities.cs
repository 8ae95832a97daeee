// Stands in for the SmartFox 2X client's Room entity (as announced by the server).
namespace Sfs2X.Entities
{
	public class Room
	{
		public int Id { get; private set; }

		public Room(int id)
		{
			Id = id;
		}
	}
}
