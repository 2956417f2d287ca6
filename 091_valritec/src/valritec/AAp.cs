namespace valritec
{
	/// <summary>
	/// This class is the implementation of the SYSDATETIME() primitive
	/// <para />&lt;rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'&gt;
	/// &lt;ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /&gt;
	/// &lt;output desc='Returns the current time stamp of the database system.' xs:type='datetime'/&gt;
	/// &lt;/rsb:info&gt;
	/// <para>The reference manual provides further details about this primitive.</para>
	/// </summary>
	internal class AAp : gg, gU
	{
		/// <summary>
		/// Only the descriptor is shown here; this class gets its evaluation from gg.
		/// </summary>
		public override string fz()
		{
			// Descriptor text for SYSDATETIME.
			string result = "<rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
			return result;
		}
	}
}
