/*
 * Connects to MongoDB replica sets and samples documents for schema discovery. vHa keeps one vTW
 * per connection name. vTW.m builds the seed list from the configured host, a comma-separated
 * ReplicaSet property, or a DNS SRV lookup through vTv. vHa.SelectMember sends hello to each seed
 * and keeps the writable primary and the secondaries, and ChooseByPreference picks one host from
 * them by read preference. The open vHR is cached in vTW.M and reused while it still points at the
 * chosen host and port. vTb, vTX and vTG parse FlattenArrays settings and reduce per-field type
 * counts to one code, and vTe reads a sample of a collection through the cursor vTu.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Data.Common;
namespace dgp230B
{
	/// <summary>
	/// Holds the registered sets in replicaSets and the last probe failure in lastError. Both live
	/// on the instance, so L sees the error left by the SelectMember run it just made.
	/// </summary>
	internal sealed class vHa
	{
		/// <summary>
		/// Registers a set under name d only when none exists; a second call with the same name
		/// keeps the first settings and ignores g.
		/// </summary>
		public void G(string d, MH g)
		{
			vTW h = L(d);
			if (h != null)
			{
			}
			else
			{
				this.replicaSets.Add(vTW.m(d, g));
			}
		}

		/// <summary>
		/// Returns the cached connection if there is one, throwing rather than reopening it when YF
		/// reports it closed. Otherwise it selects a member using the read preference text dsi.K
		/// and the tag sets dsi.C. The name must already be registered through G(string, MH).
		/// </summary>
		public vHR G(string d)
		{
			vTW g = this.L(d);
			vHR h;
			if (g.M != null)
			{
				bool isOpen = g.M.YF();
				if (!isOpen)
				{
					throw new Exception("The connection is not open.");
				}
				h = g.M;
			}
			else
			{
				h = this.L(d, vHa.ParseReadPreference(g.dsi.K), g.dsi.C);
			}
			return h;
		}

		/// <summary>
		/// Probes the members first. The cached connection is reused only when it already points at
		/// the selected host and port, and is reopened with R if it was closed. A connection to any
		/// other host is closed with S and replaced by a new one, which is opened, logged at level
		/// 2 and cached in M.
		/// </summary>
		public vHR L(string d, vTI g, vLW[] h)
		{
			vTW i = this.L(d);
			vHF j = this.SelectMember(i, g, h);
			if (i.M != null)
			{
				bool flag = false;
				// Host names are compared with Ga.uQ and ports with ==; both must match for reuse.
				bool sameMember = Ga.uQ(i.M.U().L, j.G) && i.M.U().dsp == j.f;
				if (!sameMember)
				{
					flag = true;
				}
				if (flag)
				{
					i.M.S();
					// M is cleared before anything below can throw, so a failure leaves no closed
					// connection cached.
					i.M = null;
				}
				else
				{
					bool isOpen = i.M.YF();
					if (!isOpen)
					{
						i.M.R();
					}
					return i.M;
				}
			}
			if (Ga.WW(i.dsi.L, vTv.M, true) && this.lastError != null)
			{
				throw this.lastError;
			}
			// The chosen host and port are written into the settings handed to the new vHR, so the
			// connection opens against the selected member.
			vTL settings = i.dsi;
			settings.L = j.G;
			settings.dsp = j.f;
			vHR connection = new vHR(i.y(), i.e, settings, d);
			connection.R();
			connection.TH(vTO.o("Replica selected member, {0}:{1}.", new object[]
			{
				j.G,
				string.Concat(j.f)
			}), 2);
			i.M = connection;
			return i.M;
		}

		/// <summary>
		/// Unregisters a set: removes it from the list, empties its seeds and closes its cached
		/// connection if any. An unknown name does nothing.
		/// </summary>
		public void f(string d)
		{
			vTW g = this.L(d);
			bool notFound = null == g;
			if (!notFound)
			{
				this.replicaSets.Remove(g);
				g.dsh.Clear();
				bool noConnection = g.M == null;
				if (!noConnection)
				{
					g.M.S();
				}
			}
		}

		/// <summary>
		/// Linear search by name with Ga.uQ. The first match wins, null means no set has that name,
		/// and the enumerator is disposed on both paths.
		/// </summary>
		public vTW L(string d)
		{
			vvc<vTW> enumerator = this.replicaSets.c();
			vTW result;
			try
			{
				while (enumerator.MoveNext())
				{
					vTW item = enumerator.get_Current();
					if (Ga.uQ(item.C, d))
					{
						result = item;
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// With exactly one seed, that seed is returned and no probe is made. Otherwise each seed
		/// is opened in turn, asked for hello and closed. A primary is recorded without tags and a
		/// secondary with the tags from its reply; any other reply adds nothing. A failed probe is
		/// logged at level 0 and kept in lastError, and the loop moves on to the next seed.
		/// </summary>
		private vHF SelectMember(vTW d, vTI g, vLW[] h)
		{
			vHF selected = null;
			// Only a failure of this probe, with no member chosen, may stop L.
			this.lastError = null;
			if (1 == d.dsh.Ar())
			{
				return new vHF(d.dsh.xg(0).C.L, d.dsh.xg(0).C.dsp);
			}
			int num = 0;
			Psk<vTP> members = new Psk<vTP>();
			for (num = 0; num < d.dsh.Ar(); num++)
			{
				vHZ seed = d.dsh.xg(num);
				vHR connection = new vHR(d.y(), d.e, seed.C, d.C);
				try
				{
					connection.R();
					string database = null;
					// hello runs against dsr when set, else against h, else against vTM.i.
					if (Ga.UG(connection.U().dsr))
					{
						if (Ga.UG(connection.U().h))
						{
							database = vTM.i;
						}
						else
						{
							database = connection.U().h;
						}
					}
					else
					{
						database = connection.U().dsr;
					}
					vsG response = new vLc(connection).U("hello", new object[]
					{
						database
					});
					connection.TH(vTO.o("Get hello status from {0}:{1}.", new object[]
					{
						connection.U().L,
						string.Concat(connection.U().dsp)
					}), 2);
					// Any exception while reading these fields is caught below just like a failed
					// connection, so that seed is skipped.
					string me = (string)vNP.m(response.L().xg(0), vNy.Tj(new string[]
					{
						"me"
					}, new string[]
					{
						"me"
					})).dpn;
					bool isWritablePrimary = (bool)vNP.m(response.L().xg(0), vNy.Tj(new string[]
					{
						"isWritablePrimary"
					}, new string[]
					{
						"isWritablePrimary"
					})).dpn;
					bool secondary = (bool)vNP.m(response.L().xg(0), vNy.Tj(new string[]
					{
						"secondary"
					}, new string[]
					{
						"secondary"
					})).dpn;
					string primary = (string)vNP.m(response.L().xg(0), vNy.Tj(new string[]
					{
						"primary"
					}, new string[]
					{
						"primary"
					})).dpn;
					string hosts = vNP.J(vNP.m(response.L().xg(0), vNy.Tj(new string[]
					{
						"hosts"
					}, new string[]
					{
						"hosts"
					})), connection.U());
					string tags = null;
					vsD tagsValue = vNP.m(response.L().xg(0), vNy.Tj(new string[]
					{
						"tags"
					}, new string[]
					{
						"tags"
					}));
					if (tagsValue != null)
					{
						tags = vNP.J(tagsValue, connection.U());
					}
					connection.TH(vTO.o("Hello response, me={0}, isWritablePrimary={1}, secondary={2}, primary={3}, hosts={4}, tags={5}.", new object[]
					{
						me,
						isWritablePrimary,
						secondary,
						primary,
						hosts,
						tags
					}), 2);
					// Members are keyed by their own reported me value, which FindPrimary and
					// FindSecondary later split on ':' into host and port.
					if (isWritablePrimary)
					{
						members.Add(new vTP(me, me, vTk.dsn, null));
					}
					else
					{
						if (secondary)
						{
							members.Add(new vTP(me, me, vTk.dso, vLW.q(tags)));
						}
					}
				}
				catch (Exception ex)
				{
					this.lastError = ex;
					connection.TH(vTO.o("Failed to get hello response from {0}:{1}, {2}.", new object[]
					{
						connection.U().L,
						connection.U().dsp,
						Ga.Ld(ex)
					}), 0);
				}
				// The probe connection is closed whether or not hello succeeded, since the catch
				// does not rethrow.
				if (connection != null)
				{
					connection.S();
				}
			}
			// When no member fits the preference, the configured host and port are used and
			// lastError stays set for L to check. A successful choice clears it.
			selected = vHa.ChooseByPreference(members, g, h);
			if (null == selected)
			{
				vTL settings = d.dsi;
				selected = new vHF(settings.L, settings.dsp);
			}
			else
			{
				this.lastError = null;
			}
			return selected;
		}

		/// <summary>
		/// dsq takes only a primary and may return null. dss takes only a secondary and throws if
		/// there is none. dst and dsv try the primary, then a secondary, and throw if neither
		/// exists. dsu tries a secondary, then the primary, and may return null. Any other value
		/// returns null, which makes SelectMember fall back to the configured host.
		/// </summary>
		private static vHF ChooseByPreference(Psk<vTP> d, vTI g, vLW[] h)
		{
			vHF selected = null;
			switch (g)
			{
			case vTI.dsq:
				selected = vHa.FindPrimary(d);
				break;
			case vTI.dss:
				if (null == (selected = vHa.FindSecondary(d, h)))
				{
					throw new Exception("No secondary members of the replica set could be found.");
				}
				break;
			case vTI.dst:
			case vTI.dsv:
				if (null == (selected = vHa.FindPrimary(d)))
				{
					if (null == (selected = vHa.FindSecondary(d, h)))
					{
						throw new Exception("No secondary members of the replica set could be found.");
					}
				}
				break;
			case vTI.dsu:
				if (null == (selected = vHa.FindSecondary(d, h)))
				{
					selected = vHa.FindPrimary(d);
				}
				break;
			}
			return selected;
		}

		/// <summary>
		/// Returns the first member of type dsn, split at ':' with 27017 passed to Ga.ud for the
		/// port, or null if the list has none.
		/// </summary>
		private static vHF FindPrimary(Psk<vTP> d)
		{
			vvc<vTP> enumerator = d.c();
			vHF result;
			try
			{
				while (enumerator.MoveNext())
				{
					vTP member = enumerator.get_Current();
					if (vTk.dsn == member.dsj)
					{
						string[] parts = Ga.wI(member.E, ":");
						result = new vHF(parts[0], Ga.ud(parts[1], 27017));
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Tag sets are tried in order, and for each one the members are tried in list order. The
		/// first secondary whose tags satisfy the current set wins, so an earlier tag set outranks
		/// member order. With no tag sets given, vLW.C is used.
		/// </summary>
		private static vHF FindSecondary(Psk<vTP> d, vLW[] g)
		{
			if (null == g)
			{
				g = vLW.C;
			}
			for (int i = 0; i < g.Length; i++)
			{
				vLW preference = g[i];
				vvc<vTP> enumerator = d.c();
				try
				{
					while (enumerator.MoveNext())
					{
						vTP member = enumerator.get_Current();
						if (vTk.dso == member.dsj && member.e.t(preference.w))
						{
							string[] parts = Ga.wI(member.E, ":");
							vHF result = new vHF(parts[0], Ga.ud(parts[1], 27017));
							return result;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Matches the read preference text with Ga.uQ; unrecognised text falls back to dsq, the
		/// same value returned for Primary.
		/// </summary>
		private static vTI ParseReadPreference(string d)
		{
			vTI result;
			if (Ga.uQ("Primary", d))
			{
				result = vTI.dsq;
			}
			else
			{
				if (Ga.uQ("Secondary", d))
				{
					result = vTI.dss;
				}
				else
				{
					if (Ga.uQ("PrimaryPreferred", d))
					{
						result = vTI.dst;
					}
					else
					{
						if (Ga.uQ("SecondaryPreferred", d))
						{
							result = vTI.dsu;
						}
						else
						{
							if (Ga.uQ("Nearest", d))
							{
								result = vTI.dsv;
							}
							else
							{
								result = vTI.dsq;
							}
						}
					}
				}
			}
			return result;
		}

		private readonly Psk<vTW> replicaSets = new Psk<vTW>();

		/// <summary>
		/// Set by SelectMember when a probe fails, and cleared on entry and whenever a member is
		/// chosen.
		/// </summary>
		private Exception lastError = null;
	}
	/// <summary>
	/// Host and port pair chosen for a connection.
	/// </summary>
	internal sealed class vHF
	{
		public readonly string G;

		public readonly int f;

		public vHF(string b, int d)
		{
			this.G = b;
			this.f = d;
		}
	}
	internal sealed class vHZ
	{
		public vTL C;
	}
	/// <summary>
	/// State of one registered set: name C, base settings dsi, cached connection M, logger e and
	/// seed list dsh.
	/// </summary>
	internal sealed class vTW
	{
		public readonly string C;

		public readonly vTL dsi;

		public vHR M;

		public yc e;

		private MH settings;

		public readonly Psk<vHZ> dsh = new Psk<vHZ>();

		private vTW(string b, MH d)
		{
			this.C = b;
			this.dsi = vTL.c(d);
			this.e = d.NO();
			this.settings = d;
		}

		internal static vTW m(string b, MH d)
		{
			vTW replicaSet = new vTW(b, d);
			vHZ seed = new vHZ();
			seed.C = vTL.c(d);
			replicaSet.dsh.Add(seed);
			string replicaSetHosts = d.NN("ReplicaSet");
			string address = seed.C.L;
			if (address.StartsWith(vTv.M))
			{
				string dnsServer = d.NN(vTv.dsk);
				if (Ga.UG(dnsServer))
				{
					throw new Exception(vTO.o("The DNSServer connection property must be specified when connecting to a MongoDB DNS Seed List.", new object[]
					{
						address
					}));
				}
				yc logger = d.NO();
				vTv seedList = new vTv(logger, address, dnsServer, seed.C.V);
				if (logger != null)
				{
					logger.Ke(2, "[Connection: " + b + "]", vTO.o("Starting to get DNS seeds from {0}.", new object[]
					{
						address
					}));
				}
				seedList.k();
				if (logger != null)
				{
					logger.Ke(2, "[Connection: " + b + "]", vTO.o("Getting {0} DNS seeds.", new object[]
					{
						seedList.a()
					}));
				}
				if (0 == seedList.a())
				{
					throw new Exception(vTO.o("It fails to get DNS seed list, please check the address '{0}'.", new object[]
					{
						address
					}));
				}
				for (int i = 0; i < seedList.a(); i++)
				{
					if (logger != null)
					{
						logger.Ke(2, "[Connection: " + b + "]", vTO.o("DNS Seed: host={0}, port={1}.", new object[]
						{
							seedList.y(i),
							seedList.q(i)
						}));
					}
					if (0 == i)
					{
						seed.C.L = seedList.y(0);
						// int.Parse throws when a resolved port is not an integer, which stops the
						// set from being built.
						seed.C.dsp = int.Parse(seedList.q(0));
					}
					else
					{
						vTL member = vTL.c(d);
						member.L = seedList.y(i);
						member.dsp = int.Parse(seedList.q(i));
						vHZ extraSeed = new vHZ();
						extraSeed.C = member;
						replicaSet.dsh.Add(extraSeed);
					}
				}
			}
			else
			{
				if (!Ga.UG(replicaSetHosts))
				{
					// Example: ReplicaSet "a:27018,b" adds a with port 27018 and b, which has no
					// port, with 27017. If Ga.ud throws on a port, it stays 27017.
					string[] hosts = Ga.wI(replicaSetHosts, ",");
					for (int i = 0; i < hosts.Length; i++)
					{
						string host = hosts[i];
						string[] parts = Ga.wI(host, ":");
						string hostName = null;
						int port = 27017;
						if (parts.Length > 1)
						{
							hostName = parts[0];
							try
							{
								port = Ga.ud(parts[1], 27017);
							}
							catch (Exception)
							{
							}
						}
						else
						{
							if (parts.Length > 0)
							{
								hostName = parts[0];
							}
							else
							{
								continue;
							}
						}
						vTL member = vTL.c(d);
						member.L = hostName;
						member.dsp = port;
						vHZ extraSeed = new vHZ();
						extraSeed.C = member;
						replicaSet.dsh.Add(extraSeed);
					}
				}
			}
			return replicaSet;
		}

		public MH y()
		{
			return this.settings;
		}
	}
	internal sealed class vTP
	{
		public readonly string f;

		public readonly string E;

		public readonly vTk dsj;

		public readonly vLW e;

		internal vTP(string b, string d, vTk g, vLW h)
		{
			this.f = b;
			this.E = d;
			this.dsj = g;
			this.e = h;
		}
	}
	/// <summary>
	/// Turns a mongodb+srv address into host and port lists through an SRV query. It also receives
	/// the query's callbacks, which only log. Call k before a, y or q; until then, or for any other
	/// address, the lists are empty.
	/// </summary>
	internal sealed class vTv : vTj
	{
		private yc logger;

		private string address;

		private string dnsServer;

		private int timeout;

		private string[] ports = new string[0];

		private string[] hosts = new string[0];

		public vTv(yc b, string d, string f, int g)
		{
			this.logger = b;
			this.address = d;
			this.dnsServer = f;
			this.timeout = g;
		}

		public void k()
		{
			if (!this.address.StartsWith(vTv.M))
			{
				return;
			}
			bXG query = new bXG(this);
			query.b("SRV");
			query.f(this.dnsServer);
			query.L(this.timeout);
			string domain = vTv.srvPrefix + vkW.b(this.address, this.address.IndexOf(vTv.M) + vTv.M.Length);
			if (domain.EndsWith("/"))
			{
				domain = vkW.o(domain, 0, domain.Length - 1);
			}
			query.t(domain);
			int count = query.G();
			this.hosts = new string[count];
			this.ports = new string[count];
			for (int i = 0; i < count; i++)
			{
				// L(i, 3) and L(i, 2) each select what the following h(i) returns, host first and
				// port second, so each L must come right before its h.
				query.L(i, 3);
				this.hosts[i] = query.h(i);
				query.L(i, 2);
				this.ports[i] = query.h(i);
			}
		}

		public int a()
		{
			return this.hosts.Length;
		}

		public string y(int b)
		{
			return this.hosts[b];
		}

		public string q(int b)
		{
			return this.ports[b];
		}

		public void TC(int b, string d)
		{
			if (this.logger != null)
			{
				this.logger.T(0, (XM)XH.H, vTO.o("It failed to get DSN seeds. ErrorCode={0}, message:{1}.", new object[]
				{
					b,
					d
				}), new object[0]);
			}
		}

		public void NZ(int b, string d, string f)
		{
			if (this.logger != null)
			{
				this.logger.T(b, (XM)XH.H, d, new object[0]);
			}
		}

		/// <summary>
		/// Logs every DNS response at level 3 with its request id, status, domain and message.
		/// </summary>
		public void Z(int b, string d, int f, string g, bool h)
		{
			if (this.logger != null)
			{
				this.logger.T(3, (XM)XH.H, vTO.o("DNS Response: requestId={0}, statusCode:{1}, domain:{2}, message:{3}.", new object[]
				{
					b,
					f,
					d,
					g
				}), new object[0]);
			}
		}

		public void H(string b, int d, byte[] f, string g, string h, string i, bool[] j)
		{
		}

		public void He(string b, int d, string f)
		{
		}

		public static readonly string M = "mongodb+srv://";

		private static readonly string srvPrefix = "_mongodb._tcp.";

		public static readonly string dsk = "DNSServer";
	}
	/// <summary>
	/// Parses the FlattenArrays property: comma-separated entries of name=number, or a bare number
	/// stored under the name "*". Example: "tags=2,5" gives entries keyed tags and *. Any exception
	/// while parsing is rethrown naming FlattenArrays.
	/// </summary>
	internal sealed class vTb
	{
		public readonly bool e;

		public readonly Psk<vTy> T;

		public vTb(bool b, string d)
		{
			this.e = b;
			this.T = new Psk<vTy>();
			try
			{
				string[] entries = Ga.wI(d, ",");
				for (int i = 0; i < entries.Length; i++)
				{
					string entry = entries[i];
					string[] parts = Ga.wI(entry, "=");
					vTy setting = new vTy();
					if (parts.Length > 1)
					{
						setting.k = parts[0];
						setting.B = Ga.ud(parts[1], 0);
					}
					else
					{
						// An entry that splits into no parts still adds a vTy, with a null name
						// and B of 0.
						if (parts.Length > 0)
						{
							setting.k = "*";
							setting.B = Ga.ud(parts[0], 0);
						}
					}
					this.T.Add(setting);
				}
			}
			catch (Exception ex)
			{
				throw vTO.G(null, "Invalid Property Setting for {0}, {1}", new object[]
				{
					"FlattenArrays",
					Ga.Ld(ex)
				});
			}
		}

		/// <summary>
		/// Returns the first entry in list order that is "*" or named b, so a bare number listed
		/// before a named entry shadows it. Returns null when neither exists.
		/// </summary>
		public vTy c(string b)
		{
			vvc<vTy> enumerator = this.T.c();
			vTy result;
			try
			{
				while (enumerator.MoveNext())
				{
					vTy item = enumerator.get_Current();
					if ("*".Equals(item.k))
					{
						result = item;
						return result;
					}
					if (b.Equals(item.k))
					{
						result = item;
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = null;
			return result;
		}
	}
	internal sealed class vTy
	{
		public string k;

		public int B;
	}
	/// <summary>
	/// Per-field type statistics: S counts occurrences by type code and U reduces them to one code.
	/// The result is cached after the first call, so later counts no longer change it.
	/// </summary>
	internal sealed class vTX
	{
		public string X;

		public readonly string k;

		public readonly bool a;

		public int T = 0;

		public int[] S = new int[256];

		public int[] c = new int[256];

		private int resolvedType = -1;

		public vTX(string b, bool d)
		{
			this.k = b;
			this.a = d;
		}

		public int U()
		{
			if (this.resolvedType != -1)
			{
				return this.resolvedType;
			}
			int mostFrequent = vTX.MostFrequent(this.S);
			int resolved = vTX.Resolve(this.S, mostFrequent);
			this.resolvedType = resolved;
			return resolved;
		}

		/// <summary>
		/// Starts from code 2 and moves only on a strictly larger count. Ties keep the lower index,
		/// code 2 wins when all counts are zero, and index 10 is skipped.
		/// </summary>
		private static int MostFrequent(int[] b)
		{
			int num = 2;
			for (int i = 0; i < b.Length; i++)
			{
				if (10 != i && b[i] > b[num])
				{
					num = i;
				}
			}
			int result = num;
			return result;
		}

		private static int Resolve(int[] b, int d)
		{
			int num = d;
			// These codes go to vTG, which may widen them to 2 or pick another numeric code from
			// the counts; any other code stands as counted.
			bool keepType = 1 != d && 19 != d && 16 != d && 18 != d && 5 != d && 8 != d && 9 != d && 10 != d;
			if (!keepType)
			{
				num = new vTG(b, d).f();
			}
			return num;
		}
	}
	internal sealed class vTG
	{
		private readonly int[] counts;

		private readonly int fallback;

		public vTG(int[] d, int g)
		{
			this.counts = d;
			this.fallback = g;
		}

		private bool HasNumber(int[] d)
		{
			return this.HasFloating(d) || this.HasInteger(d);
		}

		private bool HasFloating(int[] d)
		{
			return d[1] > 0 || d[19] > 0;
		}

		private bool HasObjectId(int[] d)
		{
			return d[7] > 0;
		}

		private bool HasInteger(int[] d)
		{
			return d[18] > 0 || d[16] > 0;
		}

		private bool HasBoolean(int[] d)
		{
			return d[8] > 0;
		}

		private bool HasDate(int[] d)
		{
			return d[9] > 0 || d[17] > 0;
		}

		private bool HasString(int[] d)
		{
			return d[2] > 0;
		}

		private bool HasBinary(int[] d)
		{
			return d[5] > 0;
		}

		/// <summary>
		/// Any code-2 count, or a mix that the Has checks report as conflicting, gives 2. Otherwise
		/// 19, then 1, then 18 is taken when present, and the fallback comes last. Example: counts
		/// 16=5 and 18=1 make 16 most frequent, which resolves to 18; adding 9=1 makes it 2.
		/// </summary>
		public int f()
		{
			int result;
			if (this.HasString(this.counts))
			{
				result = 2;
			}
			else
			{
				if (this.HasNumber(this.counts) && (this.HasBoolean(this.counts) || this.HasBinary(this.counts) || this.HasDate(this.counts) || this.HasObjectId(this.counts)))
				{
					result = 2;
				}
				else
				{
					if (this.HasBoolean(this.counts) && this.HasBinary(this.counts))
					{
						result = 2;
					}
					else
					{
						if (this.HasBoolean(this.counts) && this.HasDate(this.counts))
						{
							result = 2;
						}
						else
						{
							if (this.HasBinary(this.counts) && this.HasDate(this.counts))
							{
								result = 2;
							}
							else
							{
								if (this.HasFloating(this.counts))
								{
									if (this.counts[19] > 0)
									{
										return 19;
									}
									if (this.counts[1] > 0)
									{
										return 1;
									}
								}
								if (this.HasInteger(this.counts) && this.counts[18] > 0)
								{
									return 18;
								}
								result = this.fallback;
							}
						}
					}
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Named collection of vTX entries; q returns the first one whose k equals b exactly, or null.
	/// </summary>
	internal sealed class vTD
	{
		public readonly string O;

		public readonly Psk<vTX> o;

		public vTD(string b)
		{
			this.O = b;
			this.o = new Psk<vTX>();
		}

		public vTX q(string b)
		{
			vvc<vTX> enumerator = this.o.c();
			vTX result;
			try
			{
				while (enumerator.MoveNext())
				{
					vTX item = enumerator.get_Current();
					if (b.Equals(item.k))
					{
						result = item;
						return result;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			result = null;
			return result;
		}
	}
	/// <summary>
	/// Forward-only cursor starting before the first item. L reports whether another item exists
	/// and is false for a null or empty list. E advances and returns that item, so call L first.
	/// </summary>
	internal sealed class vTu
	{
		private readonly Psk<vsD> items;

		private int position = -1;

		public vTu(Psk<vsD> b)
		{
			this.items = b;
		}

		public bool L()
		{
			if (this.items == null || 0 == this.items.Ar())
			{
				return false;
			}
			return this.position + 1 < this.items.Ar();
		}

		public vsD E()
		{
			vsD next = this.items.xg(this.position = this.position + 1);
			return next;
		}
	}
	/// <summary>
	/// Yd loads the documents on its first call and reports whether another remains. YI returns the
	/// next one. Yd must run before YI, which otherwise has no cursor.
	/// </summary>
	internal sealed class vTe : vHu
	{
		protected internal readonly vHR Q;

		protected internal readonly string L;

		protected internal readonly string u;

		protected internal readonly vTL B;

		protected internal readonly vNN q;

		protected internal readonly PTk<PTG> J;

		private vTu cursor;

		public vTe(vHR d, string f, string g) : this(d, f, g, new PTk<PTG>())
		{
		}

		protected internal readonly byte[] dsm = new byte[4096];

		public vTe(vHR d, string f, string g, PTk<PTG> h)
		{
			this.Q = d;
			this.L = f;
			this.J = h;
			this.u = g;
			this.B = d.U();
			this.q = d.D();
		}

		/// <summary>
		/// Throws the server error held in the first reply document. The message is $err, or else
		/// the field with the empty name, and the code field is included when present. A reply with
		/// no documents or no message passes.
		/// </summary>
		protected internal static void b(vsG d)
		{
			if (d.L() == null || 0 == d.L().Ar())
			{
				return;
			}
			vsD code = d.L().xg(0).J("code");
			string codeText = "";
			if (code != null)
			{
				codeText = string.Concat(code.dpn);
			}
			vsD error = d.L().xg(0).J("$err");
			string message = "";
			if (error != null)
			{
				message = string.Concat(error.dpn);
			}
			else
			{
				vsD fallback = d.L().xg(0).J("");
				if (fallback != null)
				{
					message = string.Concat(fallback.dpn);
				}
			}
			if (!Ga.UG(message))
			{
				throw vTO.G("SampleResultSet", "Error code: [{0}] - \"{1}\".", new object[]
				{
					codeText,
					message
				});
			}
		}

		/// <summary>
		/// When B.k.m(vTZ.Y) is zero or more, documents come from vRR. Otherwise a query built from
		/// the filters J and PcF(u) is sent with a skip from y and a limit of minus B.o, and the
		/// reply is checked by b before its documents are returned.
		/// </summary>
		protected internal Psk<vsD> m()
		{
			Psk<vsD> result;
			if (this.B.k.m(vTZ.Y) >= 0)
			{
				vRR reader = new vRR(this.Q, this.L, this.u);
				result = reader.YB();
			}
			else
			{
				int skip = vTe.y(this.Q, this.B, this.L, this.u);
				Pcc query = new Pcc((Hs)null);
				query.TC(this.J);
				query.TT(new PcF(this.u));
				vMy builder = new vMy(null, this.B, new vkk());
				builder.ge(query);
				vsG response = new vLc(this.Q).g(this.L, this.u, builder.Yu(), builder.Yw(), skip, -this.B.o);
				vTe.b(response);
				result = response.L();
			}
			return result;
		}

		/// <summary>
		/// Returns how many documents to skip so the sample covers the last f.o of them. It is 0
		/// when f.dta.c() is false or the count is at most f.o. Example: n of 1000 with o of 100
		/// gives 900. A failing count is rethrown as yR.
		/// </summary>
		protected internal static int y(vHR d, vTL f, string g, string h)
		{
			int result;
			if (!f.dta.c())
			{
				result = 0;
			}
			else
			{
				int skip = 0;
				vsG response = null;
				try
				{
					response = new vLc(d).U("count", new object[]
					{
						g,
						h
					});
				}
				catch (Exception ex)
				{
					throw new yR((string)null, Ga.Ld(ex), ex);
				}
				int count = (int)vNW.o<vsD>(vNP.m(response.L().xg(0), vNy.Tj(new string[]
				{
					"n"
				}, new string[]
				{
					"n"
				})), "n").dpn;
				if (count > f.o)
				{
					skip = count - f.o;
				}
				result = skip;
			}
			return result;
		}

		public bool Yd()
		{
			// The cursor is built once; later calls only test it.
			if (null == this.cursor)
			{
				this.cursor = new vTu(this.m());
			}
			return this.cursor.L();
		}

		public vsD YI()
		{
			return this.cursor.E();
		}
	}
}
