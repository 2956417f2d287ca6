/*
 * Names the two extended property kinds, KeyValuePair and XmlBlob, as shared instances created
 * through a private constructor.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class ExtendedPropertyType
	{
		public static ExtendedPropertyType KeyValuePair = new ExtendedPropertyType("KeyValuePair");
		public static ExtendedPropertyType XmlBlob = new ExtendedPropertyType("XmlBlob");

		private string name = "";

		private ExtendedPropertyType(string sType)
		{
			this.name = sType;
		}
		public string GetName()
		{
			return name;
		}
		public static ExtendedPropertyType Parse(string sType)
		{
			string sComparison;
			ExtendedPropertyType oType;

			sComparison = sType.ToLower();
			// Matching ignores case, so xmlblob yields XmlBlob; any other text throws a
			// ContactCoreException error naming the input.
			if (KeyValuePair.GetName().ToLower().Equals(sComparison))
			{
				oType = KeyValuePair;
			}
			else if (XmlBlob.GetName().ToLower().Equals(sComparison))
			{
				oType = XmlBlob;
			}
			else
			{
				throw GoogleErrorMessages.CreateError("ContactCoreException", "The value {0} is not a valid value for the ExtendedProperty schema.", sType);
			}

			return oType;
		}
	}
}
