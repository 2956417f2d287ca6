/*
 * SessionFactory returns a new CachedSession from each Create call, built on the stored source
 * string. Each session creates its SqlTypeTable on first GetSource call.
 */
namespace QueryEngine
{
	internal sealed class SessionFactory : IProducer
	{
		private string source;

		public SessionFactory(string source)
		{
			this.source = source;
		}

		DriverConstants IProducer.Create()
		{
			return new CachedSession(source);
		}

		private sealed class CachedSession : DriverConstants
		{
			public CachedSession(string source) : base(source)
			{
			}

			public override DataTypeMapper2 GetSource()
			{
				if (Q == null)
				{
					Q = new SqlTypeTable(this);
				}
				return Q;
			}
		}
	}
}
