/*
 * Pairs a data type name with its parenthesized arguments, as DialectUtilities.ParseDataType
 * builds them.
 */
namespace ck200r
{
	internal class DataTypeSpec
	{
		private string name;
		private string[] arguments;
		public string GetName()
		{
			return name;
		}
		public string[] GetArguments()
		{
			return this.arguments;
		}
		public DataTypeSpec(string name, string[] arguments)
		{
			this.name = name;
			this.arguments = arguments;
		}
	}
}
