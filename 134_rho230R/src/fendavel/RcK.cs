using System;
using System.Data.SqlTypes;

using fendavel;

namespace fendavel
{
	/// <summary>
	/// Represents a connection to a ApacheHBase database.
	/// </summary>
	internal class Rcc : RcJ, Rcq, RcY, kt, System.IDisposable

	{
		private DM dataManager;

	/// <summary>
	/// Initializes a new instance.
	/// </summary>
		public Rcc()
		  :
		  this(null)
		{}

		/// <summary>
		/// Initializes a new instance with the specified DataManagerBase instance.
		/// </summary>
		/// <param name="value">An instance of DataManagerBase.</param>
		public Rcc(DM value)
		   : this(value, null)
		{ }

		/// <summary>
		/// Initializes a new instance with the specified DataManagerBase instance and sender object.
		/// </summary>
		/// <param name="value">An instance of DataManagerBase.</param>
		/// <param name="sender">The sender.</param>
		public Rcc(DM value, Object sender)
		{
			// M is cleared before anything else so that, if building MUW throws MhD (which is
			// swallowed below), Dispose finds null and does nothing.
			this.M = null;
			dataManager = null;
			this.dataManager = value;
			try
			{
				// When no sender is given, the connection itself is passed on as the sender of its
				// events.
				this.M = new MUW(this, ((sender == null) ? (object)this : sender));
				// These are the starting defaults: empty strings, zeros and false, region
				// "us-east-1" and a cache size of 60, which eL documents as megabytes.
				this.M.H((string)"");
				this.M.e((int)0);
				this.M.C((string)"");
				this.M.Y((int)0);
				this.M.HE((int)0);
				((Ekt)this.M).a((string)"");
				this.M.l((bool)false);
				this.M.Pw((string)"us-east-1");
				this.M.PD((string)"");
				this.M.WX((int)0);
				this.M.Ky((int)60);
			}
			catch (MhD)
			{
			}
		}

