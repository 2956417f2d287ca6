/*
 * Holds a party identifier as a type and value pair, both starting empty.
 */
using System;

namespace ConnectionProperties
{

	sealed class PartyIdentifier : CertificateItemBase
	{
		private System.String identifierType = "";
		private System.String identifierValue = "";
		
		
		public PartyIdentifier()
		{
		}

		public void SetIdentifierType(string serviceType)
		{
			this.identifierType = serviceType;
		}

		public void SetIdentifierValue(System.String action)
		{
			this.identifierValue = action;
		}

		public void Clear()
		{
			this.identifierType = "";
			this.identifierValue = "";
		}

		/// <summary>
		/// True only when StringUtil.Gp holds for both the type and the value; Clear returns both
		/// to "".
		/// </summary>
		public bool IsComplete()
		{
			bool result = StringUtil.Gp(this.identifierType) && StringUtil.Gp(this.identifierValue);
			return result;
		}
	}
}
