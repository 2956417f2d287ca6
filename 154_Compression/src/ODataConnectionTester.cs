/*
 * Tests an OData connection. If the URL does not end in "$metadata", it sends a
 * ConnectionDisconnectProcedure request with this as the sink, and ValidateTableList checks the
 * reply. Otherwise it parses the response directly and sets HasTables when any entry has items.
 * ValidateConnection throws when HasTables is still false afterwards.
 */
using System;

namespace Compression
{
	internal class ODataConnectionTester : ODataRequestWriter, IRequestPart, IResponseSink
	{
		public string GetEmptyString()
		{
			return "";
		}

		public void ExecuteRequest(IRequestContext p)
		{
			this.ConfigureRequest(p);
			this.ValidateConnection(p);
		}

		public void ValidateConnection(IRequestContext p)
		{
			this.Parameters.pL("addHeadersToOutput", "true");
			if (StringUtil.Ts(this.Connection.FI("Url")) || !this.Connection.FI("Url").ToLower().EndsWith("$metadata"))
			{
				// The CSRF fetch header is added only when tokens are enabled and nothing is
				// stored under ib.Unh.
				if (this.UseCsrfToken && StringUtil.Ts(this.Connection.FI(ib.Unh)))
				{
					this.Parameters.pA("header:name", "X-CSRF-Token");
					this.Parameters.pA("header:value", "Fetch");
				}
				p.IA(new ConnectionDisconnectProcedure(), this.Parameters, this);
			}
			else
			{
				RecordEntry kcn = ODataRequestWriter.ParseResponse(p, this.Parameters);
				if (kcn != null && kcn.Entries.l() > 0)
				{
					int i = 0;
					while (i < kcn.Entries.l())
					{
						if (kcn.Entries.m(i).ecp.l() > 0)
						{
							this.HasTables = true;
						}
						i++;
					}
				}
				// A detected version is stored only when none is recorded yet.
				if (kcn != null && StringUtil.Ts(this.Connection.FI("_DetectedODataVersion")))
				{
					this.Connection.KZ("_DetectedODataVersion", string.Concat(kcn.Weight));
				}
			}
			if (!this.HasTables)
			{
				throw LocalizedMessages.CreateException("Test Connection", "Unrecognized response from the server.", new object[0]);
			}
		}

		public virtual void ValidateTableList(BatchResponse p)
		{
			// Fails only when dF("href") is 0 and no tables were seen before; it then copies the
			// session headers.
			if (p.dF("href") == 0 && !this.HasTables)
			{
				throw LocalizedMessages.CreateException("Test Connection", "The server did not return any tables.", new object[0]);
			}
			this.HasTables = true;
			ODataRequestWriter.ExtractSessionHeaders(this.UseCsrfToken, this.Connection, p);
		}

		protected internal bool HasTables = false;
	}
}
