/*
 * Drives a client-side SASL GSSAPI exchange over Kerberos. Each server challenge moves Dj through
 * a state (1, 2, 5) and a phase (1, 2, 3), and vX returns the token to send. vN is true only once
 * state is 5 and phase is 3. Building the first token sets up the xeI client from the QKO settings
 * and the environment, chooses a credential source, and walks the configured KDC hosts with
 * transport and host failover. The security context made from the first reply then serves yq and
 * yf.
 */
using System;
using System.Text;

namespace pelnefen
{
	internal class Qrx : QrQ
	{
		private xeI kerberos;

		private QKG logger;

		private QKO settings;

		private byte[] token;

		private byte[] extraData;

		private QrA state;

		private QrF phase;

		private bool serverFirst;

		private QKn securityContext;

		private byte[] extraToken = new byte[0];

		private bool useRawWrap = false;

		public Qrx(QKO krg)
		{
			settings = krg;
			kerberos = new xeI();
			state = QrA.F(1);
			phase = QrF.E(1);
			// Until an initial token is built, the token holds the mechanism name in UTF-8.
			token = Encoding.UTF8.GetBytes(vg());
			serverFirst = false;
		}

		public virtual void Dj(byte[] challenge)
		{
			switch (state.Q())
			{
			case 1:
				// In client-first mode vX has already produced the initial token, so this
				// challenge is the server's first reply and is handled at once as state 2.
				if (!serverFirst)
				{
					state.Q(2);
					Dj(challenge);
				}
				else
				{
					// In server-first mode the first challenge is not read; it only triggers
					// building the initial token.
					token = BuildInitialToken();
					state.Q(2);
				}
				break;
			case 2:
				if (phase.F() == 2)
				{
					if (useRawWrap)
					{
						token = QKs.d(challenge, extraData, extraToken, kerberos, settings.x());
					}
					else
					{
						// Phase 2 means the context exists, so this challenge is answered with the
						// final token and the state moves to 5.
						token = securityContext.d(challenge, 0, challenge.Length);
					}
					state.Q(5);
				}
				else
				{
					// The first reply creates the security context; an empty token goes back, and
					// phase 2 waits for the next challenge.
					securityContext = QKs.ya(challenge, kerberos, settings);
					token = new byte[0];
					state.Q(2);
					phase.I(2);
				}
				break;
			case 5:
				// The last challenge gets an empty token, and phase 3 lets vN report completion.
				phase.I(3);
				token = new byte[0];
				break;
			}
		}

		public virtual string vg()
		{
			string result = "GSSAPI";
			return result;
		}

