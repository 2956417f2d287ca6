using System;
using System.Collections.Generic;

namespace dlo150T
{
	/// <summary>
	/// Represents Extended Property types available in an ExtendedContact.
	/// </summary>
	internal sealed class SZx
	{
		public static SZx Q = new SZx("KeyValuePair");
		public static SZx l = new SZx("XmlBlob");


		private string typeName = "";

		private SZx(string typeName)
		{
			this.typeName = typeName;
		}


		/// <summary>
		/// Returns the name of the SZx.
		/// </summary>
		/// <returns></returns>
		public string pS()
		{
			return typeName;
		}

		/// <summary>
		/// Converts a string value into a ExtendedContactExtendedPropertyType object.
		/// </summary>
		/// <returns></returns>
		public static SZx t(string value)
		{
			// Only KeyValuePair and XmlBlob are accepted, in any case. Any other value throws
			// instead of falling back to a default.
			String type = value.ToLower();

			if (Q.pS().ToLower().Equals(type))
			{
				return Q;
			}
			else if (l.pS().ToLower().Equals(type))
			{
				return l;
			}
			else
			{
				throw GFM.e("ContactCoreException", "The value {0} is not a valid value for the ExtendedProperty schema.", value);
			}
		}
	}
}
