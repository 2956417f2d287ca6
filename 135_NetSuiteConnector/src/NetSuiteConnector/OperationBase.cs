/*
 * Base for operations that issue one request and take no row callback: Execute runs Initialize,
 * which sets path "/" and verb "get", then Perform, which runs PrepareOperation before handing i,
 * a and v to Y and calling Dc.
 */
namespace NetSuiteConnector
{
	internal abstract class OperationBase : ConnectorCommand, IRecordHandler
	{
		public abstract void PrepareOperation();

		public string GetSchemaName()
		{
			string schemaName = "";

			return schemaName;
		}

		public virtual void Execute(ConfigSource config)
		{
			this.Initialize(config);
			this.Perform();
		}

		public virtual void Initialize(ConfigSource config)
		{
			this.PF(config);

			a = "/";
			v = "get";
		}

		public virtual void Perform()
		{
			PrepareOperation();

			this.Y.mF(this.i);
			this.Y.O(this.a);
			this.Y.M(this.v);
			this.Dc(f, dnc, this.Y);
		}
	}
}
