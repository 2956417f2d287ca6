/*
 * Adds MultiResultSet to TelemetryReaderBase by forwarding ValidateRow and IsStale to bno when bno
 * implements that interface, and answering false otherwise. Unlike FullTelemetryReader, it makes
 * no Telemetry.i call beyond the one in ReadNext.
 */
namespace QueryRewriting
{
	internal class TelemetryRowValidator : TelemetryReaderBase, MultiResultSet
	{
		public TelemetryRowValidator(ConfigSource settings, DataReaderWrapper reader, LicenseData telemetry) : base(settings, reader, telemetry)
		{
		}
		public bool ValidateRow()
		{
			bool result;
			if (this.bno is MultiResultSet)
			{
				result = ((MultiResultSet)this.bno).ValidateRow();
			}
			else
			{
				result = false;
			}
			return result;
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
	}
}
