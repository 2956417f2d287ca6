/*
 * Reads system details, the parameter list of RFC_READ_TABLE and the user's decimal notation, and
 * records flags as parameter rows along the way. ReadFunctionInfo passes this object to nP
 * together with Hgb, which lists that function's parameters. That is where xi can see
 * USE_ET_DATA_4_RETURN and clear useDefaultDecimalFormat. The order in xy puts ReadFunctionInfo
 * before ReadDecimalNotation, so the flag is already set when cl handles EV_DECIMAL_NOTATION.
 */
using System.Data.Common;


namespace rys220G
{
	internal class HeH: Hgu, sv, KT
	{
		/// <summary>
		/// Stays true unless xi sees a row named USE_ET_DATA_4_RETURN. While it is true, cl writes
		/// the literal default instead of decoding the returned bytes.
		/// </summary>
		private bool useDefaultDecimalFormat = true;

		private PuP settings;

		private Pyl parameters;

		public string dt()
		{
			string str = null;
			return str;
		}

		public void xy(Pyl queryParameters)
		{
			try
			{
				this.parameters = queryParameters;
				this.C(this.parameters);
				this.settings = this.parameters.Qx();
				As.Ul(this.parameters.Qn(), this.settings, false);
				this.dmw.K("Charset=" + this.T);
				this.ReadSystemInfo();
				this.ReadFunctionInfo();
				this.ReadDecimalNotation();
			}
			catch (Ny ex)
			{
				throw ex;
			}
			finally
			{
				if (!this.e(this.dmz))
				{
					this.dmw.Wu();
				}
			}
		}

		public void xi(PuP row)
		{

			bool flag = As.UM(row.RA("ParamName"), "USE_ET_DATA_4_RETURN");
			if (flag)
			{
				this.useDefaultDecimalFormat = false;
				this.parameters.dH("USE_ET_DATA_4_RETURN", "true");
				this.parameters.Qd();
			}
		}

		protected internal override void cl(string field, byte[] value)
		{
			bool isDecimalNotation = As.UM("EV_DECIMAL_NOTATION", field);
			if (isDecimalNotation)
			{
				try
				{
					string text = null;
					bool useDefault = this.useDefaultDecimalFormat;
					if (useDefault)
					{
						text = "default";
					}
					else
					{
						// With no charset in T the bytes go through As.Pg. With a charset they go
						// through As.Pz using it.
						bool hasCharset = !As.Uz(this.T);
						if (!hasCharset)
						{
							text = As.Pg(value);
						}
						else
						{
							text = As.Pz(value, this.T);
						}
					}
					this.parameters.dH("SapDecimalFormat", text);
					this.parameters.Qd();
				}
				catch (Ny)
				{
				}
			}
		}

		private void ReadDecimalNotation()
		{
			this.dmw.X("/OSP/GET_DECIMAL_NOTATION");
			this.dmw.V();
			this.dmw.N("I_UNAME", ((HRv)this.dmw).o().Y());
			this.dmw.K();
		}

		private void ReadFunctionInfo()
		{
			this.settings.OO("Function", "RFC_READ_TABLE");
			this.parameters.nP(new Hgb(), this.settings, this);
		}

		private void ReadSystemInfo()
		{
			this.dmw.Wz();
			string release = ((HRv)this.dmw).o().T();
			// If As.Uz is true for the release, or As.PF ranks it below the text 756, nothing is
			// written. Only other releases write SUPPORT_MANDT_FILTER as false.
			bool isOldRelease = As.Uz(release) || As.PF(release, "756") < 0;
			if (!isOldRelease)
			{
				this.parameters.dH("SUPPORT_MANDT_FILTER", "false");
				this.parameters.Qd();
			}
		}
	}
}
