/*
 * Describes one named cluster member: its settings, its logger, its cached connection and the list
 * of addresses that DiscoverEndpoint probes. Create fills that list from the session, and the
 * configured server always comes first. A mongodb+srv server is replaced by its DNS seeds;
 * otherwise every host in the ReplicaSet property is appended.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ClusterMember
	{
		public readonly string Name;

		/// <summary>
		/// Comes from its own FromSettings call rather than from the first address entry, which
		/// Create may rewrite.
		/// </summary>
		public readonly ConnectionSettings Address;

		public MongoConnection Connection;

		public ILogger Logger;

		public readonly ChunkList<AddressEntry> Addresses = new ChunkList<AddressEntry>();

		private DatabaseSession settings;

		private ClusterMember(string name, DatabaseSession settings)
		{
			this.Name = name;
			this.Address = ConnectionSettings.FromSettings(settings);
			this.Logger = settings.GetLogger();
			this.settings = settings;
		}

		internal static ClusterMember Create(string name, DatabaseSession settings)
		{
			ClusterMember member = new ClusterMember(name, settings);
			AddressEntry firstEntry = new AddressEntry();
			firstEntry.Address = ConnectionSettings.FromSettings(settings);
			member.Addresses.Add(firstEntry);
			string replicaSet = settings.GetProperty("ReplicaSet");
			string server = firstEntry.Address.Server;
			// A mongodb+srv server takes priority, so ReplicaSet is ignored for it. The DNSServer
			// property is required, and a lookup that returns zero seeds is an error.
			if (server.StartsWith(DnsSeedListResolver.SrvPrefix))
			{
				string dnsServer = settings.GetProperty(DnsSeedListResolver.DnsServerKey);
				if (!StringHelper.IsNullOrEmpty(dnsServer))
				{
					ILogger logger = settings.GetLogger();
					DnsSeedListResolver resolver = new DnsSeedListResolver(logger, server, dnsServer, firstEntry.Address.Timeout);
					if (null != logger)
					{
						logger.Log(2, ErrorCodes.DnsSeeds, ErrorMessages.Format("Starting to get DNS seeds from {0}.", new object[] { server }), new object[0]);
					}
					resolver.Resolve();
					if (null != logger)
					{
						logger.Log(2, ErrorCodes.DnsSeeds, ErrorMessages.Format("Getting {0} DNS seeds.", new object[] { resolver.SeedCount() }), new object[0]);
					}
					if (0 == resolver.SeedCount())
					{
						throw new Exception(ErrorMessages.Format("It fails to get DNS seed list, please check the address '{0}'.", new object[] { server }));
					}
					for (int i = 0; i < resolver.SeedCount(); i++)
					{
						if (null != logger)
						{
							logger.Log(2, ErrorCodes.DnsSeeds, ErrorMessages.Format("DNS Seed: host={0}, port={1}.", new object[]
							{
								resolver.GetHost(i),
								resolver.GetPort(i)
							}), new object[0]);
						}
						// The first seed overwrites the first entry and each further seed is
						// appended, so the list holds exactly one entry per seed. A non-numeric
						// seed port makes int.Parse throw a FormatException.
						if (0 == i)
						{
							firstEntry.Address.Server = resolver.GetHost(0);
							firstEntry.Address.Port = int.Parse(resolver.GetPort(0));
						}
						else
						{
							ConnectionSettings seedSettings = ConnectionSettings.FromSettings(settings);
							seedSettings.Server = resolver.GetHost(i);
							seedSettings.Port = int.Parse(resolver.GetPort(i));
							AddressEntry seedEntry = new AddressEntry();
							seedEntry.Address = seedSettings;
							member.Addresses.Add(seedEntry);
						}
					}
					return member;
				}
				throw new Exception(ErrorMessages.Format("The DNSServer connection property must be specified when connecting to a MongoDB DNS Seed List.", new object[] { server }));
			}
			// Hosts are appended after the configured server, which stays in the list; for example
			// ReplicaSet a:1,b gives the configured server, a:1 and b:27017. An unparsable port
			// falls back to 27017, and an entry that splits into nothing is skipped.
			if (!StringHelper.IsNullOrEmpty(replicaSet))
			{
				string[] hostList = StringHelper.Split(replicaSet, ",");
				string[] array = hostList;
				for (int j = 0; j < array.Length; j++)
				{
					string hostEntry = array[j];
					string[] parts = StringHelper.Split(hostEntry, ":");
					string host;
					int port;
					if (parts.Length > 1)
					{
						host = parts[0];
						try
						{
							port = StringHelper.ParseInt(parts[1], 27017);
						}
						catch (Exception)
						{
							port = 27017;
						}
					}
					else
					{
						if (parts.Length <= 0)
						{
							continue;
						}
						host = parts[0];
						port = 27017;
					}
					ConnectionSettings hostSettings = ConnectionSettings.FromSettings(settings);
					hostSettings.Server = host;
					hostSettings.Port = port;
					AddressEntry hostAddress = new AddressEntry();
					hostAddress.Address = hostSettings;
					member.Addresses.Add(hostAddress);
				}
				return member;
			}
			return member;
		}

		public DatabaseSession GetSettings()
		{
			return this.settings;
		}
	}
}
