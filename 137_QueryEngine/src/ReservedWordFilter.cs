/*
 * Returns the first word from an option-supplied list for which token.I(word) is true, or null
 * when the list is absent or nothing matches, so list order decides the result.
 */
namespace QueryEngine
{
	internal class ReservedWordFilter : EmptyDialect
	{
		public override string FindReservedWord(SqlText text)
		{
			checked
			{
				string[] array = OperationRegistry.OptionMap.H((ConnectionOption)128);
				if (array != null)
				{
					ParameterToken token = text.M();
					int i = 0;
					while (true)
					{
						if (i < array.Length)
						{
							string word = array[i];
							if (token.I(word))
							{
								return word;
							}
							i++;
							continue;
						}
						break;
					}
				}
				return null;
			}
		}
	}
}
