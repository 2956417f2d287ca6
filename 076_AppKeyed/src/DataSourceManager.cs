/*
 * Creates and caches data sources per driver name and connection string, using factories
 * registered by driver name. GetDataSource holds a lock on the cache across lookup, creation and
 * Initialize, so concurrent callers for any key wait for one another. A source is cached only
 * after Initialize succeeds. Every failure yields null and is logged when a logger is set.
 */
using System;

namespace App.Keyed
{
	internal sealed class DataSourceManager
	{
		private KeyedStore<string, ConnectionFactory> drivers;
		private KeyedStore<string, DataSource> dataSources;
		private ILogSink logger;

		public DataSourceManager()
		{
			this.drivers = new KeyedStore<string, ConnectionFactory>();
			this.dataSources = new KeyedStore<string, DataSource>();
			this.logger = null;
		}

		public void SetLogger(ILogSink a)
		{
			this.logger = a;
		}

		public void RegisterDriver(string a, ConnectionFactory b)
		{
			this.drivers.A(a, b);
		}

		public DataSource GetDataSource(string a, string b)
		{
			string c = DataSourceManager.MakeKey(a, b);
			DataSource d;
			DataSource g;

			lock (this.dataSources)
			{
				bool i = !this.dataSources.ContainsKey((object) c);

				if (!i)
				{
					return this.dataSources.s(c);
				}

				d = this.CreateDataSource(a, b);
				i = d == null;

				if (!i)
				{
					try
					{
						d.Initialize();
						this.dataSources.A(c, d);
					}
					catch (Exception f)
					{
						// Nothing is cached on failure, so a later call with the same key tries
						// again from scratch.
						i = this.logger == null;

						if (!i)
						{
							this.logger.LH(0, null, ExceptionFormatter.u(f));
						}
						d = null;
					}
				}

				g = d;
			}

			return g;
		}

		private DataSource CreateDataSource(string a, string b)
		{
			DataSource c = null;
			ConnectionFactory d;
			DataSource g;

			bool h = !this.drivers.ContainsKey((object) a);

			if (!h)
			{

				d = this.drivers.s(a);

				try
				{
					c = d.yy(a, b);
				}
				catch (Exception f)
				{
					h = this.logger == null;

					if (!h)
					{
						this.logger.LH(0, null, "Unable to create data source with driver \'" + a + "\', " + ExceptionText.vP(f));
					}
				}
			}

			// A factory that threw is reported twice: once in the catch above and once here as a
			// load failure.
			h = this.logger == null;

			if (!h)
			{
				h = !(c == null);

				if (!h)
				{
					this.logger.LH(0, null, "Unable to load the driver \'" + a + "\'. ");
				}
				else
				{
					this.logger.LH(2, null, "The driver \'" + a + "\' is loaded.");
				}
			}

			g = c;
			return g;
		}

		private static string MakeKey(string a, string b)
		{
			// The cache key is the plain concatenation of the driver name and the connection
			// string.
			string c = a + b;
			return c;
		}
	}
}
