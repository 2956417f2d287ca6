namespace QueryRewriting
{
	using System.Text;
	using System.Transactions;
	
	/// <summary>
	/// Wraps a script and reports its use to the license telemetry.
	/// </summary>
	internal class ScriptWrapperBase : ScriptBase, IDecoder2
	{
		protected internal ConnectionBase Host;
		protected internal LicenseInfo Telemetry;
		protected internal bool TelemetryDisabled;
		
		/// <summary>
		/// Creates a new script wrapper.
		/// </summary>
		/// <param name="host">The connection.</param>
		/// <param name="items">The item collection to wrap.</param>
		/// <param name="telemetry">The license telemetry, if any.</param>
		public ScriptWrapperBase(ConnectionBase host, IItemCollection items, LicenseInfo telemetry) : 
				base(items)
		{
			this.Host  = host;
			this.Telemetry  = telemetry;
			// Read once here, so a later change to the DisableTelemetry setting does not affect a
			// wrapper that already exists.
			this.TelemetryDisabled  = host.GetSettingBool("DisableTelemetry", false);
		}
		
		public override bool TryExecute()
		{
			if (base.TryExecute())
			{
				// Use is reported only when the base run succeeds, a telemetry object was given
				// and the setting does not disable it.
				if ((this.Telemetry != null) && (TelemetryDisabled == false))
				{
					Telemetry.Y((IConnectionHost) Host, 3, 1);
				}
				
				return true;
			}
			
			return false;
		}
		
		public override void Release()
		{
			base.Release();
			
			// Dropping the references lets the connection and telemetry be collected after
			// release; using the wrapper afterwards hits a null Host.
			this.Host = null;
			this.Telemetry = null;
		}
		
		public bool IsInRange(int start, int end)
		{
			// Returns false when the wrapped object is not an IDecoder2, so callers cannot tell
			// "out of range" from "not supported".
			if (boe is IDecoder2)
			{
				return ((IDecoder2) boe).IsInRange(start, end);
			}
			
			return false;
		}
		
		public bool TryDecode(int index, out byte[] buffer, out int offset, out int length, out Encoding encoding)
		{
			// Unlike IsInRange there is no type check here, so a wrapped object that is not an
			// IDecoder2 throws an InvalidCastException.
			return ((IDecoder2) boe).TryDecode(index, out buffer, out offset, out length, out encoding);
		}
	}
}
