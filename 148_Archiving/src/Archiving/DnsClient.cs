/*
 * Wraps a DnsEngine behind named properties and actions for DNS queries. Getters read values from
 * the engine, and every setter forwards its value to an engine method and turns any EdiException
 * into a ClientException. The *Name members translate between the engine's integer codes and fixed
 * upper-case strings. The per-record accessors index the engine's record collection by position
 * and cast each entry to ResourceRecord. The engine receives this instance at construction, the
 * Notify methods pass events on to an optional IDnsHost, and Dispose releases the engine and
 * clears the field.
 */
using System;
namespace Archiving
{
	/// <summary>Provides components for performing DNS queries. </summary>
	internal class DnsClient : IDnsClient, System.IDisposable
	{
		/// <summary>
		/// The parameterless and one-argument constructors chain to the three-argument one, so host
		/// and owner default to null there.
		/// </summary>
		public DnsClient():this(null)
		{
		}
		
		public DnsClient(IDnsHost host):this(host, null)
		{
		}
		
		/// <summary>
		/// Created in the constructor and set to null by Dispose; every member except Dispose and
		/// the Notify methods dereferences it without a null check.
		/// </summary>
		private DnsEngine engine = null;
		
		/// <summary>
		/// Optional receiver of the Notify callbacks; when it is null those callbacks do nothing.
		/// </summary>
		private IDnsHost host = null;
		
		public DnsClient(IDnsHost host, System.Object owner):base()
		{
			// A null owner falls back to this instance, so the engine is always given a non-null
			// owner.
			if (owner == null)
				owner = this;
			this.host = host;
			// An EdiException from the engine setup is caught and discarded, so construction
			// completes; if the DnsEngine constructor itself throws, engine stays null.
			try
			{
				// The engine receives this client as well as the owner, which gives it a reference
				// to the Notify methods below.
				this.engine = new DnsEngine(this, owner);
				// Starts on transport index 0, which GetTransportName reports as UDP, and sets a
				// timeout of 60 through the same call that SetTimeout uses.
				this.engine.dgp(0);
				this.engine.ddE(60);
			}
			catch (EdiException e)
			{
			}
		}
		
		public void  Dispose()
		{
			// The null check and the reset to null let Dispose run more than once without
			// disposing the engine twice.
			if (engine != null)
			{
				engine.Dispose();
				engine = null;
			}
		}
		
		public virtual int GetRecordCount()
		{
			// The cast selects the DnsEngineBase member: DnsEngine has its own ddu() that returns
			// an indexable record collection for the per-record getters, so these are two
			// different methods.
			return ((DnsEngineBase) engine).ddu();
		}
		
