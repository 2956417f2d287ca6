/*
 * Fronts one jXC client, at first a jXb built from the host and port given to the constructor, and
 * forwards most calls to it through the interface. G(true) replaces that client with a fresh jXV
 * given the stored host and port. Anything configured on the previous client is dropped, so
 * G(true) belongs before any other setup. Methods that need jXV-only members check the runtime
 * type and do nothing on any other client, and AP likewise only reaches a jXb.
 */
namespace esp220t
{
		internal class jpZ
		{
			private jXC client;

			private string host;

			private int port;

			public jpZ(string hostName, int portNumber)
			{
				this.host = hostName;
				this.port = portNumber;
				this.client = new jXb(hostName, portNumber);
			}

			public void c()
			{
				// Passes this fixed option string through vW and discards the return value.
				this.client.vW("LogSSLPackets=true");
			}

			public void G(bool value)
			{
				// G(false) keeps the current client.
				if (!value)
				{
					return;
				}
				this.client = new jXV();
				this.client.vz(this.host);
				this.client.jg(this.port);
			}

			public void Y(string value)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).c(value);
			}

			public void i(int value)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).N(value);
			}

			public void c(string value)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).P(value);
			}

			public void P(string value)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).a(value);
			}

			public void N(string value)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).d(value);
			}

			public string V(string value)
			{
				return this.client.vW(value);
			}

			public void a(int certStoreType, string certStore, string password, string subject)
			{
				this.client.yx(certStoreType, certStore, password, subject);
			}

			public void G(int certStoreType, string certStore, string password, string subject)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).t(certStoreType, certStore, password, subject);
			}

			public void H(string value)
			{
				if (!(this.client is jXV))
				{
					return;
				}
				((jXV)this.client).X(value);
			}

			public void w(string value)
			{
				this.client.vu(value);
			}

			public void S(Ej logger)
			{
				this.client.ve(logger);
			}

			public void O(string value)
			{
				this.client.vq(value);
			}

			public void X(jpw handler)
			{
				this.client.vA(handler);
			}

			public void t(jpL handler)
			{
				this.client.vA(handler);
			}

			public void r(byte[] data)
			{
				this.client.vf(data);
			}

			public void B(string value)
			{
				this.client.vT(value);
			}

			public void m(string value)
			{
				this.client.vo(value);
			}

			public void Z(int value)
			{
				this.client.vv(value);
			}

			public void AG(string value)
			{
				this.client.vj(value);
			}

			public void AY(string value)
			{
				this.client.vD(value);
			}

			public void Ai(int value)
			{
				this.client.vp(value);
			}

			public bool i()
			{
				return this.client.jW();
			}

			public void Ac(bool value)
			{
				this.client.vR(value);
			}

			public void G()
			{
				this.client.jM();
			}

			public void B()
			{
				this.client.jq();
			}

			public void l()
			{
				this.client.js();
			}

			/// <summary>
			/// After G(true) the client is no longer a jXb, so the listener is ignored.
			/// </summary>
			public void AP(bH listener)
			{
				if (!(this.client is jXb))
				{
					return;
				}
				((jXb)this.client).r(listener);
			}
		}
}
