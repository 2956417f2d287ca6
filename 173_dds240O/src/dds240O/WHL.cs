/*
 * Holds preamble fields and writes them as a Preamble XML document, or reads them back from one,
 * in one of two layouts chosen by the inherited x() value. Value 1 nests the authority code and
 * version under standardName and standardVersion; value 0 writes flat DateTimeStamp, authority,
 * usage and version elements. pOD builds the text and pOM reads the same paths back, so the two
 * must change together.
 */
using System;
using dds240O;

namespace dds240O
{
	internal sealed class WHL : WFU
	{
		private WLk authorityCode = new WLk();
		private WLk versionIdentifier = new WLk();
		private int usageCode = 0;
		private WLk dateTimeStamp = new WLk();
		private bool includeProlog = true;
		public WHL(Object w) : base(w, "Preamble")
		{
			this.n();
		}

		/// <summary>
		/// Sets every field back to empty and the usage code to 0. WIk errors from the setters are
		/// ignored, and base.ppy() still runs in the finally block.
		/// </summary>
		protected internal void n()
		{						
			try
			{
				Q("");
				m("");
				x(0);
				this.k("");
			}
			catch (WIk)
			{
			}
			finally
			{
				base.ppy();
			}
		}

		protected internal override string pOD()
		{			
			WLk objData = new WLk();
			
			// The declaration and DOCTYPE are written only while includeProlog is true. If x() is
			// neither 0 nor 1, no DOCTYPE and no child elements appear, only the empty Preamble
			// element.
			if (includeProlog)
			{
				objData.T("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				if (this.x() == 1)
				{
					objData.T("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
				}
				else if (this.x() == 0)
				{
					objData.T("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
				}
			}
			
			a(objData, "Preamble", 0, true);
			if (this.x() == 1)
			{
				T(objData, "standardName", "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
				T(objData, "standardVersion", "VersionIdentifier", versionIdentifier, 1);
			}
			else if (this.x() == 0)
			{
				l(objData, "DateTimeStamp", dateTimeStamp, 1);
				l(objData, "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
				// usageCode 0 writes Test and 1 writes Production; any other value leaves
				// GlobalUsageCode out.
				switch (this.usageCode)
				{
					case 0:
						this.k(objData, "GlobalUsageCode", "Test", 1); 
						break;
					case 1:
						this.k(objData, "GlobalUsageCode", "Production", 1);
						break;
				}
				l(objData, "VersionIdentifier", versionIdentifier, 1);
			}
			a(objData, "Preamble", 0);
			string retVal = objData.R();
			return retVal;
		}

		protected internal override void pOM()
		{			
			if (this.x() == 1)
			{
				this.F(this.authorityCode, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
				this.F(versionIdentifier, "/Preamble/standardVersion/VersionIdentifier", true);
			}
			else if (this.x() == 0)
			{
				this.F(versionIdentifier, "/Preamble/VersionIdentifier", true);
				this.F(dateTimeStamp, "/Preamble/DateTimeStamp", true);
				this.F(this.authorityCode, "/Preamble/GlobalAdministeringAuthorityCode", true);
				WLk objSnt = new WLk();
				this.F(objSnt, "/Preamble/GlobalUsageCode", true);
				// Only test or production are accepted, giving 0 and 1 as pOD writes them; any
				// other text throws WIk 3008.
				if (objSnt.TX("test"))
				{
					this.usageCode = 0;
				}
				else if (objSnt.TX("production"))
				{
					this.usageCode = 1;
				}
				else
				{
					throw new WIk(3008, "Unknown value for GlobalUsageCode.");
				}
			}
		}

		public bool i()
		{
			bool retVal = includeProlog;
			return retVal;
		}

		public void P(bool Value)
		{
			this.includeProlog = Value;
		}

		public void Q(string strValue)
		{
			v(this.authorityCode, strValue);
		}

		public void m(string strValue)
		{
			v(versionIdentifier, strValue);
		}

		/// <summary>
		/// Besides storing the usage code, this also sets the inherited hui flag.
		/// </summary>
		public void x(int iValue)
		{
			this.usageCode = iValue;
			this.hui = true;
		}

		public void k(string strValue)
		{
			v(this.dateTimeStamp, strValue);
		}
	}
}
