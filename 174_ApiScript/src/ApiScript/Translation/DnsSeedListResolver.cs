/*
 * Looks up the SRV records for a mongodb+srv address and exposes the resulting hosts and ports by
 * index. Resolve must run first: until then, and for any other address, the lists are empty and
 * SeedCount is 0. The resolver passes itself to DnsSeedQuery, which reports back through the
 * logging callbacks below.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class DnsSeedListResolver : IDnsSeedLookup
	{
		public static readonly string SrvPrefix = "mongodb+srv://";

		private static readonly string SrvServicePrefix = "_mongodb._tcp.";

		private ILogger logger = null;

		private string address;

		private string dnsServer;

		private int timeout;

		public static readonly string DnsServerKey = "DNSServer";

		private string[] ports = new string[0];

		private string[] hosts = new string[0];

		public DnsSeedListResolver(ILogger logger, string address, string dnsServer, int timeout)
		{
			this.logger = logger;
			this.address = address;
			this.dnsServer = dnsServer;
			this.timeout = timeout;
		}

		public void Resolve()
		{
			if (!this.address.StartsWith(DnsSeedListResolver.SrvPrefix))
			{
				return;
			}
			DnsSeedQuery query = new DnsSeedQuery(this);
			query.SetRecordType("SRV");
			query.SetDnsServer(this.dnsServer);
			query.SetTimeout(this.timeout);
			string domain = DnsSeedListResolver.SrvServicePrefix + StringUtility.Substring(this.address, this.address.IndexOf(DnsSeedListResolver.SrvPrefix) + DnsSeedListResolver.SrvPrefix.Length);
			if (domain.EndsWith("/"))
			{
				domain = StringUtility.Substring(domain, 0, domain.Length - 1);
			}
			query.Query(domain);
			// Results are read as soon as Query returns, and each call replaces the previous hosts
			// and ports.
			int count = query.GetRecordCount();
			this.hosts = new string[count];
			this.ports = new string[count];
			for (int i = 0; i < count; i++)
			{
				query.SelectField(i, 3);
				this.hosts[i] = query.GetFieldValue(i);
				query.SelectField(i, 2);
				this.ports[i] = query.GetFieldValue(i);
			}
		}

		public int SeedCount()
		{
			return this.hosts.Length;
		}

		public string GetHost(int index)
		{
			return this.hosts[index];
		}

		public string GetPort(int index)
		{
			return this.ports[index];
		}

		public void LogError(int errorCode, string message)
		{
			if (null != this.logger)
			{
				this.logger.Log(0, ErrorCodes.DnsLookup, ErrorMessages.Format("It failed to get DSN seeds. ErrorCode={0}, message:{1}.", new object[]
				{
					errorCode,
					message
				}), new object[0]);
			}
		}

		public void LogInfo(int level, string message, string source)
		{
			if (null != this.logger)
			{
				this.logger.Log(level, ErrorCodes.DnsLookup, message, new object[0]);
			}
		}

		/// <summary>
		/// Logged at level 3; isFinal is not used.
		/// </summary>
		public void LogResponse(int requestId, string domain, int statusCode, string message, bool isFinal)
		{
			if (null != this.logger)
			{
				this.logger.Log(3, ErrorCodes.DnsLookup, ErrorMessages.Format("DNS Response: requestId={0}, statusCode:{1}, domain:{2}, message:{3}.", new object[]
				{
					requestId,
					statusCode,
					domain,
					message
				}), new object[0]);
			}
		}

		/// <summary>
		/// Record callbacks do nothing, because records are read after the query through
		/// GetRecordCount and GetFieldValue.
		/// </summary>
		public void OnRecord(string domain, int recordType, byte[] data, string name, string value, string extra, bool[] flags)
		{
		}

		public void OnWarning(string domain, int code, string message)
		{
		}
	}
}
