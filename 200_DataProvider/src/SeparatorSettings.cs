/*
 * Holds two private text settings: a separator of "=" and an empty terminator.
 */
namespace DataProvider
{
	internal class SeparatorSettings
	{
		private string separator = "=";
		private string terminator = "";

		internal SeparatorSettings()
		{
		}
	}
}
