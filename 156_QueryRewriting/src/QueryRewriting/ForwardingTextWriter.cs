namespace QueryRewriting
{
	internal partial class ForwardingTextWriter
		: IdocReader, IIdocHandler, IRfcSession
	{
		/// <summary>
		/// Every callback in this class is forwarded to f, and is dropped silently while f is null.
		/// </summary>
		public override void OnLogMessage(int code, string message)
		{
			if (f != null)
			{
				f.OnLogMessage(code, message);
			}
		}

		public override void WriteLog(string message)
		{
			if (f != null)
			{
				f.WriteLog(message);
			}
		}

		public void OnSegmentStart(string name, string value)
		{
			if (f != null)
			{
				f.OnSegmentStart(name, value);
			}
		}

		public void OnSegmentEnd(string name)
		{
			if (f != null)
			{
				f.OnSegmentEnd(name);
			}
		}

		public void OnFieldValue(string name, string value)
		{
			if (f != null)
			{
				f.OnFieldValue(name, value);
			}
		}

		public void OnRecordStart(string name)
		{
			if (f != null)
			{
				f.OnRecordStart(name);
			}
		}

		public override void OnTableEnd(string tableName)
		{
			if (f != null)
			{
				f.OnTableEnd(tableName);
			}
		}

		public override void OnFunctionOutput(byte[] data, string name, string type, string tableName, bool[] flags)
		{
			if (f != null)
			{
				f.OnFunctionOutput(data, name, type, tableName, flags);
			}
		}
	}
}
