/*
 * Serves Azure Data Lake Gen2 storage through the DFS REST API. The constructor registers where
 * error messages and codes sit in JSON replies. Downloads stream a GET to the output sink, listing
 * goes through StS using this object's requester, deletes send recursive DELETEs repeated on
 * continuation tokens, and uploads go through SMZ. Copy and move throw.
 */
using System;

namespace rxo220u
{
	internal sealed class Stc : SMQ, IX
	{
		private readonly Seh connection;
		private readonly SeV output;
		private readonly SMG requester;

		internal Stc(Seh settings, SeV outputSink)
		{
			this.connection = settings;
			if (this.connection != null)
			{
				cOA properties = this.connection.j();
				string[] messagePaths = new string[1];
				messagePaths[0] = "/json/error/message";
				string[] codePaths = new string[1];
				codePaths[0] = "/json/error/code";
				pO.fX(properties, messagePaths, codePaths);
			}
			this.output = outputSink;
			this.requester = new SMG();
		}

		public void Fr(SeS entry)
		{
			string filePath = StW.n(this.connection.w("ADLGen2FileSystem"), entry.S(), false);
			string url = this.connection.w("ADLGen2Domain") + filePath;
			this.requester.A(this.connection.j(), this.output, url, this.connection.w("ADLGen2Account"), "GET", null);
		}

		public SIl Fv(SeS entry)
		{
			// StS shares this requester, so Bk and yI act on whichever request ran last, including
			// listing requests.
			StS lister = new StS(this.requester, this.connection);
			return lister.m(entry.S());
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
				string path = entry.S();
				// Dropping the trailing "/" makes a folder path address the directory resource
				// itself.
				if (path.EndsWith("/"))
				{
					path = cuZ.m(path, 0, path.Length - 1);
				}
				string continuation = null;
				string url;
				cut headers;
				do
				{
					url = StW.n(this.connection.w("ADLGen2FileSystem"), path, false);
					url = this.connection.w("ADLGen2Domain") + url + "?recursive=true";
					// A timeout parameter is added only when Timeout is set.
					if (!pO.YF(this.connection.K("Timeout")))
					{
						url = url + "&timeout=" + this.connection.K("Timeout");
					}
					if (continuation != null)
					{
						url = url + "&continuation=" + continuation;
					}
					this.requester.R(this.connection.j(), url, this.connection.w("ADLGen2Account"), "DELETE", null);
					// Headers come from the delete just sent; the loop repeats while they return a
					// continuation token for the recursive delete.
					headers = this.requester.E();
					continuation = null;
					if (headers != null && headers.ContainsKey("x-ms-continuation"))
					{
						continuation = (string)headers.U("x-ms-continuation");
					}
				}
				while (continuation != null);
				// True is returned only after every continuation round has finished without an
				// exception. Any failure is logged and gives false.
				return true;
			}
			catch (System.Exception ex)
			{
				Sen.E(this.connection.R(), ex);
			}
			return false;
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
			new SMZ(this.connection).h(target.S(), input);
		}

		public void yI()
		{
			if (this.output != null)
			{
				this.output.O();
			}
			this.requester.R();
		}

		/// <summary>
		/// Declares both the plain and the secure Gen2 storage kinds as served by this class.
		/// </summary>
		public static Sec[] Y()
		{
			return new Sec[]
			{
				Sec.AzureDataLakeGen2,
				Sec.AzureDataLakeGen2Secure
			};
		}
	}
}
