/*
 * Keeps named cluster members and hands out one open connection per member, chosen by read
 * preference. GetConnection returns a member's cached connection or calls SelectServer.
 * SelectServer asks DiscoverEndpoint for a host and port, then reuses the cached connection if it
 * already points there, or else opens and caches a new one. DiscoverEndpoint sends hello to each
 * candidate address, turns the replies into primary and secondary descriptions, and lets
 * ChooseEndpoint pick one by mode and tag sets. The lastError field carries the last probe failure
 * from DiscoverEndpoint to SelectServer, so the two must run in that order on the same instance.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class ClusterConnections
	{
		private readonly ChunkList<ClusterMember> members = new ChunkList<ClusterMember>();
		private Exception lastError = null;

		public ClusterConnections()
		{
		}

		/// <summary>
		/// A name already present is ignored, so the first settings given for a name stay in force.
		/// </summary>
		public void AddMember(string name, DatabaseSession settings)
		{
			ClusterMember member = FindMember(name);
			if (!(null == member))
			{
				return;
			}
			members.Add(ClusterMember.Create(name, settings));
		}

		/// <summary>
		/// An unknown name leaves member null, and member.Connection then throws a
		/// NullReferenceException. A cached but closed connection is an error here, while
		/// SelectServer would reopen it. Only a member with no cached connection goes through
		/// discovery, using its stored read preference and tags.
		/// </summary>
		public MongoConnection GetConnection(string name)
		{
			ClusterMember member = FindMember(name);
			MongoConnection connection;
			if (null != member.Connection)
			{
				if (!member.Connection.IsOpen())
				{
					throw new Exception("The connection is not open.");
				}
				connection = member.Connection;
			}
			else
			{
				connection = SelectServer(name, ParseMode(member.Address.ReadPreference), member.Address.ReadPreferenceTags);
			}
			return connection;
		}

		/// <summary>
		/// Discovery runs on every call, even when a connection is cached, so a move to another
		/// server shows up as a different endpoint. The old connection is then closed and dropped
		/// before a new one is opened.
		/// </summary>
		public MongoConnection SelectServer(string name, ConnectionMode mode, TagSet[] tagSets)
		{
			ClusterMember member = FindMember(name);
			ServerEndpoint endpoint = DiscoverEndpoint(member, mode, tagSets);
			if (null != member.Connection)
			{
				bool changed = false;
				if (!StringHelper.AreEqual(member.Connection.GetSettings().Server, endpoint.Host) || member.Connection.GetSettings().Port != endpoint.Port)
				{
					changed = true;
				}
				if (changed)
				{
					member.Connection.Close();
					member.Connection = null;
				}
				else
				{
					if (!member.Connection.IsOpen())
					{
						member.Connection.Open();
					}
					return member.Connection;
				}
			}
			// For a mongodb+srv address, a probe failure that left no member chosen is rethrown
			// instead of connecting to the fallback address.
			if (StringHelper.StartsWith(member.Address.Server, DnsSeedListResolver.SrvPrefix, true) && null != lastError)
			{
				throw lastError;
			}
			// The new connection uses the member's address settings with the chosen host and port
			// written in, and it is cached so later GetConnection calls skip discovery.
			ConnectionSettings settings = member.Address;
			settings.Server = endpoint.Host;
			settings.Port = endpoint.Port;
			MongoConnection connection = new MongoConnection(member.GetSettings(), member.Logger, settings, name);
			connection.Open();
			connection.Log(ErrorMessages.Format("Replica selected member, {0}:{1}.", new object[] { endpoint.Host, endpoint.Port + "" }), 2);
			member.Connection = connection;
			return member.Connection;
		}

		/// <summary>
		/// Unknown names are ignored. A removed member has its address list cleared and any cached
		/// connection closed.
		/// </summary>
		public void RemoveMember(string name)
		{
			ClusterMember member = FindMember(name);
			if (null == member)
			{
				return;
			}
			members.Remove(member);
			member.Addresses.Clear();
			if (member.Connection != null)
			{
				member.Connection.Close();
			}
		}

		/// <summary>
		/// Returns the first member whose Name matches, or null.
		/// </summary>
		public ClusterMember FindMember(string name)
		{
			NodeEnumerator<ClusterMember> enumerator = members.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ClusterMember current = enumerator.Current;
					if (StringHelper.AreEqual(current.Name, name))
					{
						return current;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Probes the candidate addresses in list order with one short-lived connection each. It
		/// returns the chosen endpoint, or the member's own address when ChooseEndpoint returns
		/// null.
		/// </summary>
		private ServerEndpoint DiscoverEndpoint(ClusterMember member, ConnectionMode mode, TagSet[] tagSets)
		{
			ServerEndpoint result = null;
			// Only a failure of this probe, with no member chosen, may stop SelectServer.
			lastError = null;
			// With exactly one address nothing is probed, and that address is returned with
			// lastError left null.
			if (1 == member.Addresses.Count())
			{
				return new ServerEndpoint(member.Addresses.Get(0).Address.Server, member.Addresses.Get(0).Address.Port);
			}
			ChunkList<ServerDescription> servers = new ChunkList<ServerDescription>();
			for (int i = 0; i < member.Addresses.Count(); i++)
			{
				AddressEntry entry = member.Addresses.Get(i);
				MongoConnection connection = new MongoConnection(member.GetSettings(), member.Logger, entry.Address, member.Name);
				try
				{
					connection.Open();
					// The hello command is sent to the configured database, else to the
					// authentication database, else to the admin database.
					string database = null;
					if (StringHelper.IsNullOrEmpty(connection.GetSettings().Database))
					{
						if (StringHelper.IsNullOrEmpty(connection.GetSettings().AuthDatabase))
						{
							database = ProtocolConstants.AdminDatabase;
						}
						else
						{
							database = connection.GetSettings().AuthDatabase;
						}
					}
					else
					{
						database = connection.GetSettings().Database;
					}
					CommandClient client = new CommandClient(connection);
					BsonDocumentWriter reply = client.SendCommand("hello", new object[] { database });
					connection.Log(ErrorMessages.Format("Get hello status from {0}:{1}.", new object[] { connection.GetSettings().Server, connection.GetSettings().Port + "" }), 2);
					bool isPrimary = (bool)DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "isWritablePrimary" }, new string[] { "isWritablePrimary" })).Value;
					BsonNode messageNode = DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "msg" }, new string[] { "msg" }));
					// A reply whose msg is isdbgrid is treated as a router. The probed address
					// itself names the server, which is listed as primary when writable and
					// otherwise as a secondary with no tags.
					if (null != messageNode && StringHelper.AreEqual((string)messageNode.Value, "isdbgrid"))
					{
						string me = StringHelper.Format("{0}:{1}", new string[]
						{
							entry.Address.Server,
							entry.Address.Port + ""
						});
						connection.Log(ErrorMessages.Format("Hello response, me={0}, isWritablePrimary={1}, secondary={2}, primary={3}, hosts={4}, tags={5}.", new object[]
						{
							me,
							isPrimary,
							null,
							null,
							null,
							null
						}), 2);
						if (isPrimary)
						{
							servers.Add(new ServerDescription(me, me, ServerKind.Primary, null));
						}
						else
						{
							servers.Add(new ServerDescription(me, me, ServerKind.Secondary, null));
						}
					}
					else
					{
						// A replica member names itself through me. Only primaries and secondaries
						// are kept; any other kind of member is left out of the choice.
						string me = (string)DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "me" }, new string[] { "me" })).Value;
						bool isSecondary = (bool)DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "secondary" }, new string[] { "secondary" })).Value;
						string primary = (string)DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "primary" }, new string[] { "primary" })).Value;
						string hosts = DocumentValueReader.ReadStringElement(DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "hosts" }, new string[] { "hosts" })), connection.GetSettings());
						string tags = null;
						BsonNode tagsNode = DocumentValueReader.FindNode(reply.GetDocument().Get(0), FieldPathNode.ParsePaths(new string[] { "tags" }, new string[] { "tags" }));
						if (null != tagsNode)
						{
							tags = DocumentValueReader.ReadStringElement(tagsNode, connection.GetSettings());
						}
						connection.Log(ErrorMessages.Format("Hello response, me={0}, isWritablePrimary={1}, secondary={2}, primary={3}, hosts={4}, tags={5}.", new object[]
						{
							me,
							isPrimary,
							isSecondary,
							primary,
							hosts,
							tags
						}), 2);
						if (isPrimary)
						{
							servers.Add(new ServerDescription(me, me, ServerKind.Primary, null));
						}
						else if (isSecondary)
						{
							// tags stays null when the reply has no tags field and is passed to
							// ParseDocument as it is.
							servers.Add(new ServerDescription(me, me, ServerKind.Secondary, TagSet.ParseDocument(tags)));
						}
					}
				}
				catch (Exception error)
				{
					// Any failure while opening, sending or reading is logged at level 0 and
					// stored in lastError, and that address is skipped, so the remaining addresses
					// are still probed.
					lastError = error;
					connection.Log(ErrorMessages.Format("Failed to get hello response from {0}:{1}, {2}.", new object[]
					{
						connection.GetSettings().Server,
						connection.GetSettings().Port,
						StringHelper.GetMessage(error)
					}), 0);
				}
				if (connection != null)
				{
					connection.Close();
				}
			}
			// A chosen server clears lastError, while no choice keeps the last failure for
			// SelectServer. ChooseEndpoint throws in Secondary, PrimaryPreferred and Nearest modes
			// when nothing fits. This fallback is therefore reached only in Primary and
			// SecondaryPreferred modes, or for an unlisted mode.
			if (null == (result = ChooseEndpoint(servers, mode, tagSets)))
			{
				ConnectionSettings address = member.Address;
				result = new ServerEndpoint(address.Server, address.Port);
			}
			else
			{
				lastError = null;
			}
			return result;
		}

		/// <summary>
		/// Primary takes only a primary and Secondary only a secondary. PrimaryPreferred and
		/// Nearest try the primary, then a secondary; SecondaryPreferred tries a secondary, then
		/// the primary. Example: with one secondary and no primary, Primary mode returns null and
		/// Nearest returns the secondary.
		/// </summary>
		private static ServerEndpoint ChooseEndpoint(ChunkList<ServerDescription> servers, ConnectionMode mode, TagSet[] tagSets)
		{
			ServerEndpoint result = null;
			switch (mode)
			{
			case ConnectionMode.Primary:
				result = FindPrimary(servers);
				break;
			case ConnectionMode.Secondary:
				if (null == (result = FindSecondary(servers, tagSets)))
				{
					throw new Exception("No secondary members of the replica set could be found.");
				}
				break;
			case ConnectionMode.PrimaryPreferred:
			case ConnectionMode.Nearest:
				if (null == (result = FindPrimary(servers)) && null == (result = FindSecondary(servers, tagSets)))
				{
					throw new Exception("No secondary members of the replica set could be found.");
				}
				break;
			case ConnectionMode.SecondaryPreferred:
				if (null == (result = FindSecondary(servers, tagSets)))
				{
					result = FindPrimary(servers);
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns the first primary in probe order, splitting its host:port endpoint and passing
		/// 27017 to ParseInt as the default port.
		/// </summary>
		private static ServerEndpoint FindPrimary(ChunkList<ServerDescription> servers)
		{
			NodeEnumerator<ServerDescription> enumerator = servers.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ServerDescription current = enumerator.Current;
					if (ServerKind.Primary == current.Type)
					{
						string[] parts = StringHelper.Split(current.Endpoint, ":");
						return new ServerEndpoint(parts[0], StringHelper.ParseInt(parts[1], 27017));
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Tag sets are tried in the given order, and the first set matched by any secondary wins,
		/// taking the first such secondary in probe order. A null list means TagSet.AllSets, and an
		/// empty array yields null.
		/// </summary>
		private static ServerEndpoint FindSecondary(ChunkList<ServerDescription> servers, TagSet[] tagSets)
		{
			if (null == tagSets)
			{
				tagSets = TagSet.AllSets;
			}
			for (int i = 0; i < tagSets.Length; i++)
			{
				TagSet tagSet = tagSets[i];
				NodeEnumerator<ServerDescription> enumerator = servers.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ServerDescription current = enumerator.Current;
						if (ServerKind.Secondary == current.Type && current.Tags.Matches(tagSet.tags))
						{
							string[] parts = StringHelper.Split(current.Endpoint, ":");
							return new ServerEndpoint(parts[0], StringHelper.ParseInt(parts[1], 27017));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Any value other than the five listed names maps to Primary.
		/// </summary>
		private static ConnectionMode ParseMode(string readPreference)
		{
			if (StringHelper.AreEqual("Primary", readPreference))
			{
				return ConnectionMode.Primary;
			}
			if (StringHelper.AreEqual("Secondary", readPreference))
			{
				return ConnectionMode.Secondary;
			}
			if (StringHelper.AreEqual("PrimaryPreferred", readPreference))
			{
				return ConnectionMode.PrimaryPreferred;
			}
			if (StringHelper.AreEqual("SecondaryPreferred", readPreference))
			{
				return ConnectionMode.SecondaryPreferred;
			}
			if (StringHelper.AreEqual("Nearest", readPreference))
			{
				return ConnectionMode.Nearest;
			}
			return ConnectionMode.Primary;
		}
	}
}
