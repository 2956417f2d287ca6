namespace QueryRewriting
{
	internal partial class ResultLineWriter
		: RfcSoapConnection
	{
		/// <summary>
		/// Events go to W and are dropped when W is null.
		/// </summary>
		public override void OnLogMessage(int code, string message)
		{
			if (W != null)
			{
				W.D(code, message);
			}
		}

		public override void WriteLog(string message)
		{
			if (W != null)
			{
				W.D(message);
			}
		}

		public override void OnTableEnd(string tableName)
		{
			if (W != null)
			{
				W.zw(tableName);
			}
		}

		public override void OnFunctionOutput(byte[] data, string name, string type, string tableName, bool[] flags)
		{
			if (W != null)
			{
				W.dz(data, name, type, tableName, flags);
			}
		}

		public int IsProcessLogged()
		{
			return B;
		}

		/// <summary>
		/// Only 0, 1 and 2 are accepted; anything else throws 822 and B stays unchanged.
		/// </summary>
		public int SetEolValue(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new DataException(822, "Invalid EOL value for the result line .");
			}
			B = value;
			return 0;
		}

		private void ClearBuffers()
		{
			x.W();
			K.W();
		}

		public override int ResetAndDisconnect()
		{
			ClearBuffers();
			return base.ResetAndDisconnect();
		}

		/// <summary>
		/// A bare ResultEOL reads the current value; with a value it sets it and returns an empty
		/// string.
		/// </summary>
		protected internal override string GetConfigValue(AttributeExpression attribute)
		{
			string result;
			if (attribute.NameEquals("ResultEOL"))
			{
				if (attribute.IsBare())
				{
					result = "" + IsProcessLogged();
				}
				else
				{
					SetEolValue(attribute.GetInt());
					result = "";
				}
			}
			else
			{
				result = base.GetConfigValue(attribute);
			}
			return result;
		}
	}
}
