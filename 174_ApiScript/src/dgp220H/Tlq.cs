/*
 * Resolves a name with one DNS query at a time and files the returned records into three buckets:
 * answers, authority and additional. Query builds a wire-format request and sends it by UDP
 * through the base class, through a Tlg transport, or over TCP framed by Tlh. Replies reach Od,
 * which parses wire format or a JSON body, fills the buckets, writes an optional protocol log and
 * reports to the TyD owner. Reset must run first, since it creates the TCP connection, its handler
 * and the buckets. Queries are serialised by locking H.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace dgp220H {
	internal sealed class Tlq : Tlb {
		private string host = "";
		/// <summary>
		/// Numeric record type to request; 100 is not sent as-is but becomes a PTR lookup of the
		/// reversed address.
		/// </summary>
		private int queryType = 1;
		private bool recursionDesired = true;
		private int queryState = 1;
		private int currentSection = 0;
		private int statusCode = 0;
		private string statusDescription = "";
		private bool responseTruncated = false;
		private TDc responseBuffer = new TDc();
		/// <summary>
		/// Index 0 holds answers, 1 authority and 2 additional; the wire parser, the JSON parser
		/// and q all use this order.
		/// </summary>
		private Taa[] records = new Taa[3];
		private bool processingResponse = false;
		private bool protocolLogEnabled = false;
		private Tis protocolLog = new Tis();
		private TyD owner = null;
		private lKO tcpConnection = null;
		private Tlh tcpHandler = null;
		private bool useTcp = false;
		/// <summary>
		/// 0 starts on UDP and moves to TCP when a reply carries the truncation bit; 2 uses TCP
		/// from the start; any other value, including the default 1, never uses TCP.
		/// </summary>
		private int connectionMode = 1;
		/// <summary>
		/// 0 routes traffic through the base class and any other value through a Tlg transport; 3
		/// also zeroes the query ID and, with dohMethod 2, makes Od parse JSON.
		/// </summary>
		private int transportType = 0;
		private Tlg transport = null;
		private string dohUrl = "";
		private int dohMethod = 0;
		private bool useDnsApiDll = false;
		private bool useIdns = false;
		/// <summary>
		/// Only a TyD component becomes owner; with any other component, result and error callbacks
		/// are dropped.
		/// </summary>
		public Tlq( object component, object state ) : base( component , state ) {
			bool notOwner=!( component is TyD );
			if ( !notOwner ) {
				owner=(TyD)component;
			}
			Reset();
		}

		public override void Vx() {
			Reset();
		}

		/// <summary>
		/// Order matters here. The TCP connection and its framing handler are created and linked
		/// before any query. Each bucket is filled before ClearResults, which calls Clear on every
		/// one. Errors from the closing v(true) are ignored.
		/// </summary>
		private void Reset() {
			host = "";
			queryType = 1;
			recursionDesired = true;
			queryState = 1;
			currentSection = 0;
			statusCode = 0;
			statusDescription = "";
			responseBuffer = new TDc();
			records = new Taa[3];
			processingResponse = false;
			protocolLogEnabled = false;
			protocolLog = new Tis();
			tcpConnection = null;
			tcpHandler = null;
			useTcp = false;
			connectionMode = 1;
			p( 0 );
			dohUrl = "";
			dohMethod = 0;
			useIdns = false;
			tcpConnection = new lKO( null , H );
			tcpHandler = new Tlh( this , tcpConnection );
			tcpConnection.rO( tcpHandler );
			for ( int i = 0 ; i < records.Length ; i++ ) {
				records[i] = new Taa();
			}
			e( true );
			ClearResults();
			try {
				v( true );
			}
			catch ( TNK ) {
			}
		}

		/// <summary>
		/// statusDescription is emptied here and set to "OK" when Od starts, which is the change
		/// the wait loop in Query watches for.
		/// </summary>
		private void ClearResults() {
			statusCode = 0;
			statusDescription = "";
			queryState = 1;
			responseTruncated = false;
			for ( int i = 0 ; i < records.Length ; i++ ) {
				records[i].Clear();
			}
			if ( protocolLogEnabled ) {
				protocolLog.o( 0 );
			}
		}

		public override void rc( string server ) {
			if ( m() ) {
				base.e( false );
			}
			// The hostname might be an HTTPS endpoint (DoH endpoint)
			if ( TDD.nz( server ) || !server.ToLower( CultureInfo.InvariantCulture ).StartsWith( "https://" , StringComparison.Ordinal ) ) {
				//This is not a DoH endpoint, simply set it as the host.
				base.rc( server );
				
			}else{
				// Otherwise, treat it as an HTTPS endpoint
				this.dohUrl = (server);
            }
        }

		/// <summary>
		/// currentSection stays 0 in this class, so this returns the answers bucket.
		/// </summary>
		public Taa R() {
			Taa section=records[currentSection];
			return section;
		}

		public void j( int type ) {
			queryType=type;
		}

		public int G() {
			int type=queryType;
			return type;
		}

		public string I() {
			string name=host;
			return name;
		}

		public void e( bool recursive ) {
			recursionDesired=recursive;
		}

		public override int Vt() {
			int code=statusCode;
			return code;
		}

		public override string Vr() {
			string description=statusDescription;
			return description;
		}

		/// <summary>
		/// Each call replaces the transport; a non-zero type builds a new Tlg, dropping any earlier
		/// one.
		/// </summary>
		public void p( int type ) {
			transportType=type;
			transport=transportType==0 ? null : new Tlg( owner , H , this);
		}

		public int T() {
			int type=transportType;
			return type;
		}

		public string Q() {
			string url=dohUrl;
			return url;
		}

		public int D() {
			int method=dohMethod;
			return method;
		}

		public override void tP() {
			Stop();
			if ( useTcp && tcpConnection.ES() ) {
				tcpConnection.tP();
			}
		}

		/// <summary>
		/// The same value is applied to the TCP connection so both paths stay in step.
		/// </summary>
		internal override void Hl( int value ) {
			base.Hl( value );
			tcpConnection.Hl( value );
		}

		/// <summary>
		/// This helper and the ones below send each operation to the Tlg transport when one exists,
		/// and to the base class otherwise.
		/// </summary>
		private bool IsConnected() {
			bool connected= transport==null ? m() : transport.K();
			return connected;
		}

		private void SetActive( bool active ) {
			if ( transport != null ) {
				transport.T( active );
			}
			else {
				base.e( active );
			}
		}

		private void SendPacket( byte[] packet ) {
			if ( transport != null ) {
				transport.p( packet , packet.Length );
			}
			else {
				w( packet );
			}
		}

		private void ProcessEvents() {
			if ( transport != null ) {
				transport.B();
			}
			else {
				z();
			}
		}

		private void ClearInput() {
			if ( transport != null ) {
				transport.Y();
			}
			else {
				X();
			}
		}

		private void Stop() {
			if ( transport != null ) {
				transport.U();
			}
			else {
				tJ();
			}
		}

		/// <summary>
		/// S(null) runs on the TCP connection in both modes. In TCP mode, three base settings are
		/// copied onto the connection before it opens, and only if it is not open yet; otherwise
		/// the UDP side is activated when needed.
		/// </summary>
		private void Connect() {
			tcpConnection.S( null );
			if ( useTcp ) {
				if ( !tcpConnection.ES() ) {
					tcpConnection.HV(base.Q());
					tcpConnection.Sh( ah() );
					tcpConnection.SV( aQ() );
					tcpConnection.v( true , true );
				}
			}
			else {
				if ( !IsConnected() ) {
					SetActive( true );
				}
			}
		}

		private void Disconnect() {
			SetActive( false );
			tcpConnection.v( false , true );
		}

		/// <summary>
		/// The H lock is held for the whole query, including the wait for the reply.
		/// </summary>
		private void Query( string name ) {
			lock ( H ) {
				// Pumps events until any result callback in progress returns, so its results are
				// not cleared under it.
				for ( ; processingResponse ; ) {
					ProcessEvents();
				}
				ClearResults();
				host = TDD.n( name );
				// The external helper reports each record through q. Success depends only on
				// whether some bucket got a record, and any exception it throws becomes status 100
				// with its message. No network path is used.
				if ( useDnsApiDll ) {
					if ( queryType == 100 ) {
						throw new TNK( 223 , "Invalid QueryType." );
					}
					else {
						try {
							nsoftware.Sys.Internal.Public.CDNSAPIDLL.GetDNSRecords( name , queryType , q );
						}
						catch ( System.Exception exc ) {
							statusCode = 100;
							statusDescription = "Internal error: " + exc.Message;
						}
						if ( records[0].Count > 0 || records[1].Count > 0 || records[2].Count > 0 ) {
							statusCode = 0;
							statusDescription = "OK";
						}
						else {
							statusCode = 100;
							statusDescription = "No records were found.";
						}
						return;
					}
				}
				// An empty name is not an error: connections are closed and no status is set.
				if ( host.Length == 0 ) {
					Disconnect();
					return;
				}
				if ( base.R().Length == 0 ) {
					string message = "Could not determine DNS Server address. Please supply in DNSServer property.";
					throw new TNK( 224 , message );
				}
				Connect();
				int type = queryType;
				switch ( type ) {
					case 100 : {
					    host=ToReverseName( host );
					    type=12;
					    break;
					}
					default : {
					}
					break;
				}
				if ( transportType == 3 ) {
					base.U = 0;
				}

				// Create the request message
				TDc request = new TDc();
				// Query Header
				request.Y( (byte)((base.U & 65280) >> 8) );
				request.Y( (byte)(base.U & 255) );
				request.Y( (byte)(recursionDesired ? 1 : 0) );
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				request.Y( (byte)1 );
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				// Query Body
				byte position=0;
				// When IDN mode is on and TDD.Sn returns false for the host, the name is converted
				// with TDD.I before encoding.
				byte[] nameBytes=TDD.nR( host );
				if ( useIdns && !TDD.Sn( host ) ) {
					nameBytes=TDD.nR( TDD.I( host ) );
				}
				// Each dot-separated label is written as a length byte plus its bytes, so a.bc
				// gives 1 'a' 2 'b' 'c'. A trailing dot adds no empty label, because the loop ends
				// once position reaches the length.
				while ( position < nameBytes.Length ) {
					byte labelStart=position;
					while ( position < nameBytes.Length && nameBytes[position] != (byte)('.') ) {
						position++;
					}
					request.Y( (byte)(position - labelStart) );
					request.L( nameBytes , labelStart , position);
					if ( position < nameBytes.Length ) {
						position++;
					}
				}
				// A zero ends the name. QTYPE follows as two bytes, with only the low byte taken
				// from type, then class 1.
				request.Y( (byte)0 );
				request.Y( (byte)0 );
				request.Y( (byte)type );
				request.Y( (byte)0 );
				request.Y( (byte)1 );
				// We transaction the query IDs to avoid duplicate packets confusion.
				base.U++;
				base.U &= 32767;
				// Clean the possible noise before sending in TCP mode.
				ClearInput();
				tcpConnection.X();
				// Finally, send the request to dns server.
				Send( request.Y() );
				// When base.Q() is positive, events are pumped until Od sets a status and any
				// callback has ended; otherwise the call returns and the reply arrives later
				// through events.
				if ( base.Q() > 0 ) {
					for ( ; statusDescription.Length == 0 || processingResponse ; ) {
						ProcessEvents();	// Wait for response to the request
					}
				}
			}
		}

		/// <summary>
		/// Record callback for the external helper; the section name picks the bucket, and an
		/// unknown name falls into additional (2).
		/// </summary>
		public void q( string name , int type , int ttl , int flags , string section , string data , string extra , ArrayList fields ) {
			int index=2;
			if ( TDD.PJ( "additional" , section ) ) {
				index=2;
			}
			else if ( TDD.PJ( "authority" , section ) ) {
				index=1;
			}
			else if ( TDD.PJ( "answer" , section ) ) {
				index=0;
			}
			records[index].Add( new TlD( fields , flags , name , ttl , type ) );
		}

		/// <summary>
		/// TCP sends go through Tlh, which adds the length prefix and resets its reply counter.
		/// </summary>
		private void Send( byte[] packet ) {
			if ( useTcp ) {
				tcpHandler.L( packet );
			}
			else {
				SendPacket( packet );
			}

		}

		/// <summary>
		/// useTcp is worked out again from connectionMode on every call, so a switch to TCP caused
		/// by a truncated reply in mode 0 does not carry over to the next call.
		/// </summary>
		public void L( string name ) {
			useTcp=false;
			if ( connectionMode == 2 ) {
				useTcp=true;
			}
			Query( name );
		}

		private string ToReverseName( string address ) {
			Tir parts=new Tir( address , "." );
			string result="";
			try {
				for ( int i=0 ; i < 4 ; i++ ) {
					int octet=TDD.z( parts.o() );
					result=String.Concat( octet , "." , result );
				}
				result+="in-addr.arpa";
			}
			catch ( System.Exception ) {
				result="";
			}
			// When the IPv4 attempt fails, the address is treated as colon-separated hex groups
			// and written as reversed nibbles under ip6.arpa.
			if ( result.Length == 0 ) {
				string[] groups=TDD.C( address , ":" , true , true );
				try {
					int groupCount=0;
					for ( int i=0 ; i < groups.Length ; i++ ) {
						if ( groups[i].Length > 0 ) {
							groupCount++;
						}
					}
					for ( int i=0 ; i < groups.Length ; i++ ) {
						string group=groups[i];
						if ( group.Length == 0 ) {
							// An empty entry inside the list marks the :: gap and expands to
							// however many groups are missing from eight; empty entries at either
							// end add nothing. For 2001:db8::1, three groups are present, so five
							// zero groups are inserted.
							if ( (i != 0) && (i < (groups.Length - 1)) ) {
								int missing=(8 - groupCount);
								for ( int j=0 ; j < missing ; j++ ) {
									result="0.0.0.0."+result;
								}
							}
						}
						else {
							// Each group is padded to four nibbles with leading zeros, then its
							// characters are prepended one by one so they come out reversed: db8
							// adds 8.b.d.0.
							for ( int j=(4 - group.Length) ; j > 0 ; j-- ) {
								result="0."+result;
							}
							for ( int j=0 ; j < group.Length ; j++ ) {
								result=group[j]+"."+result;
							}
						}
					}
					result+="ip6.arpa";
				}
				catch ( System.Exception ) {
					result="";
				}
			}
			// Error 225 is raised only when both the IPv4 and IPv6 forms fail.
			if ( result.Length == 0 ) {
				string message="Could not parse address <"+address+">.";
				throw new TNK( 225 , message );
			}
			string reverseName=result;
			return reverseName;
		}

		/// <summary>
		/// A missing path reads as false; otherwise only the exact text true counts.
		/// </summary>
		private bool GetJsonBool( Tja json , string path ) {
			bool value;
			if ( json.gU( path ) ) {
				value=json.U().Equals( "true" );
			}
			else {
				value=false;
			}
			return value;
		}

		/// <summary>
		/// A missing array becomes an empty one, so the counts and loops in Od need no null checks.
		/// </summary>
		private Tjj GetJsonArray( Tja json , string path ) {
			Tjj array;
			if ( json.gU( path ) ) {
				array=json.C();
			}
			else {
				array=new Tjj();
			}
			return array;
		}

		/// <summary>
		/// The section name both heads the log block and picks the bucket, so it must match one of
		/// the three literals used by Od; any other name is logged but stored nowhere.
		/// </summary>
		private void AddJsonRecords( Tjj entries , string sectionName ) {
			if ( entries.m() <= 0 ) {
				return;
			}
			Log( "\t"+sectionName+":" ).Log( "\r\n" );
			for ( int i=0 ; i < entries.m() ; i++ ) {
				Tjj entry=entries.w( i );
				string name=entry.R( "name" ).j();
				int ttl=(int)TDD.ng( entry.R( "TTL" ).j() );
				int type=(int)TDD.ng( entry.R( "type" ).j() );
				string data=entry.R( "data" ).j();
				TlD record=new TlD( TDD.PQ( name , new char[] { '.' } ) , type , ttl , data );
				if ( sectionName.Equals( "ANSWERS" ) ) {
					records[0].Add( record );
				}
				else if ( sectionName.Equals( "AUTHORITY RECORDS" ) ) {
					records[1].Add( record );
				}
				else if ( sectionName.Equals( "ADDITIONAL RECORDS" ) ) {
					records[2].Add( record );
				}
				if ( protocolLogEnabled ) {
					LogRecord( record );
				}
			}
		}

		/// <summary>
		/// Takes each reply from UDP, the transport or Tlh. When transportType is 3 and dohMethod
		/// is 2, the bytes are parsed as a JSON document; otherwise they are parsed as a DNS
		/// wire-format message.
		/// </summary>
		public override void Od( byte[] data , string remoteHost , int remotePort ) {
			if ( transportType == 3 && dohMethod == 2 ) {
				// Setting a description first is what lets the wait loop in Query end.
				this.statusDescription="OK";
				Tja json=new Tja( this , H );
				json.R( TDD.nl( data ) );
				json.U( true );
				json.C( 1 );
				json.T();
				json.D( "/json/Status" );
				// The Status value becomes the result code; non-numeric text makes Int32.Parse
				// throw.
				statusCode = Int32.Parse( json.U() ); // Response code
				Log( "Go answer:" ).Log( "\r\n" );
				Log( "\tHEADER:" ).Log( "\r\n" );
				Log( "rcode = " ).Log( RcodeName( statusCode ) ).Log( "\r\n" );
				Log( "\t\theader flags: " ).Log( "response" );
				if ( GetJsonBool( json , "/json/AD" ) ) {
					Log( ", answer was verified with DNSSEC" );
				}
				if ( GetJsonBool( json , "/json/TC" ) ) {
					Log( ", response truncated" );
				}
				if ( GetJsonBool( json , "/json/RD" ) ) {
					Log( ", recursion desired" );
				}
				if ( GetJsonBool( json , "/json/RA" ) ) {
					Log( ", recursion available" );
				}
				Log( "." ).Log( "\r\n" );
				Tjj questions=GetJsonArray( json , "/json/Question" );
				Tjj answers=GetJsonArray( json , "/json/Answer" );
				Tjj additional=GetJsonArray( json , "/json/Additional" );
				Tjj authority=GetJsonArray( json , "/json/Authority" );
				Log( "\t\tquestions = " ).Log( ""+questions.m() );
				Log( ", answers = " ).Log( ""+answers.m() );
				Log( ", authority records = " ).Log( ""+authority.m() );
				Log( ", additional = " ).Log( ""+additional.m() );
				string questionName="";
				for ( int i=0 ; i < questions.m() ; i++ ) {
					if ( i == 0 ) {
						Log( "\tQUESTIONS:" ).Log( "\r\n" );
					}
					Tjj question=questions.w( i );
					questionName=TDD.PQ( question.R( "name" ).j() , new char[] { '.' } );
					Log( "\t\t" ).Log( questionName ).Log( ", type = " ).Log( question.R( "type" ).j() ).Log( "\r\n" );
				}
				if ( statusCode != 0 ) {
					this.statusDescription=RcodeName( statusCode );
				}
				if ( answers.m() + additional.m() == 0 ) {
					statusCode=100;
					this.statusDescription="No records were found.";
				}
				AddJsonRecords( answers , "ANSWERS" );
				AddJsonRecords( authority , "AUTHORITY RECORDS" );
				AddJsonRecords( additional , "ADDITIONAL RECORDS" );
				if ( json.gU( "/json/Comment" ) ) {
					Log( "\tComment: "+json.U() ).Log( "\r\n" );
				}
				// processingResponse stays raised while the owner callback runs, so a new Query
				// waits. This path returns before the try below, so the disconnect, the TCP retry
				// and TDu.j in its finally do not run here.
				processingResponse=true;
				f( base.U , questionName , statusCode , this.statusDescription , false );
				processingResponse=false;
				return;
			}
			try {
				this.statusDescription="OK";
				TDc questionName=new TDc();
				int offset=0;
				// Any reply shorter than the 12-byte header is ignored, though the finally block
				// still runs.
				if ( data.Length < 12 ) { // it is not a valid DNS answer
					return;
				}
				Log( "Got answer:" ).Log( "\r\n" );
				Log( "\tHEADER:" ).Log( "\r\n" );
				// Header fields are big-endian. Flags 0x8583 give result code 3 (Name error) and
				// set the authoritative bit but not the truncation bit.
				int id=(data[offset++] & 255) * 256 + (data[offset++] & 255);
				int flags=(data[offset++] & 255) * 256 + (data[offset++] & 255);
				int authoritative=((flags & 1024) >> 10);
				statusCode=flags & 15;
				responseTruncated=((flags & 512) == 512);
				// Only mode 0 switches; the truncation bit decides whether the finally block
				// retries over TCP.
				if ( connectionMode == 0 ) {
					if ( (flags & 512) != 0 ) { // Response truncated
						useTcp=true; // switch to TCP mode
					}
					else {
						useTcp=false;
					}
				}
				Log( "\t\topcode = " + OpcodeName( (flags & 30720) >> 16 ) );
				Log( ", id = " + id );
				Log( ", rcode = " ).Log( RcodeName( statusCode ) ).Log( "\r\n" );
				Log( "\t\theader flags: " + FlagsDescription( flags ) ).Log( "\r\n" );
				int questionCount=(data[offset++] & 255) * 256 + (data[offset++] & 255);
				int answerCount=(data[offset++] & 255) * 256 + (data[offset++] & 255);
				int authorityCount=(data[offset++] & 255) * 256 + (data[offset++] & 255);
				int additionalCount=(data[offset++] & 255) * 256 + (data[offset++] & 255);
				Log( "\t\tquestions = " ).Log( ""+questionCount );
				Log( ", answers = " ).Log( ""+answerCount );
				Log( ", authority records = " ).Log( ""+authorityCount );
				Log( ", additional = " ).Log( ""+additionalCount ).Log( "\r\n" ).Log( "\r\n" );
				int[] sectionCounts= {
					answerCount,
					authorityCount,
					additionalCount
				};
				// Names are read from a copy of the whole message, because compression pointers
				// jump back to earlier positions in it.
				responseBuffer.G( data , data.Length );
				// questionName is cleared for each question, so after the loop it holds the last
				// question's name, which the callback reports.
				for ( int i=0 ; i < questionCount ; i++ ) {
					offset=ReadName( responseBuffer , offset , questionName );
					int questionType=(data[offset++] & 255) * 256 + (data[offset++] & 255);
					int questionClass=(data[offset++] & 255) * 256 + (data[offset++] & 255);
					if ( i == 0 ) {
						Log( "\tQUESTIONS:" ).Log( "\r\n" );
					}
					Log( "\t\t" + questionName.G() + ", type = " + TypeName( questionType ) );
					Log( ", class = " + ClassName( questionClass ) ).Log( "\r\n" );
				}
				if ( statusCode != 0 ) {
					this.statusDescription=RcodeName( statusCode );
				}
				if ( answerCount + authorityCount == 0 ) {
					statusCode=100;
					this.statusDescription="No records were found.";
				}
				// Records are read in one pass and bucketed by index: with 2 answers, 1 authority
				// and 3 additional, i 0 to 1 go to answers, 2 to authority and 3 to 5 to
				// additional. At most 256 records are read.
				for ( int i=0, section=0 ; i < (answerCount + authorityCount + additionalCount) ; i++ ) {
					if ( i >= 256 ) {
						break;
					}
					TDc recordName=new TDc();
					offset=ReadName( responseBuffer , offset , recordName );
					int recordType=(data[offset++] & 255) * 256 + (data[offset++] & 255);
					long recordClass=(data[offset++] & 255) * 256 + (data[offset++] & 255);
					// Four big-endian bytes: 00 00 0E 10 gives 3600, and a first byte of 0x80 or
					// more gives a negative int.
					int ttl=
						((data[offset++] & 255) * 256 * 256 * 256) +
						((data[offset++] & 255) * 256 * 256) +
						((data[offset++] & 255) * 256) +
						(data[offset++] & 255)
					;
					int dataLength=(data[offset++] & 255) * 256 + (data[offset++] & 255);
					if ( i < answerCount ) { // 0 - ANSWERS
						section=0;
					}
					else if ( i < (answerCount + authorityCount) ) { // 1 - AUTHORITY RECORDS
						section=1;
					}
					else if ( i < (answerCount + authorityCount + additionalCount) ) { // 2 - ADDITIONAL RECORDS
						section=2;
					}
					// The record takes its data by offset and length within data; offset then
					// jumps past that data to the next record.
					records[section].Add( new TlD( data , offset , dataLength , recordName.G() , ttl , recordType ) );
					offset+=dataLength;
				}

				for ( int i=0 ; (i < 3) && protocolLogEnabled ; i++ ) {
					if ( records[i].h() <= 0 ) {
						continue;
					}
					if ( i == 0 ) {
						Log( "\tANSWERS:" ).Log( "\r\n" );
					}
					else if ( i == 1 ) {
						Log( "\tAUTHORITY RECORDS:" ).Log( "\r\n" );
					}
					else if ( i == 2 ) {
						Log( "\tADDITIONAL RECORDS:" ).Log( "\r\n" );
					}
					for ( int j=0 ; j < records[i].h() ; j++ ) {
						LogRecord( (TlD)records[i].m( j ) );
					}
				}
				processingResponse=true;
				f( id , questionName.G() , statusCode , this.statusDescription , (authoritative != 0) );
			}
			finally {
				// Runs on every exit from the wire path, including exceptions. When dxm is
				// positive and a status was set, the connections are closed. The callback flag is
				// then cleared, and in mode 0 a truncated reply sends the same query again over
				// TCP, with errors passed to S.
				if ( dxm > 0 && this.statusDescription.Length > 0 ) {
					try {
						Disconnect();
					}
					catch ( TNK ) {

					}
				}
				processingResponse=false;
				if ( (connectionMode == 0 ) && useTcp ) {
					try {
						// Force reconnection to TCP and resend the query
						Query( host );
					}
					catch ( TNK ex ) {
						S( ex );
                    }
				}
				TDu.j( H );
			}
		}

		/// <summary>
		/// Clears name, fills it with dot-joined labels and returns the offset just past the name
		/// in the message.
		/// </summary>
		private int ReadName( TDc buffer , int offset , TDc name ) {
			name.R();
			int next=ReadLabels( buffer , offset , name );
			return next;
		}

		/// <summary>
		/// next is fixed by the first stop reached: the byte after a zero terminator, two bytes
		/// past the first pointer, or the buffer end. Bytes C0 0C at offset 40 jump to 12, and 42
		/// is returned.
		/// </summary>
		private int ReadLabels( TDc buffer , int offset , TDc name ) {
			byte[] bytes=buffer.Y();
			int length=buffer.U();
			int next=-1;
			int limit=offset;
			int position=offset;
			while ( true ) {
				if ( position >= length ) {
					if ( next < 0 ) {
						next=length;
					}
					break;
				}
				if ( bytes[position] == 0 ) {
					if ( next < 0 ) {
						next=position + 1;
					}
					break;
				}
				else if ( (bytes[position] & 192) != 0 ) {
					if ( next < 0 ) {
						next=position + 2;
					}
					if ( position + 1 >= length ) {
						break;
					}
					// Compression pointers must refer to data earlier than the current name part.
					int target=256 * (bytes[position] & 63) + (bytes[position + 1] & 255);
					// limit shrinks to each target, so every jump moves strictly backward and a
					// pointer loop ends.
					if ( target >= limit ) {
						break;
					}
					limit=target;
					position=target;
				}
				else {
					// A dot separates labels, but none is written before the first label.
					if ( name.U() > 0 ) {
						name.Y( (byte)46 );
					}
					name.L( bytes , position + 1 , position + 1 + bytes[position] );
					position=position + 1 + (bytes[position] & 255);
				}
			}
			return next;
		}

		public void f( int id , string name , int code , string description , bool authoritative ) {
			if ( owner != null ) {
				owner.ub( id , name , code , description , authoritative );
			}
		}

		public override void gA( int code , string message ) {
			if ( owner != null ) {
				owner.gZ( code , message );
			}
		}

		/// <summary>
		/// Each named option is read when option.X() is true and written otherwise.
		/// ResponseTruncated can only be read, and unknown names go to the base class.
		/// </summary>
		protected internal override string HH( TDs option ) {
			string value="";
			if ( option.L( "DNSProtocolLog" ) ) {
				if ( option.X() ) {
					value=protocolLog.j();
				}
				else {
					protocolLogEnabled=option.o();
				}
			}
			else if ( option.L( "ConnectionMode" ) ) {
				if ( option.X() ) {
					value=""+connectionMode;
				}
				else {
					connectionMode=option.Q();
				}
			}
			else if ( option.L( "DoHMethod" ) ) {
				if ( option.X() ) {
					value=""+dohMethod;
				}
				else {
					dohMethod=option.Q();
				}
			}
			else if ( option.L( "ResponseTruncated" ) && option.X() ) {
				value=""+responseTruncated;
			}
			else if ( option.L( "UseIDNs" ) ) {
				if ( option.X() ) {
					value=""+useIdns;
				}
				else {
					useIdns=option.o();
				}
			}
			else if ( option.L( "UseDNSAPIDLL" ) ) {
				if ( option.X() ) {
					value=""+useDnsApiDll;
				}
				else {
					useDnsApiDll=option.o();
				}
			}
			else {
				value=base.HH( option );
			}
			return value;
		}

		/// <summary>
		/// Returns this so calls chain; text is dropped while the log is off, though the argument
		/// strings are still built.
		/// </summary>
		private Tlq Log( string text ) {
			if ( protocolLogEnabled ) {
				protocolLog.ZW( text );
			}
			return this;
		}

		private Tlq LogRecord( TlD record ) {
			Log( "\t->\t" ).Log( record.X() ).Log( "\r\n" );
			Log( "\t\ttype\t= " ).Log( record.f() ?? "" ).Log( "\r\n" );
			Log( "" ).Log( ""+record.n() ).Log( "\r\n" );
			for ( int i=0 ; i < record.Q() ; i++ ) {
				record.L( i );
				Log( "\t\t" ).Log( record.D() ).Log( "\t= " );
				Log( record.G() ).Log( "\r\n" );
			}
			return this;
		}

		private static string OpcodeName( int opcode ) {
			string name;
			switch ( opcode ){
				case 0 : {
					name="QUERY";
					break;
				}

				case 1 : {
					name="IQUERY";
					break;
				}

				case 2 : {
					name="STATUS";
					break;
				}

				default : {
					name="UNKNOWN";
					break;
				}
			}
			return name;
		}

		/// <summary>
		/// Codes 0 to 5 have names; any other code gives Unknown Error.
		/// </summary>
		private static string RcodeName( int rcode ) {
			string name;
			switch ( rcode ){
				case 0 : {
					name="No error";
					break;
				}

				case 1 : {
					name="Format error";
					break;
				}

				case 2 : {
					name="Server failure";
					break;
				}

				case 3 : {
					name="Name error";
					break;
				}

				case 4 : {
					name="Not implemented";
					break;
				}

				case 5 : {
					name="Refused";
					break;
				}

				default : {
					name="Unknown Error";
					break;
				}
			}
			return name;
		}

		/// <summary>
		/// The first word depends on bit 32768; the AA, TC, RD and RA bits then each add a phrase,
		/// in that order.
		/// </summary>
		private static string FlagsDescription( int flags ) {
			string text=((flags & 32768) != 0) ? "query" : "response";
			if ( (flags & 1024) != 0 ) {
				text+=", authoritative answer";
			}
			if ( (flags & 512) != 0 ) {
				text+=", response truncated";
			}
			if ( (flags & 256) != 0 ) {
				text+=", recursion desired";
			}
			if ( (flags & 128) != 0 ) {
				text+=", recursion available";
			}
			string description=text + ".";
			return description;
		}

		/// <summary>
		/// Standard DNS type numbers; unlisted values such as 100 give UNKNOWN.
		/// </summary>
		private static string TypeName( int type ) {
			string name;
			switch ( type ){
				case 1 : {
					name="A";
					break;
				}

				case 2 : {
					name="NS";
					break;
				}

				case 3 : {
					name="MD";
					break;
				}

				case 4 : {
					name="MF";
					break;
				}

				case 5 : {
					name="CNAME";
					break;
				}

				case 6 : {
					name="SOA";
					break;
				}

				case 7 : {
					name="MB";
					break;
				}

				case 8 : {
					name="MG";
					break;
				}

				case 9 : {
					name="MR";
					break;
				}

				case 10 : {
					name="NULL";
					break;
				}

				case 11 : {
					name="WKS";
					break;
				}

				case 12 : {
					name="PTR";
					break;
				}

				case 13 : {
					name="HINFO";
					break;
				}

				case 14 : {
					name="MINFO";
					break;
				}

				case 15 : {
					name="MX";
					break;
				}

				case 16 : {
					name="TXT";
					break;
				}

				case 17 : {
					name="RP";
					break;
				}

				case 18 : {
					name="AFSDB";
					break;
				}

				case 19 : {
					name="X25";
					break;
				}

				case 20 : {
					name="ISDN";
					break;
				}

				case 21 : {
					name="RT";
					break;
				}

				case 28 : {
					name="AAAA";
					break;
				}

				case 33 : {
					name="SRV";
					break;
				}

				case 35 : {
					name="NAPTR";
					break;
				}

				case 37 : {
					name="CERT";
					break;
				}

				case 38 : {
					name="A6";
					break;
				}

				case 39 : {
					name="DNAME";
					break;
				}

				case 252 : {
					name="AXFR";
					break;
				}

				case 253 : {
					name="MAILB";
					break;
				}

				case 254 : {
					name="MAILA";
					break;
				}

				case 255 : {
					name="*";
					break;
				}

				default : {
					name="UNKNOWN";
					break;
				}
			}
			return name;
		}

		/// <summary>
		/// Class codes 1 to 4 and 255 have names; any other gives UNKNOWN.
		/// </summary>
		private static string ClassName( int recordClass ) {
			string name;
			switch ( recordClass ){
				case 1 : {
					name="IN";
					break;
				}

				case 2 : {
					name="CS";
					break;
				}

				case 3 : {
					name="CH";
					break;
				}

				case 4 : {
					name="HS";
					break;
				}

				case 255 : {
					name="*";
					break;
				}

				default : {
					name="UNKNOWN";
					break;
				}
			}
			return name;
		}
	}
}
