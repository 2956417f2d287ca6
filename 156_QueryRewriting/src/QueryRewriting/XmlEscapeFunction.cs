using System.Xml.XPath;
using EvdeFen.Sql;

namespace QueryRewriting
{
	//Returns an escaped version of string, where each XML markup character is replaced with an appropriate entity reference.
	//EXAMPLE :
	//   This query returns a character data escaped version of the column P.Comment.
	//   Select XML_Escape(p.Comment) from purchaseorderheader P

	class XmlEscapeFunction : ScalarFunctionBase
	{
		public XmlEscapeFunction() : base("XML_ESCAPE", 16, 1, 1)
		{

		}

		/// <summary>
		/// Returns the input with XML markup characters replaced by entity references. Only string
		/// input is accepted, and null or default input gives null.
		/// </summary>
		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			object result;
			if (IsNullOrDefault(args[0]))
			{
				result = null;
			}
			else if (args[0] is string)
			{
				result = StringUtil2.vK((string)args[0]);
			}
			else
			{
				throw ErrorFactory2.S("Function", ErrorFactory2.l("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			return result;
		}
	}
}
