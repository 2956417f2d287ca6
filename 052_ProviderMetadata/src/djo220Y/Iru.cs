/*
 * Returns the first name from the Obs.Tables list that the query's statement accepts through p, or
 * null if the list is missing or no name matches.
 */
namespace djo220Y
{
	internal class Iru : baE
	{
		public override string OI(IYW query)
		{
			string[] array = GOn.c.G(Obs.Tables);
			bool flag = array != null;
			if (flag)
			{
				IYd statement = query.E();
				for (int num = 0; num < array.Length; num++)
				{
					string text = array[num];
					flag = statement.p(text);
					if (flag)
					{
						return text;
					}
				}
			}
			return null;
		}
	}
}
