namespace QueryRewriting
{
	internal partial class DocumentWriter
		: IdocSender, Ftv, IRfcSession
	{
		/// <summary>
		/// Each event is passed to D if it is set, and ignored otherwise.
		/// </summary>
		public override void OnLogMessage(int code, string message)
		{
			if (D != null)
			{
				D.OnLogMessage(code, message);
			}
		}

		public override void WriteLog(string message)
		{
			if (D != null)
			{
				D.WriteLog(message);
			}
		}

		public override void OnTableEnd(string tableName)
		{
			if (D != null)
			{
				D.OnTableEnd(tableName);
			}
		}

		public override void OnFunctionOutput(byte[] data, string name, string type, string tableName, bool[] flags)
		{
			if (D != null)
			{
				D.OnFunctionOutput(data, name, type, tableName, flags);
			}
		}

		public override void OnRawData(byte[] data)
		{
			if (D != null)
			{
				D.OnRawData(data);
			}
		}

		public void WriteNumbered(int number, string name, int level)
		{
			if (D != null)
			{
				D.WriteNumbered(number, name, level);
			}
		}

		private void ClearState()
		{
			E = 0;
			h.D();
			T.Clear();
		}

		public override int Reset(bool full)
		{
			ClearState();
			return base.Reset(full);
		}

		/// <summary>
		/// Sending requires a current table, no open entries in T, and G of h's state to be zero or
		/// less. Otherwise it throws 847 and nothing is sent.
		/// </summary>
		public override void Send()
		{
			if (GetCurrentTableName() != 0 && T.p() <= 0 && G(h.U()) <= 0)
			{
				base.Send();
				return;
			}
			throw new DataException(847, "Invalid document structure. Verify all open segments are closed and call EndIDoc before attempting this operation.");
		}
	}
}
