namespace QueryRewriting
{
	using System.Transactions;
	
	/// <summary>
	/// Wraps a script that reads flags and objects.
	/// </summary>
	internal class FullScriptWrapper : ScriptWrapperBase, IBoolReader, IObjectReader
	{
		/// <summary>
		/// Creates a new script wrapper.
		/// </summary>
		/// <param name="host">The connection.</param>
		/// <param name="items">The item collection to wrap.</param>
		/// <param name="telemetry">The license telemetry, if any.</param>
		public FullScriptWrapper(ConnectionBase host, IItemCollection items, LicenseInfo telemetry) : 
				base(host, items, telemetry)
		{
		}
		
		public bool ReadFirstFlag()
		{
			if (boe is IBoolReader)
			{
				if (((IBoolReader) boe).ReadFirstFlag())
				{
					// Use is reported only when both flags are true, but the method returns true
					// whenever the first flag is true.
					if (((IBoolReader) boe).ReadSecondFlag())
					{
						if ((this.Telemetry != null) && (TelemetryDisabled == false))
						{
							Telemetry.Y((IConnectionHost) Host, 3, 1);
						}
					}
					
					return true;
				}
			}
			
			return false;
		}
		
		public bool ReadSecondFlag()
		{
			if (boe is IBoolReader)
			{
				return ((IBoolReader) boe).ReadSecondFlag();
			}
			
			return false;
		}
		
		public ProcedureParameterInfo[] ReadObjectItems()
		{
			if (boe is IObjectReader)
			{
				return ((IObjectReader) boe).ReadObjectItems();
			}
			
			// An empty array rather than null, so callers can iterate without a null check.
			return new ProcedureParameterInfo[0];
		}
		
		public object ReadObjectByName(string name, int index)
		{
			if (boe is IObjectReader)
			{
				// Use is reported before the read, so it is counted even if the read throws or
				// returns null.
				if ((this.Telemetry != null) && (TelemetryDisabled == false))
				{
					Telemetry.Y((IConnectionHost) Host, 3, 1);
				}
				
				return ((IObjectReader) boe).ReadObjectByName(name, index);
			}
			
			// Null here means the wrapped object cannot read objects, not that the name was
			// missing.
			return null;
		}
		
		public object ReadObjectByIndex(int index)
		{
			if (boe is IObjectReader)
			{
				if ((this.Telemetry != null) && (TelemetryDisabled == false))
				{
					Telemetry.Y((IConnectionHost) Host, 3, 1);
				}
				
				return ((IObjectReader) boe).ReadObjectByIndex(index);
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Wraps a script that reads flags.
	/// </summary>
	internal class CheckScriptWrapper : ScriptWrapperBase, IBoolReader
	{
		/// <summary>
		/// Creates a new script wrapper.
		/// </summary>
		/// <param name="host">The connection.</param>
		/// <param name="items">The item collection to wrap.</param>
		/// <param name="telemetry">The license telemetry, if any.</param>
		public CheckScriptWrapper(ConnectionBase host, IItemCollection items, LicenseInfo telemetry) : 
				base(host, items, telemetry)
		{
		}
		
		public bool ReadFirstFlag()
		{
			if (boe is IBoolReader)
			{
				// This wrapper never reports telemetry; it only forwards to the wrapped reader.
				return ((IBoolReader) boe).ReadFirstFlag();
			}
			
			return false;
		}
		
		public bool ReadSecondFlag()
		{
			if (boe is IBoolReader)
			{
				return ((IBoolReader) boe).ReadSecondFlag();
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Wraps a script that reads objects.
	/// </summary>
	internal class ListingScriptWrapper : ScriptWrapperBase, IObjectReader
	{
		/// <summary>
		/// Creates a new script wrapper.
		/// </summary>
		/// <param name="host">The connection.</param>
		/// <param name="items">The item collection to wrap.</param>
		/// <param name="telemetry">The license telemetry, if any.</param>
		public ListingScriptWrapper(ConnectionBase host, IItemCollection items, LicenseInfo telemetry) : 
				base(host, items, telemetry)
		{
		}
		
		public ProcedureParameterInfo[] ReadObjectItems()
		{
			if (boe is IObjectReader)
			{
				return ((IObjectReader) boe).ReadObjectItems();
			}
			
			return new ProcedureParameterInfo[0];
		}
		
		public object ReadObjectByName(string name, int index)
		{
			if (boe is IObjectReader)
			{
				// As in FullScriptWrapper, each named or indexed read counts as one use; listing
				// items is not reported.
				if ((this.Telemetry != null) && (TelemetryDisabled == false))
				{
					Telemetry.Y((IConnectionHost) Host, 3, 1);
				}
				
				return ((IObjectReader) boe).ReadObjectByName(name, index);
			}
			
			return null;
		}
		
		public object ReadObjectByIndex(int index)
		{
			if (boe is IObjectReader)
			{
				if ((this.Telemetry != null) && (TelemetryDisabled == false))
				{
					Telemetry.Y((IConnectionHost) Host, 3, 1);
				}
				
				return ((IObjectReader) boe).ReadObjectByIndex(index);
			}
			
			return null;
		}
	}
}
