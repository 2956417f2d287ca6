using System;
using Microsoft.Win32;
using System.Net.Sockets;
using HG = rcp240Y.Cbm;
using Cbm = rcp240Y.Cbm;
namespace rcp240Y{
	/// <summary>
	/// Holds the state of one connection; connected becomes true only when every step of d has
	/// succeeded.
	/// </summary>
	internal sealed class CXb : CXe, CXa{
		/// <summary>
		/// Starts as the version given to the constructor; Startup replaces it with the version the
		/// server accepted.
		/// </summary>
		private byte protocolVersion;
		private CXd settings;
		private mV properties;
		private CyV transport;
        /// <summary>
        /// Created in d, before any request is sent; every request path draws its stream id from
        /// this pool.
        /// </summary>
        private CXH streamIds;
		private aH logger;
		private CXJ state;
		private bool connected;
		private string identifier;
		/// <summary>
		/// Maps a request's stream id, as a string, to the reader waiting for its response; created
		/// in ConfigureTransport and handed to the transport.
		/// </summary>
		private CXz pendingResponses;
		/// <summary>
		/// Reused by every request: SendRequest clears it before reading, so CheckError only sees
		/// the warnings of the latest response.
		/// </summary>
		private KJV<string> warnings = new KJV<string>();
		public CXb(aH log, byte version, string id){
			protocolVersion = version;
			state = new CXJ();
			identifier = id;
			connected = false;
			logger = log;
		}
		public void M(CXd connectionSettings){
			settings = connectionSettings;
		}
		public void I(mV connectionProperties){
			properties = connectionProperties;
		}
		/// <summary>
		/// The handshake order matters: transport setup, then startup, then authentication only if
		/// the server asked for it, then events, then database selection; any error response aborts
		/// through CheckError.
		/// </summary>
		public void d(){
			ConfigureTransport();
			streamIds = new CXH();
            Ciz response = Startup();
            CheckError(response);
			// A CXK reply means the server wants credentials; its T() value is handed to
			// Authenticate.
			if(response is CXK){
				response = Authenticate(((CXK)response).T());
				CheckError(response);
			}
			// Events are registered only when settings.B is set and the handshake ended in a CsX
			// or CXF reply.
			if(settings.B && (response is CsX || response is CXF)){
				response = RegisterEvents();
				CheckError(response);
			}
            new COJ(this).j();
			// An empty database name skips the USE statement; otherwise the result's n() value is
			// kept in state.e.
			if(!HG.WU(settings.C)){
                response = SendQuery("USE "+settings.C,null,null);
                CheckError(response);
				state.e = ((Csq)response).n();
			}
			response.q();
			connected = true;
		}
		/// <summary>
		/// Closes the transport only when it reports open, but always clears the connected flag.
		/// </summary>
		public void E(){
			if(transport.F()){
				transport.L();
			}
			connected = false;
		}
		public bool G(){
			return connected;
		}
        /// <summary>
        /// Runs a query from its first page, since no paging state is passed.
        /// </summary>
        public Csq G(string query,Csi parameters){
			Csq result = q(query,null,parameters);
			return result;
		}
        /// <summary>
        /// Sends a Csm request at the configured consistency level; the stream id is released
        /// before CheckError so an error reply still returns it to the pool.
        /// </summary>
        public Csq E(string query){
			Csm request = new Csm(protocolVersion,NextStreamId(),a().j,query);
            Ciz response = SendRequest(request);
            ReleaseStreamId(response.E().Y());
            CheckError(response);
            Csq result;
			if(response is Csq){
				result = (Csq)response;
			}else{
				mf(0,"Unknown response.");
				throw CXs.X("prepare","Unknown response.");
			}
			return result;
		}
		/// <summary>
		/// Same flow as E(string) but sends a Cqu built from a statement and its values; any reply
		/// other than Csq is logged and thrown.
		/// </summary>
		public Csq C(Cqz statement,GCX values){
			Cqu request = new Cqu(protocolVersion,NextStreamId(),a().j,statement,values);
            Ciz response = SendRequest(request);
            ReleaseStreamId(response.E().Y());
            CheckError(response);
            Csq result;
			if(response is Csq){
				result = (Csq)response;
			}else{
				mf(0,"Unknown response.");
				throw CXs.X("prepare","Unknown response.");
			}
			return result;
		}
		/// <summary>
		/// Unlike a(string), this checks for an error reply and requires a Csq result.
		/// </summary>
		public Csq q(string query,byte[] pagingState,Csi parameters){
			Ciz response = SendQuery(query,pagingState,parameters);
			CheckError(response);
            Csq result;
			if(response is Csq){
				result = (Csq)response;
			}else{
				mf(0,"Unknown response.");
				throw CXs.X("executeQuery","Unknown response.");
			}
			return result;
		}
        /// <summary>
        /// Returns the raw reply without CheckError, so callers must handle CqX themselves.
        /// </summary>
        public Ciz a(string query){
            if(logger != null){
                mf(2,HG.uz("CQL query: [{0}].",new string[]{query}));
            }
            Cst request=new Cst(protocolVersion,NextStreamId(),a().j,query,a().dek,null);
            Ciz response = SendRequest(request);
            ReleaseStreamId(response.E().Y());
            return response;
        }
        /// <summary>
        /// When logging, each query is followed by HG.atv in the logged text; the queries and their
        /// parameter lists go into one CXV batch request.
        /// </summary>
        public Ciz F(KJV<string> queries,KJV<Csi> parameters){
            if(logger != null){
                CbO sb = new CbO();
                CbJ<string> enumerator = queries.P();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string query = enumerator.get_Current();
                        sb.iN(query);
                        sb.iN(HG.atv);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                mf(2, HG.uz("CQL batch queries: [{0}].", new string[] { sb.ToString() }));
            }
            CXV batch = new CXV(protocolVersion, NextStreamId(), a().j, queries, parameters);
            Ciz response = SendRequest(batch);
            ReleaseStreamId(response.E().Y());
            return response;
        }
		public CXd a(){
			return settings;
		}
		public byte S(){
			return protocolVersion;
		}
		/// <summary>
		/// Throws instead of handing out -1 when all 128 ids are in use.
		/// </summary>
		private short NextStreamId(){
			short streamId = -1;
			if(streamIds.Ns()){
				throw CXs.X("executeQuery","The stream Id reached the maximum value.");
			}
			streamId = streamIds.NJ();
			return streamId;
		}
		private void ReleaseStreamId(short streamId){
			streamIds.yo(streamId);
		}
		/// <summary>
		/// Applies SSH, proxy and SSL settings to a new transport, then registers the reader map;
		/// needs settings set by M first.
		/// </summary>
		private void ConfigureTransport(){
			transport = new CyV(settings.a,settings.R);
			if(settings.U){
				transport.L(true);
				transport.q(settings.MN);
				transport.X(settings.des);
				transport.I(settings.Ma);
				// A password is given to the tunnel when the SSH auth mode is empty or "Password".
				if(HG.WU(settings.Mq) || HG.FG("Password",settings.Mq)){
					transport.S(settings.MC);
				}
				transport.V(settings.MY);
				// Verbosity 5 or higher turns on SSH packet logging.
				if(settings.O >= 5){
					transport.O("LogSSHPackets=true");
				}
				// A client certificate is used only when one is named and the auth mode is
				// PUBLIC_KEY.
				if(!HG.WU(settings.Mt) && HG.FG("PUBLIC_KEY",settings.Mq)){
					transport.O(settings.det,settings.Mt,settings.Mo,settings.MW);
				}
				if(!HG.WU(settings.Mq)){
					transport.W(settings.Mq);
				}
			}
			if(properties != null){
				transport.F(properties);
			}
			// Proxy settings apply only when a firewall server is named; the type maps none to 0,
			// tunnel to 1, socks4 to 2, socks5 to 3, and any other value leaves FX unset.
			if(!HG.WU(settings.o)){
				transport.Fc(settings.o);
				transport.FA(settings.s);
				if(!HG.WU(settings.dei)){
					transport.Fp(settings.dei);
					transport.Fq(settings.dej);
				}
                string firewallType = settings.b;
				if(Cbm.O(firewallType,"none")){
					transport.FX(0);
				}
				else if(Cbm.O(firewallType,"tunnel")){
					transport.FX(1);
				}else if(Cbm.O(firewallType,"socks4")){
					transport.FX(2);
				}else if(Cbm.O(firewallType,"socks5")){
					transport.FX(3);
				}
			}
			if(!settings.U){
				transport.O("ReduceMemoryAllocation=true");
			}
			// With SSL on, a client certificate is loaded only if a path is given, and the mode
			// passed is "IMPLICIT"; otherwise "NONE".
			if(settings.c){
				if(!HG.WU(settings.f)){
					transport.q(settings.del,settings.f,settings.S,settings.J);
				}
				transport.R(settings.z);
				transport.FL("IMPLICIT");
			}else{
				transport.FL("NONE");
			}
			transport.z(identifier);
			transport.M(logger);
			transport.u(settings.y);
			pendingResponses = new CXz();
			transport.Fg(pendingResponses);
		}
		/// <summary>
		/// Opens the transport if needed and sends the startup request, retrying once with another
		/// version when the server asks for it.
		/// </summary>
		private Ciz Startup(){
			byte version;
			if(!transport.F()){
				transport.FD(true);
				// With SSH, X is called, and q as well when SSL is also on.
				if(settings.U && settings.c){
					transport.X();
					transport.q();
				}else if(settings.U && !settings.c){
					transport.X();
				}
				if(!transport.F()){
					throw CXs.X("open","The connection is not open.");
				}
			}
			version = protocolVersion;
            CyC request = new CyC(version, NextStreamId());
            Ciz response = SendRequest(request);
            ReleaseStreamId(response.E().Y());
            // On an error reply with code 10, the transport is closed and the request is resent
            // with the version from the reply header; SendRequest sees the closed transport and
            // reopens it.
            if(response is CqX){
				int errorCode = ((CqX)response).P();
				if(errorCode == 10){
					transport.L();
					version = response.E().q();
                    request = new CyC(version, NextStreamId());
                    response = SendRequest(request);
                    ReleaseStreamId(response.E().Y());
                }
            }
			CheckError(response);
            Ciz result;
			// The version is adopted only on a CsX or CXK reply, for example 4 rejected, 3 offered
			// in the header, retry succeeds, and protocolVersion becomes 3.
			if(response is CsX || response is CXK){
				protocolVersion = version;
				result = response;
			}else{
				throw CXs.X("startup","Unknown response.");
			}
			return result;
		}
		/// <summary>
		/// Only a CsX reply counts as success; an error reply is thrown with its message.
		/// </summary>
		private Ciz RegisterEvents(){
            CsO request = new CsO(protocolVersion, NextStreamId());
            Ciz response = SendRequest(request);
            ReleaseStreamId(response.E().Y());
            if (response is CqX)
            {
				throw CXs.X("registerEvents","The CQL error message is '{0}'.",((CqX)response).k());
			}
			Ciz result;
			if(response is CsX){
				result = response;
			}else{
				throw CXs.X("registerEvents","Unknown response.");
			}
			return result;
		}
        /// <summary>
        /// Chooses the credential exchange from settings.MG and accepts only a CXF reply as
        /// success.
        /// </summary>
        private Ciz Authenticate(string authenticator)
        {
            Ciz response = null;
            CXC authRequest = null;
            // basic and dse both send the user and password as one CXw token.
            if (HG.FG(settings.MG, "basic") || HG.FG(settings.MG, "dse"))
            {
                CXw tokenBuilder = new CXw();
                byte[] tokenBytes = tokenBuilder.yo(new string[] { settings.k, settings.p });
                authRequest = new CXC(protocolVersion, tokenBytes, NextStreamId());
                response = SendRequest(authRequest);
            }
            else if (HG.FG(settings.MG, "kerberos"))
            {
                Cue sspiClient = new Cue(properties);
                sspiClient.tw(false);
                CXl challenge = null;
                // Each round sends the SSPI client's current token; a CXl challenge is fed back
                // and another round follows until ts() reports true. Any other reply ends the
                // loop.
                while(true)
                {
                    response = SendRequest(new CXC(protocolVersion, sspiClient.tZ(), NextStreamId()));
                    if (response is CXl)
                    {
                        challenge = (CXl)response;
                        sspiClient.tl(challenge.W());
                        if (!sspiClient.ts())
                        {
                            continue;
                        }
                    }
                    break;
                }
            }
            else if (HG.FG(settings.MG, "ldap"))
            {
                // Binds with the default LDAP user, searches under SearchBase with the filter plus
                // user name, binds as the found result with the user's password, then sends the
                // same token as basic.
                CsN ldapClient = new CsN(settings);
                ldapClient.I(settings.MD, settings.Mu);
                string sResults = ldapClient.P(settings.Mr, settings.MV + settings.k);
                ldapClient.I(sResults, settings.p);
                CXw tokenBuilder = new CXw();
                byte[] tokenBytes = tokenBuilder.yo(new string[] { settings.k, settings.p });
                authRequest = new CXC(protocolVersion, tokenBytes, NextStreamId());
                response = SendRequest(authRequest);
            }
            // Only the stream id of the final reply is released here.
            ReleaseStreamId(response.E().Y());
            if (response is CqX)
            {
                throw CXs.X("registerEvents", "The CQL error message is '{0}'.", ((CqX)response).k());
            }
            Ciz result;
            if (response is CXF)
            {
                result = response;
            }
            else
            {
                throw CXs.X("login", "Unknown response.");
            }
            return result;
        }
		/// <summary>
		/// Logs only when no paging state is given, so later pages of the same query are not logged
		/// again; page size comes from settings.
		/// </summary>
		private Ciz SendQuery(string query,byte[] pagingState,Csi parameters){
			if(pagingState == null && logger != null){
                mf(2,HG.uz("CQL query: [{0}].",new string[]{query}));
			}
            Cst request = new Cst(protocolVersion,NextStreamId(),a().j,query,a().dek,pagingState);
            // Parameters are bound only when the set reports at least one entry.
            if(parameters != null && parameters.E()>0){
				request.X(parameters.X(),parameters.W(),parameters.O());
			}
            Ciz response = SendRequest(request);
            ReleaseStreamId(response.E().Y());
			return response;
		}
		/// <summary>
		/// Reopens a closed transport (and the SSH tunnel when used), serializes the request, and
		/// blocks on COq.M until its reply is read.
		/// </summary>
		private Ciz SendRequest(CXG request){
			CiJ buffer;
			byte[] packet;
			COl reader;
			if(!transport.F()){
				transport.FD(true);
				if(settings.U){
					transport.X();
				}
				if(!transport.F()){
					throw CXs.X("sendRequest","The connection is not open.");
				}
			}
			buffer = new CiJ();
			request.yU(buffer);
			packet = request.P(buffer);
			reader = new COl(settings.y,this);
			// The reader is registered under the request's id before the packet is written, and
			// removed after reading.
			pendingResponses.X(request.P()+"",reader);
			transport.FF(packet);
			// Warnings gathered while reading are logged at level 1 and kept for CheckError.
			warnings.Clear();
            Ciz response = COq.M(reader,warnings);
			CbJ<string> enumerator=warnings.P();
			try{
				while(enumerator.MoveNext()){
					string warning = enumerator.get_Current();
					mf(1,warning);
				}
			}finally{
				if(enumerator != null){
					((IDisposable)enumerator).Dispose();
				}
			}
			pendingResponses.X(request.P()+"");
			return response;
		}
		/// <summary>
		/// Throws on a CqX reply and does nothing for any other reply. Warnings are appended after
		/// the message, for example message "X" with warnings "a" and "b" gives "X. a;b".
		/// </summary>
		private void CheckError(Ciz response){
			if(response is CqX){
				if(logger != null){
					mf(0,CXs.W("The CQL error message is '{0}'.",((CqX)response).k()));
				}
				CbO details = new CbO();
				CbJ<string> enumerator=warnings.P();
				try{
					while(enumerator.MoveNext()){
						string warning=enumerator.get_Current();
						if(details.W()>0){
							details.iN(";");
						}
						details.iN(warning);
					}
				}finally{
					if(enumerator != null){
						((IDisposable)enumerator).Dispose();
					}
				}
				if(details.W()>0){
					string format = "{0}. {1}";
					string message=HG.uz(format,new string[]{((CqX)response).k(),details.ToString()});
					throw CXs.X("checkError","The CQL error message is '{0}'.",message);
				}
				throw CXs.X("checkError","The CQL error message is '{0}'.",((CqX)response).k());
			}
		}
		/// <summary>
		/// Does nothing without a logger; callers use level 0 for errors, 1 for warnings and 2 for
		/// query text.
		/// </summary>
		public void mf(int level,string message){
			if(logger != null){
				logger.m(level,bd.cE,message);
			}
		}
		public bool Nc(){
			return transport.F();
		}
	}
	/// <summary>
	/// Holds the value taken from the USE result in d.
	/// </summary>
	internal sealed class CXJ{
        public string e = null;
	}
	/// <summary>
	/// A locked pool of the stream ids 0 to 127.
	/// </summary>
	internal sealed class CXH{
		private KJV<short> freeIds;
		private object sync = new object();
		public CXH(){
			freeIds = new KJV<short>();
			for(short id=0;id<=127;id++){
				freeIds.Add(id);
			}
		}
        public short NJ()
        {
            lock(sync){
				if(freeIds.mB() > 0){
					// Takes the front id, and yo puts released ids back at the front, so the last
					// released id is reused first. A fresh pool gives 0, then 1; releasing 0 makes
					// the next call return 0 again.
					short id = freeIds.fQ(0);
					freeIds.k(0);
					return id;
				}
				return -1;
			}
		}
		public bool Ns(){
			lock(sync){
				return freeIds.mB() == 0;
			}
		}
        public void yo(short streamId)
        {
            lock(sync)
            {
				freeIds.a(0,streamId);
			}
		}
	}
	internal abstract class CXR{
		public abstract byte[] yo(object credentials);
		protected CXR(){
		}
	}
	/// <summary>
	/// Expects a two-element string array of user and password and writes iZ(0) before each part; a
	/// null part is left out and its marker is still written.
	/// </summary>
	internal sealed class CXw:CXR{
		public override byte[] yo(object credentials){
			string user=((string[])credentials)[0];
			string password=((string[])credentials)[1];
			CiJ buffer=new CiJ();
			buffer.iZ(0);
			if(user != null){
				buffer.ml(user,COq.C);
			}
			buffer.iZ(0);
			if(password != null){
				buffer.ml(password,COq.C);
			}
            byte[] token=buffer.NN();
			return token;
		}
		public CXw(){
		}
	}
	/// <summary>
	/// Flat connection settings read once from the property bag; fields with initializers keep
	/// those values unless W overwrites them.
	/// </summary>
	internal class CXd{
		public byte x;
		public string a;
		public int R;
		public string C;
		public string Y;
		public int O;
		public string t;
		public string o;
		public int s;
		public string dei;
		public string dej;
		public int del;
		public string f;
		public string S;
		public string J;
		public string z;
		public string MH;
		public string MM;
		public string ML;
		public string MI;
		public string MG;
		public string Mr;
		public string MD;
		public string Mu;
		public string ME;
		public int deo;
		public string MV;
		public int dep;
		public int deq;
		public int der;
		public bool U;
		public string Mq;
		public string MN;
		public int des;
		public string Ma;
		public string MC;
		public string MY;
		public int det;
		public string Mt;
		public string Mo;
		public string MW;
		public bool deu;
		public bool dev;
		public bool dew;
		public bool dex;
		public string b = "";
		public string k = "";
		public string p = "";
		public bool B = false;
		public int dek = 5000;
		public bool P = false;
		public bool dem = false;
		/// <summary>
		/// Default 1 matches the fallback of ParseConsistencyLevel.
		/// </summary>
		public short j = 1;
		public bool den = true;
		public string Mx = ".";
		public string Mb = "Raw";
		public bool c = false;				public CXP X;
		public int y;
		public static readonly string H="VarintToString";
		public static readonly string M="NullToUnSet";
		public static readonly string L="ALLOWFILTERING";
		public static readonly string I="CaseSensitivity";
		private static readonly string VersionKey="version";
		private static readonly string ConsistencyLevelKey="consistencylevel";
		public static readonly string D="usejsonformat";
		public static readonly string u="supportcolumnalias";
		public static readonly string deg="QueryPassthrough";
		public static readonly string V="SupportEnhancedSql";
		public static readonly string deh="AggregationsSupported";
		public static readonly string N="DataModel";
        private CXd(){
		}
		/// <summary>
		/// Copies each property into a field, with fallbacks such as Verbosity 1, FirewallPort -1,
		/// version 4, PageSize 5000, LDAPPort 389, defaultcolumnsize 2000, Timeout 30 and SSHPort
		/// 22.
		/// </summary>
		internal static CXd W(mV properties,string server,int port){
			CXd result=new CXd();
			result.a = server;
			result.R = port;

			result.k = properties.wp("user");
			result.p = properties.wp("password");
			result.C = properties.wp("database");
			result.Y = properties.wp("Logfile");
			result.O = HG.Fn(properties.wp("Verbosity"),1);
			result.t = properties.wp("maxlogfilesize");
			result.o = properties.wp("FirewallServer");
			result.s = HG.Fn(properties.wp("FirewallPort"),-1);
			result.dei = properties.wp("FirewallUser");
			result.dej = properties.wp("FirewallPassword");
			result.b = properties.wp("FirewallType");
			result.x = HG.FV(properties.wp(VersionKey),4);

			result.dek = HG.Fn(properties.wp("PageSize"),5000);
			result.f = HG.Fs(properties.wp("SSLClientCert"),"");
			result.S = HG.Fs(properties.wp("SSLClientCertPassword"),"");
			result.J = HG.Fs(properties.wp("SSLClientCertSubject"),"");
			string certType=HG.Fs(properties.wp("SSLClientCertType"),"");
			result.del = GetCertStoreType(certType);
			result.z = HG.Fs(properties.wp("SSLServerCert"),"");

			result.P = HG.Ft(properties.wp(I),false);
			result.dem = HG.Ft(properties.wp(L),false);
			result.den = HG.Ft(properties.wp(D),true);
			string consistency=HG.Fs(properties.wp(ConsistencyLevelKey),"");
			result.MH = HG.Fs(properties.wp("KerberosKDC"),"");
			result.MM = HG.Fs(properties.wp("KerberosRealm"),"");
			result.ML = HG.Fs(properties.wp("kerberosspn"), "");
			result.MI = HG.Fs(properties.wp("kerberoskeytabfile"), "");
			// The auth mode falls back to "BASIC", which Authenticate compares against "basic".
			result.MG = HG.Fs(properties.wp(""), "BASIC");
			result.Mr = HG.Fs(properties.wp("SearchBase"), "");
			result.MD = HG.Fs(properties.wp("DefaultLDAPUser"), "");
			result.Mu = HG.Fs(properties.wp("LDAPPassword"), "");
			result.ME = HG.Fs(properties.wp("LDAPServer"), "");
			result.deo = HG.Fn(properties.wp("LDAPPort"), 389);
			result.MV = HG.Fs(properties.wp("SearchFilter"), "");
			result.j = ParseConsistencyLevel(consistency);
			result.deu = HG.Ft(properties.wp(M),false);
			result.dev = HG.Ft(properties.wp(H),false);
			result.dex = HG.Ft(properties.wp(deg),false);
			result.c = HG.Ft(properties.wp("UseSSL"),false);
			result.dew = HG.Ft(properties.wp(deh),true);
			result.dep = HG.Fn(properties.wp("defaultcolumnsize"),2000);
			// Only elements 1 and 2 of the returned limits are kept.
			int[]limits=KVt.q(properties,7,(string)null,(string)null,false);
			result.deq = limits[1];
			result.der = limits[2];
			result.X = (CXP)2;
			// If reading Timeout throws, the exception is swallowed and y stays at the int default
			// of 0.
			try{
				result.y = HG.Fn(properties.wp("Timeout"),30);
			}catch (System.Exception){
			}
			result.Mb = HG.Fs(properties.wp(N), "Raw");

			result.U = HG.Ft(properties.wp("UseSSH"), false);
			result.Mq = properties.wp("SSHAuthMode");
			result.Ma = properties.wp("SSHUser");
			result.MC = properties.wp("SSHPassword");
			result.MN = properties.wp("SSHServer");
			result.des = HG.Fn(properties.wp("SSHPort"),22);
			result.MY = properties.wp("SSHServerFingerPrint");
			result.Mt = properties.wp("SSHClientCert");
			result.det = HG.VU(properties.wp("SSHClientCertType"));
			result.MW = properties.wp("SSHClientCertSubject");
			result.Mo = properties.wp("SSHClientCertPassword");
			return result;
		}
		/// <summary>
		/// An empty certificate type gives store type 2; any other value is converted by HG.VU.
		/// </summary>
		private static int GetCertStoreType(string certType){
			int storeType;
			if(HG.WU(certType)){
				storeType = 2;
			}else{
				storeType = HG.VU(certType);
			}
			return storeType;
		}
		/// <summary>
		/// Names map to numbers, for example QUORUM to 4, LOCAL_ONE to 10 and ANY to 0; an empty or
		/// unknown name gives 1, the same as ONE.
		/// </summary>
		private static short ParseConsistencyLevel(string level){
			short e = 1;
			if(!HG.WU(level)){
				if(Cbm.O(level,"ONE")){
					e=1;
				}else if(Cbm.O(level, "TWO")){
                    e = 2;
                }
				else if(Cbm.O(level,"THREE")){
					e=3;
				}else if(Cbm.O(level,"QUORUM")){
					e=4;
				}else if(Cbm.O(level,"ALL")){
					e=5;
				}else if(Cbm.O(level,"LOCAL_QUORUM")){
					e=6;
				}else if(Cbm.O(level,"EACH_QUORUM")){
					e=7;
				}else if(Cbm.O(level,"SERIAL")){
					e=8;
				}else if(Cbm.O(level,"LOCAL_SERIAL")){
					e=9;
				}else if(Cbm.O(level,"LOCAL_ONE")){
					e=10;
				}else if(Cbm.O(level,"ANY")){
					e=0;
				}
			}
			return e;
		}
	}}
