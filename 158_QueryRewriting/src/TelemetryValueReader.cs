/*
 * Adds OutputResultSet to TelemetryReaderBase by forwarding to bno when bno implements that
 * interface. When telemetry is on, each GetProviderValue and GetProviderValueAt call on such a
 * reader first makes the Telemetry.i(Options, 3, 1) call that ReadNext uses; GetProviderColumns
 * makes none. A wrapped reader without the interface gives an empty column array and null values,
 * with no call.
 */
namespace QueryRewriting
{
	internal class TelemetryValueReader : TelemetryReaderBase, OutputResultSet
	{
		public TelemetryValueReader(ConfigSource settings, DataReaderWrapper reader, LicenseData telemetry) : base(settings, reader, telemetry)
		{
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
				result = new ParameterInfo2[0];
			}
			return result;
		}
		public object GetProviderValue(string name, int typeCode)
		{
			object result;
			if (this.bno is OutputResultSet)
			{
				// Telemetry is null after Close, which stops this call.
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
