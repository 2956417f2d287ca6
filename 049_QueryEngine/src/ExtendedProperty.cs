/*
 * Holds a named extended property with its value and ExtendedPropertyType, renders it as a
 * gd:extendedProperty element, and writes name and value into a RequestContext2 under numbered
 * keys.
 */
using System.Security;
using QueryEngine;

namespace QueryEngine
{
	internal sealed class ExtendedProperty
	{

		private string name = "";
		private string value = "";
		private ExtendedPropertyType propertyType = ExtendedPropertyType.KeyValuePair;

		public ExtendedProperty(string sKey, string sValue, ExtendedPropertyType PropertyType)
		{
			this.name = sKey;
			this.value = sValue;
			this.propertyType = PropertyType;
		}
		public string GetName()
		{
			return name;
		}
		public void WriteFields(RequestContext2 oCache)
		{
			oCache.HA("extendedpropertyname#", this.name);
			oCache.HA("extendedpropertyvalue#", this.value);
		}
		public string ToXml()
		{
			string sExtendedProperty;

			if (!StringUtil.yv(name) && !StringUtil.yv(this.value))
			{
				// The type is compared by reference, which works because Parse only returns the
				// two shared instances. KeyValuePair puts the escaped value in an attribute; any
				// other type puts the value as element content.
				if (this.propertyType == ExtendedPropertyType.KeyValuePair)
				{
					sExtendedProperty = "<gd:extendedProperty name='" + SecurityElement.Escape(name) + "' " + "value='" + SecurityElement.Escape(this.value) + "'/>";
				}
				else
				{
					sExtendedProperty = "<gd:extendedProperty name='" + SecurityElement.Escape(name) + "' " + ">" + this.value + "</gd:extendedProperty>";
				}
			}
			else
			{
				sExtendedProperty = "";
			}

			return sExtendedProperty;
		}
	}
}
