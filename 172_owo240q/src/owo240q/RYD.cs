namespace owo240q
{
	/*========================================================================
	 *	This class chooses the data readers for the results of staging commands.
	 *=======================================================================*/
	internal sealed class RYD  : eRW
	{
		
		//	This method returns no data reader for the specified column.
		public eTe IF(vc a, int b, string d)
		{
			// No per-column reader is given, so the column falls back to default handling.
			eTe reader = null;

			return reader;
		}


		
		//	This method creates a data reader for a staging command.
		public eTe We(vc connection, ezh query)
		{
			eYR node = query.S();

			// Only staging nodes get the dedicated reader. For anything else, null is returned so
			// normal reader selection applies.
			if (node is RYQ)
			{
				eTe reader = new RYT();

				reader.w(connection);
				reader.HV(query);

				return reader;
			}

			return null;
		}
	}
}
