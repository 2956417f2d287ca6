using Pk;

namespace pelnefen
{
	/// <summary>
	///Transaction command that keeps the prepared query created for it
	///</summary>
	internal class Qml : TB
	{

		private Qmx preparedQuery;
		public Qml(PZ owner, AeZ command) : base(owner, command)
		{
		}
		public void K(Qmx p)
		{
			if ((preparedQuery != null) && ((object)preparedQuery != (object)p))
			{
				preparedQuery.ya();
			}
			preparedQuery = p;
		}
		public Qmx K()
		{
			return preparedQuery;
		}
	}
}
