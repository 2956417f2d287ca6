/*
 * Scans the SupportedFunctions list from the license catalog in order and returns the first name
 * for which parser.E().O(name) is true, or null when the list is null or nothing matches.
 */
namespace DataProviderSettings
{
	internal class FunctionNameResolver : ServiceContext
	{
			
		public override string FindSupportedFunction(CommandParser parser)
		{
			string[] names = ProviderSetup.LicenseCatalog.y(CacheFeature.SupportedFunctions);
			if (names != null)
			{
				IFunctionNameSet functionNames = parser.E();
				for (int index = 0; index < names.Length; index++)
				{
					string name = names[index];
					if (functionNames.O(name))
					{
						return name;
					}
				}
			}
			return null;
		}
	}

}
