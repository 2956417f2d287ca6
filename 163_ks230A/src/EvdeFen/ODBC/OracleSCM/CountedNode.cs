/*
 * Holds a count starting at one; ToString builds an OK from this node and Count and returns that
 * object's text.
 */
namespace EvdeFen.ODBC.OracleSCM
{
	class CountedNode :
    			Oj
	{
		internal int Count = 1;

		internal CountedNode()
		{ }

		public override string ToString()
		{
			var result =
				new OK(this, Count).ToString();

			return result;
		}
	}
}
