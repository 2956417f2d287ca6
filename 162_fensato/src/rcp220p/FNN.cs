/*
 * Splits a column name into path parts with the configured notation: bracket splitting when
 * enabled, otherwise splitting on the character with a leading "$" part removed.
 */
namespace rcp220p 
{
	internal class FNN
	{
		// Available notation character.
		private readonly FNj notation;

		public FNN(FNj objectNotation)
		{
			notation = objectNotation;
		}

		public FNj N()
		{
			FNj result = notation;
			return result;
		}

		public object[] J(string name)
		{
			object[] parts;
			if (N().k())
			{
				parts = Pg.iK(name, N().r());
			}
			else
			{
				parts = Pg.iB(name, N().r());
				if (parts.Length > 0 && parts[0].Equals("$"))
				{
					object[] trimmed = new object[parts.Length - 1];
					for (int index = 1; index < parts.Length; index++)
					{
						trimmed[index - 1] = parts[index];
					}
					return trimmed;
				}
			}

			return parts;
		}
	}
}