		/// <summary>
		/// Releases the resources used by the Rcc.
		/// </summary>
		public void Dispose()
		{
			// Because M is set to null after disposal, a second call to Dispose does nothing.
			if (this.M != null)
			{
				this.M.Dispose();
				this.M = null;
			}
		}
		/// <summary>
		/// Sets the connection string of the service.
		/// </summary>
		/// <param name="value">The connection (parameter) string used to connect to the service.</param>
		public void e(string value)
		{
			// Every setter wraps MhD in Gfo, so callers see a single exception type; any other
			// exception passes through unchanged.
			try
			{
				this.M.C(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The type of proxy to connect to.
		/// </summary>
		/// <param name="value">The proxy type used to connect.</param>
		public void f(int value)
		{
			try
			{
				// Proxy settings go to the object returned by GD(), while the HTTP authentication
				// settings further down go to eo().
				this.M.GD().U(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The type of proxy to connect to as a string. Valid values are: NONE, TUNNEL, SOCKS4, SOCKS5, SOCKS4A.
		/// </summary>
		/// <param name="value">The proxy type used to connect.</param>
		public void H(string value)
		{
			try
			{
				// A null value is raised as MhD inside the try, so it reaches the caller wrapped
				// in Gfo like any other invalid value.
				if (value == null)
				{
					throw new MhD("The Enum string value can't be null.");
				}
				// ToUpper makes matching case-insensitive, so "socks5" gives 3. The codes are not
				// contiguous: SOCKS4A maps to 10, not 4.
				switch (value.ToUpper())
				{
					case "NONE":
						this.f((int)0);
						break;
					case "TUNNEL":
						this.f((int)1);
						break;
					case "SOCKS4":
						this.f((int)2);
						break;
					case "SOCKS5":
						this.f((int)3);
						break;
					case "SOCKS4A":
						this.f((int)10);
						break;
					default:
						throw new MhD("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The hostname or IP address of the proxy to connect to.
		/// </summary>
		/// <param name="value">The host name or IP address of the proxy.</param>
		public void q(string value)
		{
			try
			{
				this.M.GD().D(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The password used to authenticate to the proxy.
		/// </summary>
		/// <param name="value">The password of the user connecting via the proxy.</param>
		public void k(string value)
		{
			try
			{
				this.M.GD().H(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The the TCP port the proxy is running on. By default 80 is used for HTTP and 1080 for SOCKS. Please note that this does not set the port to use for a connection to the advanced data source, that is set with Port.
		/// </summary>
		/// <param name="value">The port of the proxy.</param>
		public void G(int value)
		{
			try
			{
				this.M.GD().s(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The username used to authenticate with the proxy.
		/// </summary>
		/// <param name="value">The username of the user connecting via the proxy.</param>
		public void x(string value)
		{
			try
			{
				this.M.GD().x(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Gets the private key represented as a byte array.
		/// </summary>
		/// <returns>The private key represented as a byte array.</returns>
		public byte[] p()
		{
			// Unlike the setters, this getter does not wrap MhD, so an MhD thrown by T reaches the
			// caller as MhD.
			byte[] result = this.M.T();
			return result;
		}
		/// <summary>
		/// Sets the private key represented as a byte array.
		/// </summary>
		/// <param name="value">The private key represented as a byte array.</param>
		public void U(byte[] value)
		{
			try
			{
				this.M.k(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		public void v(bool value)
		{
			try
			{
				this.M.l(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The type of HTTP authentication that should be performed.
		/// </summary>
		/// <param name="value">The authentication type.</param>
		public void Y(int value)
		{
			try
			{
				this.M.eo().D(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The type of HTTP authentication that should be performed as a string. Valid values are:BASIC, DIGEST, NTLM, NEGOTIATE, PROPRIETARY, NONE.
		/// </summary>
		/// <param name="value">The authentication type as a string.</param>
		public void w(string value)
		{
			try
			{
				if (value == null)
				{
					throw new MhD("The Enum string value can't be null.");
				}
				// The codes follow the case order here, not the order in the summary: PROPRIETARY
				// is 2, NONE is 3, NTLM is 4.
				switch (value.ToUpper())
				{
					case "BASIC":
						this.Y((int)0);
						break;
					case "DIGEST":
						this.Y((int)1);
						break;
					case "PROPRIETARY":
						this.Y((int)2);
						break;
					case "NONE":
						this.Y((int)3);
						break;
					case "NTLM":
						this.Y((int)4);
						break;
					case "NEGOTIATE":
						this.Y((int)5);
						break;
					default:
						throw new MhD("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		public void z(bool value)
		{
			try
			{
				this.M.eo().i(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The realm in which the authentication credentials are valid. This property is used to specify the authentication realm for Digest, Proprietary, and NTLM authentication.
		/// </summary>
		/// <param name="value">The authentication realm.</param>
		public void eM(string value)
		{
			try
			{
				this.M.eo().s(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The TCP port the Proxy is running on.
		/// </summary>
		/// <param name="value">The port.</param>
		public void ee(int value)
		{
			try
			{
				this.M.eo().U(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// The username used to authenticate to the proxy.
		/// </summary>
		/// <param name="value">The UserName of the user connecting via the proxy.</param>
		public void ef(string value)
		{
			try
			{
				this.M.eo().x(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Sets the mode.
		/// </summary>
		/// <param name="value">The mode.</param>
		public void eH(int value)
		{
			try
			{
				this.M.eo().R(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Sets the mode as a string. Valid values are: AUTOMATIC, ALWAYS, NEVER, TUNNEL.
		/// </summary>
		/// <param name="value">The mode as a string.</param>
		public void eb(string value)
		{
			try
			{
				if (value == null)
				{
					throw new MhD("The Enum string value can't be null.");
				}
				// The match is case-insensitive. TUNNEL here is a mode code, 3, and is separate
				// from the TUNNEL proxy type handled in H.
				switch (value.ToUpper())
				{
					case "AUTOMATIC":
						this.eH((int)0);
						break;
					case "ALWAYS":
						this.eH((int)1);
						break;
					case "NEVER":
						this.eH((int)2);
						break;
					case "TUNNEL":
						this.eH((int)3);
						break;
					default:
						throw new MhD("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Sets the Thumbprint of client certificate.
		/// </summary>
		/// <param name="value">The certificate thumbprint.</param>
		public void eq(string value)
		{
			try
			{
				this.M.eo().w(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the region.
		/// </summary>
		/// <param name="value">The region name.</param>
		public void eA(string value)
		{
			try
			{
				this.M.Pw(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the storage service type.
		/// </summary>
		/// <param name="value">The storage service type.</param>
		public void eo(int value)
		{
			try
			{
				this.M.HH(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the storage service type as a string.
		/// </summary>
		/// <param name="value">The storage service type as a string.</param>
		public void et(string value)
		{
			try
			{
				if (value == null)
				{
					throw new MhD("The Enum string value can't be null.");
				}
				// Named services take codes 0 to 12; CUSTOM is 255, so a code between 13 and 254
				// cannot be produced from a string.
				switch (value.ToUpper())
				{
					case "AMAZON_S3":
						this.eo((int)0);
						break;
					case "DIGITAL_OCEAN":
						this.eo((int)1);
						break;
					case "GOOGLE_STORAGE":
						this.eo((int)2);
						break;
					case "WASABI":
						this.eo((int)3);
						break;
					case "BACKBLAZE_B2":
						this.eo((int)4);
						break;
					case "HUAWEI":
						this.eo((int)5);
						break;
					case "ALIBABA":
						this.eo((int)6);
						break;
					case "IBM":
						this.eo((int)7);
						break;
					case "ORACLE":
						this.eo((int)8);
						break;
					case "LINODE":
						this.eo((int)9);
						break;
					case "CLOUDFLARE_R2":
						this.eo((int)10);
						break;
					case "SEAGATE_LYVE_CLOUD":
						this.eo((int)11);
						break;
					case "OORT_DSS":
						this.eo((int)12);
						break;
					case "CUSTOM":
						this.eo((int)255);
						break;
					default:
						throw new MhD("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the endpoint.
		/// </summary>
		/// <param name="value">The URL at which to simulates an Amazon service.</param>
		public void eN(string value)
		{
			try
			{
				// This overload and the four-argument U both replace the endpoint through Kc with
				// a fresh EcB.
				this.M.Kc(new EcB(value));
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the service, the region and the endpoint.
		/// </summary>
		/// <param name="storageType">Storage Type.</param>
		/// <param name="serviceName">Service Name.</param>
		/// <param name="regionName">Region Name.</param>
		/// <param name="endPointName">Endpoint Name.</param>
		public void U(int storageType, string serviceName, string regionName, string endPointName)
		{
			try
			{
				this.M.Kc(new EcB(storageType, serviceName, regionName, endPointName));
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies how large the cache can get in MB.
		/// </summary>
		/// <param name="value">The maximum cache size in MB.</param>
		public void eL(int value)
		{
			try
			{
				// The cache size is in megabytes; the constructor's default is 60.
				this.M.Ky(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Retrieves the stream URL for the specified entity (table or view).
		/// </summary>
		/// <param name="value">Entity Name.</param>
		/// <returns>Stream URL for the specified entity.</returns>
		public string eI(string value)
		{
			try
			{
				return (string)this.M.Ku(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the endPoint.
		/// </summary>
		/// <param name="value">The endPoint .</param>
		public void ed(string value)
		{
			try
			{
				this.M.PY(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Gets the endPoint.
		/// </summary>
		/// <returns>endPoint.</returns>
		public string C()
		{
			try
			{
				return (string)this.M.OS();
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}
		/// <summary>
		/// Specifies the sessionToken.
		/// </summary>
		/// <param name="value">The sessionToken .</param>
		public void ek(string value)
		{
			try
			{
				this.M.Pz(value);
			}
			catch(MhD e)
			{
					throw new Gfo(e);
			}
		}


		/// <summary>
		/// Fires the BeforeConnectionConfig event.
		/// </summary>
		public virtual void MS(string paramName, string cfgName, string cfgNode, string cfgValue)
		{
			// All event forwarders below do nothing when no data manager was supplied, so events
			// are dropped rather than failing.
			if(dataManager != null)
			{
				dataManager.uF(paramName,cfgName,cfgNode,cfgValue);
			}
		}

		/// <summary>
		/// Fires the CacheComplete event.
		/// </summary>
		public virtual void h(int recordsAffected)
		{
			if(dataManager != null)
			{
				dataManager.gh(recordsAffected);
			}
		}

		/// <summary>
		/// Fires the DataIndexChanged event.
		/// </summary>
		public virtual void J(int recordNumber, string state)
		{
			if(dataManager != null)
			{
				dataManager.NE(recordNumber,state);
			}
		}

		/// <summary>
		/// Fires the ManyChanged event.
		/// </summary>
		public virtual void XN(int index, int changeType, bool[] changed)
		{
			if(dataManager != null)
			{
				dataManager.Mo(index,changeType,changed);
			}
		}

		/// <summary>
		/// Fires the SetComplete event.
		/// </summary>
		public virtual void hg(string key, string query)
		{
			if(dataManager != null)
			{
				dataManager.No(key,query);
			}
		}

		/// <summary>
		/// Fires the FieldChanged event.
		/// </summary>
		public virtual void XM(int recordNumber, string columnName, string value)
		{
			if(dataManager != null)
			{
				dataManager.MA(recordNumber,columnName,value);
			}
		}

		/// <summary>
		/// Fires the SetKey event.
		/// </summary>
		public virtual void hF(string setKey, string paramName)
		{
			if(dataManager != null)
			{
				dataManager.NA(setKey,paramName);
			}
		}

		/// <summary>
		/// Fires the SSLServerAuthentication event.
		/// </summary>
		public virtual void u(string certEncoded, string certSubject, string certIssuer, long status, string statusString, string thumbprintMD5, string thumbprintSHA1, string thumbprintSHA256, string publicKey, bool hostMatch, bool domainMatch)
		{
			if(dataManager != null)
			{
				dataManager.W(certEncoded,certSubject,certIssuer,status,statusString,thumbprintMD5,thumbprintSHA1,thumbprintSHA256,publicKey,hostMatch,domainMatch);
			}
		}

		/// <summary>
		/// Fires the StatementProgress event.
		/// </summary>
		public virtual void N(int id, string state, string message, long current, string final, string start, string end)
		{
			if(dataManager != null)
			{
				dataManager.M(id,state,message,current,final,start,end);
			}
		}

		/// <summary>
		/// Fires the SetValue event.
		/// </summary>
		public virtual void hJ(string name, string value)
		{
			if(dataManager != null)
			{
				dataManager.NP(name,value);
			}
		}

		/// <summary>
		/// Fires the WriteOperation event.
		/// </summary>
		public virtual void MI(int rowsAffected, long rowScn, long outRowScn, int rc)
		{
			if(dataManager != null)
			{
				dataManager.uJ(rowsAffected,rowScn,outRowScn,rc);
			}
		}

		/// <summary>
		/// Fires the CacheStarting event.
		/// </summary>
		public virtual void W(byte[] rows, string columns, string where, string orderBy, bool[] cancel)
		{
			// The cancel array is passed by reference, so a handler can set an element to signal
			// cancellation back to the caller.
			if(dataManager != null)
			{
				dataManager.P(rows,columns,where,orderBy,cancel);
			}
		}

		/// <summary>
		/// Fires the Error event.
		/// </summary>
		public virtual void F(string message)
		{
			if(dataManager != null)
			{
				dataManager.gE(message);
			}
		}

		/// <summary>
		/// Fires the StreamingProgress event.
		/// </summary>
		public virtual void E(int count)
		{
			if(dataManager != null)
			{
				dataManager.go(count);
			}
		}

		/// <summary>
		/// Fires the UploadProgress event.
		/// </summary>
		public virtual void u(int id, long progress, int transferred, byte[] value)
		{
			if(dataManager != null)
			{
				dataManager.uc(id,progress,transferred,value);
			}
		}
	}

	/// <summary>
	/// Represents a connection to an ApacheHBase database. Obsolete; use Rcc.
	/// </summary>
	[System.Obsolete]
	internal class Rco : Rcc

	{
		///<summary>
		///ApacheHBaseConnection initializer
		///</summary>
		[System.Obsolete]
		public Rco()
		{
		}

		///<summary>
		///ApacheHBaseConnection initializer
		///</summary>
		[System.Obsolete]
		public Rco(DG value) : base((DM)value)
		{
		}
	}
}