		/// <summary>
		/// No range check happens here; the value goes straight to the engine's M, and only the
		/// exception type is converted.
		/// </summary>
		public virtual void  SetQueryLimit(int v)
		{
			try
			{
				this.engine.M(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetHostName()
		{
			// Goes through DnsEngineBase because DnsEngine's own ddC() returns an int and serves
			// GetRecordTypeIndex instead.
			return ((DnsEngineBase) engine).ddC();
		}
		
		public virtual void  SetHostName(System.String v)
		{
			try
			{
				this.engine.dga(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsRecursive()
		{
			bool result;
			result = ((DnsEngineBase) engine).ddJ();
			return result; 
		}
		
		public virtual System.String GetDomain()
		{
			return this.engine.fL();
		}
		
		public virtual void  SetDomain(System.String v)
		{
			try
			{
				this.engine.dhk(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetTransportIndex()
		{
			return this.engine.ddY();
		}
		
		public virtual System.String GetTransportName()
		{
			int temp_int;
			try
			{
				temp_int = this.GetTransportIndex();
				// Maps indices 0 to 3 to UDP, TCP, TLS and HTTPS; any other index becomes an
				// EdiException that the catch below rewraps, so callers see a ClientException.
				switch (temp_int)
				{
					
					case 0: 
						return "UDP";
					
					case 1: 
						return "TCP";
					
					case 2: 
						return "TLS";
					
					case 3: 
						return "HTTPS";
					
					default: 
						throw new EdiException("The Enum value '" + temp_int + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// No range check happens here; any EdiException the engine raises for the value becomes a
		/// ClientException.
		/// </summary>
		public virtual void  SetTransportIndex(int v)
		{
			try
			{
				this.engine.dgp(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetTransportName(System.String v)
		{
			try
			{
				// Null is rejected explicitly because v.ToUpper() would otherwise throw a
				// NullReferenceException, which the catch would not convert.
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Upper-casing makes the match case-insensitive: for example "tcp" becomes "TCP"
				// and sets index 1.
				switch (v.ToUpper())
				{
					
					case "UDP": 
						SetTransportIndex(0);
						break;
					
					case "TCP": 
						SetTransportIndex(1);
						break;
					
					case "TLS": 
						SetTransportIndex(2);
						break;
					
					case "HTTPS": 
						SetTransportIndex(3);
						break;
					
					default: 
						throw new EdiException("The Enum string value '" + v + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetRecordTypeIndex()
		{
			// Reads DnsEngine's own ddC(), which returns the int code; GetHostName casts to
			// DnsEngineBase to reach the same-named member that returns a string.
			return this.engine.ddC();
		}
		
		public virtual System.String GetRecordTypeName()
		{
			int temp_int;
			try
			{
				temp_int = this.GetRecordTypeIndex();
				// Codes 1 to 21, 28, 33, 35 and 37 match the DNS resource record type numbers (1
				// is A, 28 is AAAA); 100 has no such counterpart, and gaps such as 22 to 27 throw.
				switch (temp_int)
				{
					
					case 1: 
						return "ADDRESS";
					
					case 2: 
						return "NS";
					
					case 3: 
						return "MD";
					
					case 4: 
						return "MF";
					
					case 5: 
						return "CNAME";
					
					case 6: 
						return "SOA";
					
					case 7: 
						return "MAIL_BOX";
					
					case 8: 
						return "MAIL_GROUP";
					
					case 9: 
						return "MR";
					
					case 10: 
						return "NULL";
					
					case 11: 
						return "WKS";
					
					case 12: 
						return "POINTER";
					
					case 13: 
						return "HOST_INFO";
					
					case 14: 
						return "MAIL_INFO";
					
					case 15: 
						return "MX";
					
					case 16: 
						return "TEXT";
					
					case 17: 
						return "RP";
					
					case 18: 
						return "AFSDB";
					
					case 19: 
						return "X25";
					
					case 20: 
						return "ISDN";
					
					case 21: 
						return "RT";
					
					case 28: 
						return "AAAA";
					
					case 33: 
						return "SRV";
					
					case 35: 
						return "NAPTR";
					
					case 37: 
						return "CERT";
					
					case 100: 
						return "REV_LOOKUP";
					
					default: 
						throw new EdiException("The Enum value '" + temp_int + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetRecordTypeIndex(int v)
		{
			try
			{
				this.engine.dgF(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetRecordTypeName(System.String v)
		{
			try
			{
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Example: "aaaa" becomes "AAAA" and calls SetRecordTypeIndex(28), which passes 28
				// to dgF; an unknown name throws before dgF is reached.
				switch (v.ToUpper())
				{
					
					case "ADDRESS": 
						SetRecordTypeIndex(1);
						break;
					
					case "NS": 
						SetRecordTypeIndex(2);
						break;
					
					case "MD": 
						SetRecordTypeIndex(3);
						break;
					
					case "MF": 
						SetRecordTypeIndex(4);
						break;
					
					case "CNAME": 
						SetRecordTypeIndex(5);
						break;
					
					case "SOA": 
						SetRecordTypeIndex(6);
						break;
					
					case "MAIL_BOX": 
						SetRecordTypeIndex(7);
						break;
					
					case "MAIL_GROUP": 
						SetRecordTypeIndex(8);
						break;
					
					case "MR": 
						SetRecordTypeIndex(9);
						break;
					
					case "NULL": 
						SetRecordTypeIndex(10);
						break;
					
					case "WKS": 
						SetRecordTypeIndex(11);
						break;
					
					case "POINTER": 
						SetRecordTypeIndex(12);
						break;
					
					case "HOST_INFO": 
						SetRecordTypeIndex(13);
						break;
					
					case "MAIL_INFO": 
						SetRecordTypeIndex(14);
						break;
					
					case "MX": 
						SetRecordTypeIndex(15);
						break;
					
					case "TEXT": 
						SetRecordTypeIndex(16);
						break;
					
					case "RP": 
						SetRecordTypeIndex(17);
						break;
					
					case "AFSDB": 
						SetRecordTypeIndex(18);
						break;
					
					case "X25": 
						SetRecordTypeIndex(19);
						break;
					
					case "ISDN": 
						SetRecordTypeIndex(20);
						break;
					
					case "RT": 
						SetRecordTypeIndex(21);
						break;
					
					case "AAAA": 
						SetRecordTypeIndex(28);
						break;
					
					case "SRV": 
						SetRecordTypeIndex(33);
						break;
					
					case "NAPTR": 
						SetRecordTypeIndex(35);
						break;
					
					case "CERT": 
						SetRecordTypeIndex(37);
						break;
					
					case "REV_LOOKUP": 
						SetRecordTypeIndex(100);
						break;
					
					default: 
						throw new EdiException("The Enum string value '" + v + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetRecordName(int index)
		{
			// Indexes the engine's record collection by position, with no range check here, and
			// casts the entry to ResourceRecord; the other per-record accessors below follow the
			// same pattern.
			return ((ResourceRecord) this.engine.ddu()[index]).n();
		}
		
		public virtual int GetRecordType(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).s();
		}
		
		public virtual int GetRecordTtl(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).r();
		}
		
		/// <summary>
		/// The only per-record setter: it passes the new TTL to the record's P and wraps an
		/// EdiException in the same way as the property setters.
		/// </summary>
		public virtual void  SetRecordTtl(int index, int v)
		{
			try
			{
				((ResourceRecord) this.engine.ddu()[index]).P(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetRecordText(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).I();
		}
		
		public virtual byte[] GetRecordData(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).w();
		}
		
		public virtual System.String GetRecordDataText(int index)
		{
			try
			{
				// Decodes the same bytes that GetRecordData returns through TextCodec2.n, with
				// engine.ov() as the second argument, and wraps a decoding EdiException as a
				// ClientException.
				return TextCodec2.n(((ResourceRecord) this.engine.ddu()[index]).w(), engine.ov());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual byte[] GetRecordExtra(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).X();
		}
		
		public virtual System.String GetRecordExtraText(int index)
		{
			try
			{
				// Same decoding as GetRecordDataText, applied to the X() bytes that GetRecordExtra
				// returns.
				return TextCodec2.n(((ResourceRecord) this.engine.ddu()[index]).X(), engine.ov());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetRecordLength(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).U();
		}
		
		public virtual System.String GetRecordOwner(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).K();
		}
		
		public virtual int GetRecordFlags(int index)
		{
			return ((ResourceRecord) this.engine.ddu()[index]).t();
		}
		
		public virtual int GetSectionIndex()
		{
			return this.engine.ddo();
		}
		
		public virtual System.String GetSectionName()
		{
			int temp_int;
			try
			{
				temp_int = GetSectionIndex();
				// Indices 0 to 2 name the answer, name server and additional records sections; any
				// other value throws and is rewrapped.
				switch (temp_int)
				{
					
					case 0: 
						return "ANSWER_SECTION";
					
					case 1: 
						return "NAME_SERVER_SECTION";
					
					case 2: 
						return "ADDITIONAL_RECORDS_SECTION";
					
					default: 
						throw new EdiException("The Enum value '" + temp_int + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetSectionIndex(int v)
		{
			try
			{
				this.engine.dgv(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetSectionName(System.String v)
		{
			try
			{
				if (v == null)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				// Case-insensitive like the other name setters; for example "answer_section"
				// selects index 0.
				switch (v.ToUpper())
				{
					
					case "ANSWER_SECTION": 
						SetSectionIndex(0);
						break;
					
					case "NAME_SERVER_SECTION": 
						SetSectionIndex(1);
						break;
					
					case "ADDITIONAL_RECORDS_SECTION": 
						SetSectionIndex(2);
						break;
					
					default: 
						throw new EdiException("The Enum string value '" + v + "' is invalid.");
					
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual bool IsCacheEnabled()
		{
			bool result;
			// DnsEngine's ddx() returns a bool here, while GetRetryCount casts to DnsEngineBase to
			// reach a different ddx() that returns an int.
			result = this.engine.ddx();
			return result; 
		}
		
		public virtual void  SetCacheEnabled(bool v)
		{
			try
			{
				this.engine.dgo(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual int GetRetryCount()
		{
			return ((DnsEngineBase) engine).ddx();
		}
		
		public virtual void  SetRetryCount(int v)
		{
			try
			{
				this.engine.D(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String GetServerAddress()
		{
			return this.engine.ddB();
		}
		
		public virtual int GetPort()
		{
			return this.engine.ddN();
		}
		
		public virtual int GetLocalPort()
		{
			return this.engine.pd();
		}
		
		public virtual void  SetTimeout(int v)
		{
			try
			{
				// The constructor already passed 60 through this same call, so 60 stays in effect
				// until this method is called.
				this.engine.ddE(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String Lookup(System.String str)
		{
			try
			{
				// Uses the engine's one-argument ddB overload; the parameterless ddB() instead
				// serves GetServerAddress.
				return this.engine.ddB(str);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  Open()
		{
			try
			{
				this.engine.ph();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual System.String SendQuery(int type, System.String hostname)
		{
			try
			{
				// The numeric type is passed through unchanged and is not checked against the
				// codes that GetRecordTypeName knows.
				return this.engine.G(type, hostname);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  Close()
		{
			try
			{
				this.engine.pi();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  SetServerAddress(System.String v)
		{
			try
			{
				this.engine.dhi(v);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  Reset()
		{
			try
			{
				this.engine.ddh();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		public virtual void  NotifyStatus(int status, System.String msg)
		{
			// Each Notify method forwards its arguments unchanged to the host and does nothing
			// when host is null.
			if (host != null)
			{
				host.k(status, msg);
			}
		}
		
		public virtual void  NotifyWarning(int statusCode, System.String description, System.String serverVersion)
		{
			if (host != null)
			{
				host.f(statusCode, description, serverVersion);
			}
		}
		
		public virtual void  NotifyRecordReceived(int type, System.String name, int port, System.String dname, bool local)
		{
			if (host != null)
			{
				host.l(type, name, port, dname, local);
			}
		}
		
		public virtual void  NotifyResponseReceived(System.String type, int dclass, byte[] data, System.String receiverAddress, System.String receiverPort, System.String fromAddress, bool[] isAuthoritative)
		{
			if (host != null)
			{
				host.p(type, dclass, data, receiverAddress, receiverPort, fromAddress, isAuthoritative);
			}
		}
		
		public virtual void  NotifyErrorText(System.String type, int qclass, System.String qname)
		{
			if (host != null)
			{
				host.b(type, qclass, qname);
			}
		}
	}
}
