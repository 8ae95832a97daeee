// Stands in for the SmartFox 2X client's Room and User entities (as announced by the server).
namespace Sfs2X.Entities
{
	public class Room
	{
		public int Id { get; private set; }
		public string Name { get; private set; }

		public Room(int id, string name)
		{
			Id = id;
			Name = name;
		}
	}

	public class User
	{
		public int Id { get; private set; }
		public string Name { get; private set; }

		public User(int id, string name)
		{
			Id = id;
			Name = name;
		}
	}
}
