/*
 * Serves Azure Data Lake Gen1 storage over the WebHDFS REST endpoint built from the Account
 * setting. The constructor registers where RemoteException messages and codes sit in JSON error
 * replies. Downloads stream a GET to the output sink, listing is handed to SIc, deletes run Snh
 * through the connection, and uploads go through SMu. Copy and move throw.
 */
using System;

namespace rxo220u
{
	internal sealed class SMk : SMQ, IX
	{
		private readonly Seh connection;
		private readonly SeV output;
		private readonly SMG requester;
		private readonly string baseUrl;

		internal SMk(Seh settings, SeV outputSink)
		{
			this.connection = settings;
			if (this.connection != null)
			{
				cOA properties = this.connection.j();
				string[] messagePaths = new string[]
				{
					"/json/RemoteException/message"
				};
				string[] codePaths = new string[]
				{
					"/json/RemoteException/exception"
				};
				// Registers these JSON paths with the connection properties so that error replies
				// can be read as a message and a code.
				pO.fX(properties, messagePaths, codePaths);
			}
			this.output = outputSink;
			this.requester = new SMG();
			this.baseUrl = pO.rG("https://{0}.azuredatalakestore.net/webhdfs/v1", settings.K("Account"));
		}

		public void Fr(SeS entry)
		{
			string account = this.connection.K("account");
			SnO urlBuilder = new SnO();
			urlBuilder.d(this.connection.x(), default(OperationNames.WebHdfsOperation));
			urlBuilder.f(this.baseUrl);
			urlBuilder.x(entry.S());
			// The request carries no extra query parameters.
			urlBuilder.q(new string[0], new string[0]);
			this.requester.A(this.connection.j(), this.output, urlBuilder.n(), account, "GET", null);
		}

		public SIl Fv(SeS entry)
		{
			return new SIc().p(this.connection, entry.S(), this.baseUrl);
		}

		public void Bk()
		{
			if (this.output != null)
			{
				this.output.w();
			}
			this.requester.m();
		}

		public bool Fu(SeS entry)
		{
			try
			{
				cOA properties = this.connection.j();
				properties.NI("Path", entry.S());
				properties.NI("baseurl", pO.rG("https://{0}.azuredatalakestore.net/webhdfs/v1", this.connection.K("account")));
				properties.NI("Recursive", "true");
				// The delete counts as done only when there is a first result row and its Success
				// value reads true. Anything else, or any exception, gives false.
				cOA[] results = this.connection.x().ar(new Snh(), properties);
				return results != null && results.Length > 0 && pO.QH(results[0].MH("Success"), false);
			}
			catch (System.Exception ex)
			{
				Sen.E(this.connection.R(), ex);
				return false;
			}
		}

		public void NP(SeS source, SeS target)
		{
			throw new pS("The 'COPY' operation is not supported for this storage.");
		}

		public void NQ(SeS source, SeS target)
		{
			throw new pS("The 'MOVE' operation is not supported for this storage.");
		}

		public void Ng(SeS target, cIZ input)
		{
			new SMu(this.connection).Y(target.S(), input);
		}

		public void yI()
		{
			if (this.output != null)
			{
				this.output.O();
			}
			this.requester.R();
		}

		public static Sec[] b()
		{
			return new Sec[]
			{
				Sec.AzureDataLakeGen1
			};
		}
	}
}
