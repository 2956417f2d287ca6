/*
 * Holds a user-defined key and value, renders them as an escaped gContact:userDefinedField
 * element, and writes them into a RequestContext2 under userdefinedname# and userdefinedvalue#.
 */
using System.Security;
using QueryEngine;

namespace QueryEngine
{
	internal sealed class UserDefinedField
	{
		private string key = "";
		private string value = "";
		public UserDefinedField(string sKey, string sValue)
		{
			this.key = sKey;
			this.value = sValue;
		}
		public string ToXml()
		{
			string sUserDefinedField;

			// If either key or value fails the StringUtil.yv check, no element is produced.
			if (!StringUtil.yv(key) && !StringUtil.yv(value))
			{
				sUserDefinedField = "<gContact:userDefinedField key='" + SecurityElement.Escape(key) + "' value='" + SecurityElement.Escape(value) + "'/>";
			}
			else
			{
				sUserDefinedField = "";
			}

			return sUserDefinedField;
		}
		public string GetName()
		{
			return key;
		}
		public void WriteFields(RequestContext2 oCache)
		{
			oCache.HA("userdefinedname#", key);
			oCache.HA("userdefinedvalue#", value);
		}
	}
}
