/*
 * Copies each named query option into the request input when the source has a value. The Limit
 * option is stored as MaxOutputItems, which the router reads as its item limit.
 */
namespace MarketoConnector
{
	internal class QueryOptionsMapper
	{
		public static void CopyRequestOptions(JsonResponse source, JsonResponse target, string[] optionNames)
		{
			foreach (string optionName in optionNames)
			{
				if (StringHelper.h(optionName, "limit"))
				{
					if (!StringSplitter.uV(source.CG("Limit")))
					{
						target.Jv("MaxOutputItems", StringSplitter.Y(source.CG("Limit"), ""));
					}
				}
				else
				{
					string optionValue = source.CG(optionName);
					if (!StringSplitter.uV(optionValue))
					{
						target.Jv(optionName, optionValue);
					}
				}
			}
		}
	}
}
