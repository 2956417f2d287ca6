/*
 * Adds both MultiResultSet and OutputResultSet on top of TelemetryReaderBase. Each call is
 * forwarded to bno when bno implements the matching interface; otherwise the result is false, an
 * empty array or null. When Telemetry is set and not disabled, the same Telemetry.i(Options, 3, 1)
 * call that ReadNext makes is made for each validated non-stale row and for each provider value
 * read.
 */
namespace QueryRewriting
{
	internal class FullTelemetryReader : TelemetryReaderBase, MultiResultSet, OutputResultSet
	{
		public FullTelemetryReader(ConfigSource settings, DataReaderWrapper reader, LicenseData telemetry) : base(settings, reader, telemetry)
		{
		}
		public bool ValidateRow()
		{
			if (this.bno is MultiResultSet && ((MultiResultSet)this.bno).ValidateRow())
			{
				// A stale row still returns true but makes no Telemetry.i call. A row the inner
				// reader rejects returns false without IsStale being asked.
				if (!((MultiResultSet)this.bno).IsStale())
				{
					if (this.Telemetry != null && !this.TelemetryDisabled)
					{
						this.Telemetry.i((ConfigReader)this.Options, 3, 1);
					}
				}
				return true;
			}
			return false;
		}
		public bool IsStale()
		{
			bool result;
			if (this.bno is MultiResultSet)
			{
				result = ((MultiResultSet)this.bno).IsStale();
			}
			else
			{
				result = false;
			}
			return result;
		}
		public ParameterInfo2[] GetProviderColumns()
		{
			ParameterInfo2[] result;
			if (this.bno is OutputResultSet)
			{
				result = ((OutputResultSet)this.bno).GetProviderColumns();
			}
			else
			{
				// GetProviderColumns makes no Telemetry.i call, and a wrapped reader without
				// OutputResultSet yields an empty array rather than null.
				result = new ParameterInfo2[0];
			}
			return result;
		}
		public object GetProviderValue(string name, int typeCode)
		{
			object result;
			if (this.bno is OutputResultSet)
			{
				if (this.Telemetry != null && !this.TelemetryDisabled)
				{
					this.Telemetry.i((ConfigReader)this.Options, 3, 1);
				}
				result = ((OutputResultSet)this.bno).GetProviderValue(name, typeCode);
			}
			else
			{
				result = null;
			}
			return result;
		}
		public object GetProviderValueAt(int index)
		{
			object result;
			if (this.bno is OutputResultSet)
			{
				if (this.Telemetry != null && !this.TelemetryDisabled)
				{
					this.Telemetry.i((ConfigReader)this.Options, 3, 1);
				}
				result = ((OutputResultSet)this.bno).GetProviderValueAt(index);
			}
			else
			{
				result = null;
			}
			return result;
		}
	}
}
