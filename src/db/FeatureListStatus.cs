/*
 * Pairs an integer ID with an always flag, both set once in the constructor and only read
 * afterwards.
 */
namespace dorsalin.db
{
	public class FeatureListStatus
	{
		private	int	id;
		private	bool	always;
	
		public FeatureListStatus(int id, bool always)
		{
			this.id		= id;
			this.always	= always;
		}

		public int getID()
		{
			return id;
		}

		public bool isAlways()
		{
			return always;
		}
	}
}