		public virtual bool vN()
		{
			bool result;
			if (state.Q() == 5 && phase.F() == 3)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public virtual byte[] vX()
		{
			byte[] result;
			// Each call in client-first mode while the state is still 1 repeats the whole
			// initial-token setup.
			if (!serverFirst && state.Q() == 1)
			{
				token = BuildInitialToken();
			}
			result = token;
			return result;
		}

		public virtual void Ds(bool value)
		{
			serverFirst = value;
		}

		public byte[] yq(byte[] data, int offset, int length)
		{
			byte[] result;
			if (securityContext != null)
			{
				result = securityContext.Y(data, offset, length);
			}
			else
			{
				// With no context yet, the input array is returned as it is, and offset and length
				// are ignored.
				result = data;
			}
			return result;
		}

		public byte[] yf(byte[] data, int offset, int length)
		{
			byte[] result;
			if (securityContext != null)
			{
				result = securityContext.S(data, offset, length);
			}
			else
			{
				result = data;
			}
			return result;
		}

		public byte[] Q()
		{
			byte[] result = BuildInitialToken();
			return result;
		}

		public void G(PZ logSource)
		{
			logger = new QKG(logSource);
			kerberos.K(logger);
			int logLevel = logger.B();
			// At level 5 or above the client gets LogLevel=3, and BuildInitialToken also turns on
			// packet logging.
			if (logLevel >= 5)
			{
				kerberos.r("LogLevel=" + 3);
			}
		}

		private void SetIntermediateRealms()
		{
			// Explicit realm entries take precedence; otherwise each realm name is looked up
			// through settings.o.
			Ady<QKO.BK> intermediateRealms = settings.u();
			if (intermediateRealms != null)
			{
				kerberos.r("IntermediateTGSCount=" + intermediateRealms.Ni());
				for (int i = 0; i < intermediateRealms.Ni(); i++)
				{
					QKO.BK realm = intermediateRealms.Mz(i);
					kerberos.r("IntermediateTGSRealms[" + i + "]=" + realm.Q);
					kerberos.r("IntermediateTGSKDCHosts[" + i + "]=" + realm.F);
					kerberos.r("IntermediateTGSKDCPorts[" + i + "]=" + realm.p);
				}
			}
			else
			{
				Ady<string> realmNames = settings.W();
				if (realmNames != null && realmNames.Ni() > 0)
				{
					// The count includes every name, even names with no hosts or with a host entry
					// of any other shape, which write no entries.
					kerberos.r("IntermediateTGSCount=" + realmNames.Ni());
					for (int i = 0; i < realmNames.Ni(); i++)
					{
						string realmName = realmNames.Mz(i);
						Ady<string> hosts = settings.o(realmName);
						if (hosts != null && hosts.Ni() > 0)
						{
							// Only the first host of a realm is used: "hostA:750" sets host and
							// port, while a bare "hostA" sets only the host.
							string[] hostParts = hP.EA(hosts.Mz(0), true, ":");
							if (hostParts.Length == 2)
							{
								kerberos.r("IntermediateTGSRealms[" + i + "]=" + realmName);
								kerberos.r("IntermediateTGSKDCHosts[" + i + "]=" + hostParts[0]);
								kerberos.r("IntermediateTGSKDCPorts[" + i + "]=" + hostParts[1]);
							}
							else
							{
								if (hostParts.Length == 1)
								{
									kerberos.r("IntermediateTGSRealms[" + i + "]=" + realmName);
									kerberos.r("IntermediateTGSKDCHosts[" + i + "]=" + hostParts[0]);
								}
							}
						}
					}
				}
			}
		}

		private byte[] BuildInitialToken()
		{
			Feh summary = new Feh();
			summary.fs("KerberosUser: ").fs(settings.x()).fs(", ").fs("Kerberos AuthType: ");
			bool cacheFound = false;
			// Credentials are tried in this order: an existing KRB5CCNAME file, then the cache
			// path from settings.A, then the platform API when settings.K is set, then a keytab
			// from settings.F, and finally the password from settings.d. A path that is set but
			// missing is only logged.
			string path = Environment.GetEnvironmentVariable("KRB5CCNAME");
			if (!hP.ul(path) && hP.x(path))
			{
				kerberos.r("CredentialsCacheFile=" + path);
				summary.fs("Credentials Cache File [").fs(path).fs("], ");
				cacheFound = true;
			}
			else
			{
				if (!hP.ul(path))
				{
					Log("The credentials Cache file specified by the KRB5CCNAME environment variable does not exist.", 2);
				}
			}
			if (!cacheFound)
			{
				bool ticketCacheFound = false;
				path = settings.A();
				if (!hP.ul(path) && hP.x(path))
				{
					kerberos.r("CredentialsCacheFile=" + path);
					summary.fs("Credentials Cache File [").fs(path).fs("], ");
					ticketCacheFound = true;
				}
				else
				{
					if (!hP.ul(path))
					{
						Log("The credentials Cache file specified by the KerberosTicketCache property does not exist.", 2);
					}
				}
				if (!ticketCacheFound)
				{
					if (settings.K())
					{
						kerberos.r("UsePlatformKerberosAPI=True");
						summary.fs("Platform").fs(", ");
					}
					else
					{
						if (!hP.ul(settings.F()))
						{
							kerberos.r("KerberosKeytabFile=" + settings.F());
							summary.fs("Keytab File [").fs(settings.F()).fs("], ");
						}
						else
						{
							kerberos.E(settings.d());
							summary.fs("Password").fs(", ");
						}
					}
				}
			}
			string spn = null;
			if (!hP.ul(settings.P()))
			{
				spn = settings.I() + "@" + settings.P();
				kerberos.r("TGSRealm=" + settings.P());
				summary.fs("KerberosServiceSPN: ").fs(spn).fs(", ");
			}
			else
			{
				spn = settings.I() + "@" + settings.m();
				summary.fs("KerberosServiceSPN: ").fs(spn).fs(", ");
			}
			kerberos.T(settings.I());
			kerberos.I(settings.x());
			if (logger != null && logger.B() >= 5)
			{
				kerberos.r("LogKerberosPackets=true");
			}
			bool useTcp;
			// useTcp records the configured transport so the error handler knows which transport
			// to try as the fallback.
			if (settings.r())
			{
				kerberos.r("USETCP=True");
				useTcp = true;
			}
			else
			{
				kerberos.r("USETCP=False");
				useTcp = false;
			}
			kerberos.r("KDCOptions=0x40000000");
			// The client setting and the logged summary repeat the same list, so the two must
			// change together.
			kerberos.r("KerberosEncryptionTypes=" + "aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
			summary.fs("Kerberos encryption types: ").fs("aes256-cts-hmac-sha1-96,aes128-cts-hmac-sha1-96,rc4-hmac,des-cbc-md5");
			Log(summary.ToString(), 2);
			try
			{
				kerberos.r(BuildChecksumSetting());
				kerberos.r("MaxAuthRetryCount=" + 3);
				SetIntermediateRealms();
				Ady<string> kdcHosts = settings.V();
				Ady<string> tgsKdcHosts = settings.T();
				// The indexes advance only on a timeout or an unknown host, and then only for the
				// list whose current host matches kerberos.F.
				int kdcIndex = 0;
				int tgsKdcIndex = 0;
				string kdcHost = null;
				string tgsKdcHost = null;
				while (kdcIndex < kdcHosts.Ni())
				{
					kdcHost = kdcHosts.Mz(kdcIndex);
					try
					{
						if (tgsKdcHosts.Ni() > 0)
						{
							bool connected = false;
							// This inner loop makes at most one attempt, pairing the current KDC
							// with the current TGS KDC; a normal return ends the outer loop.
							while (tgsKdcIndex < tgsKdcHosts.Ni())
							{
								tgsKdcHost = tgsKdcHosts.Mz(tgsKdcIndex);
								SetKdc(kdcHost);
								SetTgsKdc(tgsKdcHost);
								Log("KDC for Realm " + settings.m() + ": " + kdcHost, 2);
								Log("KDC for Realm " + settings.P() + ": " + tgsKdcHost, 2);
								kerberos.G();
								connected = true;
								break;
							}
							if (connected || tgsKdcIndex >= tgsKdcHosts.Ni())
							{
								break;
							}
						}
						else
						{
							SetKdc(kdcHost);
							Log("KDC for Realm " + settings.m() + ": " + kdcHost, 2);
							kerberos.G();
							break;
						}
						continue;
					}
					catch (Exception ex)
					{
						// Only xed errors get transport retry or host failover; any other
						// exception is wrapped in FuP and ends the search.
						if (ex is xed)
						{
							string message = hP.Ef(ex);
							int errorCode = ((xed)ex).G();
							if (useTcp)
							{
								// Over TCP, any code except 952 gets one retry over UDP. If that
								// also fails, TCP is restored and both messages are logged.
								if (errorCode != 952)
								{
									kerberos.r("USETCP=False");
									try
									{
										kerberos.G();
										break;
									}
									catch (Exception udpError)
									{
										kerberos.r("USETCP=True");
										Log(hP.Eb("KDC:{0}. Failed to use TCP first, message:{1}. Then failed to use UDP, message:{2}", new string[] { kerberos.F(), message, hP.Ef(udpError) }), 2);
									}
								}
							}
							else
							{
								// Over UDP, a too-big reply message gets one retry over TCP, and
								// UDP is restored if that fails.
								if (hP.EK(message, "KRB_ERR_REP_TOO_BIG", true) || hP.EK(message, "KRB_ERR_RESPONSE_TOO_BIG", true))
								{
									kerberos.r("USETCP=True");
									try
									{
										kerberos.G();
										break;
									}
									catch (Exception tcpError)
									{
										kerberos.r("USETCP=False");
										Log(hP.Eb("KDC:{0}. Failed to use UDP first, message:{1}. Then failed to use TCP, message:{2}", new string[] { kerberos.F(), message, hP.Ef(tcpError) }), 2);
									}
								}
							}
							// A timeout is code 201 with a message starting with Timeout. An
							// unknown host is code 11001 with the matching system error text.
							bool timedOut = errorCode == 201 && message.StartsWith("Timeout");
							bool unknownHost = errorCode == 11001 && message.StartsWith("System error") && message.EndsWith("No such host is known");
							if (timedOut || unknownHost)
							{
								string currentHost = kerberos.F();
								if (currentHost.Equals(kdcHost))
								{
									kdcIndex++;
								}
								else
								{
									if (currentHost.Equals(tgsKdcHost))
									{
										tgsKdcIndex++;
									}
								}
								continue;
							}
							throw new FuP(ex);
						}
						throw new FuP(ex);
					}
				}
				// Using up every KDC, or every TGS KDC, throws the error QKO.Q builds for that
				// realm.
				if (kdcIndex == kdcHosts.Ni())
				{
					throw QKO.Q(settings.m());
				}
				if (tgsKdcHosts.Ni() > 0 && tgsKdcIndex == tgsKdcHosts.Ni())
				{
					throw QKO.Q(settings.P());
				}
				return kerberos.Q();
			}
			catch (Exception ex4)
			{
				// Every failure in the block, including the errors thrown above, reaches the
				// caller wrapped again in FuP.
				throw new FuP(ex4);
			}
		}

		private void SetTgsKdc(string hostAndPort)
		{
			string[] parts = FeQ.Y(hostAndPort, ":");
			string host = null;
			int port = 0;
			// "hostB:750" uses port 750, while a bare host takes its port from settings.l. A port
			// of zero or less becomes 88.
			if (parts.Length == 2)
			{
				host = parts[0].Trim();
				port = hP.iD(parts[1].Trim(), 88);
			}
			else
			{
				host = hostAndPort;
				port = settings.l();
			}
			if (port <= 0)
			{
				port = 88;
			}
			kerberos.r("TGSKDCHost=" + host);
			kerberos.r("TGSKDCPort=" + port);
		}

		private void SetKdc(string hostAndPort)
		{
			// Parsed the same way as in SetTgsKdc, but a bare host takes its port from settings.Q,
			// and the result goes to kerberos.B and kerberos.l.
			string[] parts = FeQ.Y(hostAndPort, ":");
			string host = null;
			int port = 0;
			if (parts.Length == 2)
			{
				host = parts[0].Trim();
				port = hP.iD(parts[1].Trim(), 88);
			}
			else
			{
				host = hostAndPort;
				port = settings.Q();
			}
			if (port <= 0)
			{
				port = 88;
			}
			kerberos.B(host);
			kerberos.l(port);
		}

		private static string BuildChecksumSetting()
		{
			Feh builder = new Feh();
			// The 24-byte buffer gets 16 at offset 0 and 50 at offset 20, each written over 4
			// bytes with the rest left zero. It then passes through FuF.I into the GSSChecksum
			// setting.
			byte[] checksum = new byte[24];
			Fuh.P(16L, checksum, 0, 4);
			Fuh.P(50L, checksum, 20, 4);
			builder.fs("GSSChecksum").fs("=").fs(Encoding.UTF8.GetString(FuF.I(checksum, false)));
			string result = builder.ToString();
			return result;
		}

		private void Log(string message, int level)
		{
			// Messages are dropped until G has supplied a log source.
			if (logger != null)
			{
				logger.B(message, level);
			}
		}
	}
}
