/*
 * Wraps a reader as a RowSource and makes a Telemetry.i(Options, 3, 1) call for each row that
 * ReadNext moves to. The call is skipped when Telemetry is null or when the DisableTelemetry
 * setting is on; that setting is read once in the constructor, with false as its default.
 * Subclasses reuse the same guard. Close runs the base close and then drops Options and Telemetry,
 * so no call is made afterwards.
 */
namespace QueryRewriting
{
	internal class TelemetryReaderBase : RowSource, IBufferReader
	{
		protected internal ConfigSource Options;
		protected internal LicenseData Telemetry;
		protected internal bool TelemetryDisabled;
		public TelemetryReaderBase(ConfigSource settings, DataReaderWrapper reader, LicenseData telemetry) : base(reader)
		{
			this.Options = settings;
			this.Telemetry = telemetry;
			this.TelemetryDisabled = settings.dU("DisableTelemetry", false);
		}
		public override bool ReadNext()
		{
			bool result;
			if (base.ReadNext())
			{
				if (this.Telemetry != null && !this.TelemetryDisabled)
				{
					this.Telemetry.i((ConfigReader)this.Options, 3, 1);
				}
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override void Close()
		{
			base.Close();
			this.Options = null;
			this.Telemetry = null;
		}
		public bool HasBlobData(int ordinal, int typeCode)
		{
			bool result;
			// Returns false when bno is not an IBufferReader, so check this before calling
			// TryReadBlob.
			if (this.bno is IBufferReader)
			{
				result = ((IBufferReader)this.bno).HasBlobData(ordinal, typeCode);
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool TryReadBlob(int ordinal, out byte[] buffer, out int offset, out int length, out System.Text.Encoding encoding)
		{
			// Casts bno directly, so a wrapped reader that is not an IBufferReader throws
			// InvalidCastException.
			bool result = ((IBufferReader)this.bno).TryReadBlob(ordinal, out buffer, out offset, out length, out encoding);
			return result;
		}
	}
}
