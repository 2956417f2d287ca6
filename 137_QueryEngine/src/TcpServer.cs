/*
 * Runs a TCP server that tracks live connections in a Hashtable keyed by a generated connection
 * id. TryAccept screens each socket against the blocked and allowed client lists and the event
 * sink. It then creates a connection, copies the server's settings onto it, registers it and
 * queues ProcessConnection on the thread pool. Connections call back through RemoveConnection,
 * ReleaseConnection and the On and Forward methods, which pass events to the ServerEventSink owner
 * or the IConnectionEvents listener when present. DisconnectAll stops listening, closes every
 * registered connection and waits until the table drains, while ApplyConfig reads and writes named
 * settings.
 */
using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
namespace QueryEngine
{
		internal class TcpServer : EmbeddedWebServer
		{
				/// <summary>
				/// Compared with Connections.Count by HasCapacity; its getter and setter take
				/// SyncRoot().
				/// </summary>
				protected internal int MaxConnections = 100000;
				/// <summary>
				/// Guards DisconnectAll against overlapping runs: tested and set under SyncRoot()
				/// and cleared in that method's finally block.
				/// </summary>
				private bool disconnecting = false;
				protected internal bool Paused = false;
				protected internal IConnectionEvents Listener = null;
				protected internal CertificateCache Options = new CertificateCache();
				private int preferredDHGroupBits = 2048;
				/// <summary>
				/// Maps connection id to Connection; TryAccept adds entries and RemoveConnection or
				/// ReleaseConnection drop them.
				/// </summary>
				public Hashtable Connections = new Hashtable();
				/// <summary>
				/// Ids of connections closed with code 0 that still wait for ReleaseConnection;
				/// DisconnectAll compares its count with the table's.
				/// </summary>
				public ExtensionList PendingRemovals = new ExtensionList();
				private byte[] certificate = SessionBase.EmptyBytes;
				private bool clientCertRequired = false;
				private int verbosity = 0;
				private int defaultConnectionTimeout = 0;
				private int defaultMaxLineLength = 2048;
				private int defaultIdleTimeout = 0;
				/// <summary>
				/// A value of "*", null or blank admits every client, and an empty blocked list
				/// blocks none.
				/// </summary>
				private string allowedClients = "*";
				private string blockedClients = "";
				private ServerEventSink eventSink = null;
				/// <summary>
				/// The owner is tested separately as ServerEventSink and as IConnectionEvents, so
				/// one object can receive both kinds of callbacks. For a listener owner, a
				/// CertificateException from EG(3) is swallowed so construction still completes.
				/// </summary>
				public TcpServer( object owner , object context ) : base ( owner , context )
				{
						if ( owner is ServerEventSink )
						{
								this.eventSink = ( ServerEventSink )owner;
						}
						InitializeState ();
						if ( owner is IConnectionEvents )
						{
								this.Listener = ( IConnectionEvents )owner;
								EP ( false );
								try
								{
										EG ( 3 );
								}
								catch ( CertificateException )
								{
								}
						}
				}
				public override void ResetState()
				{
						InitializeState();
				}
				/// <summary>
				/// Restores construction defaults and is reused by ResetState, replacing both
				/// collections with empty ones. The idle timeout, both client lists, the event sink
				/// and the listener are not assigned here and keep their current values.
				/// </summary>
				private void InitializeState()
				{
						this.MaxConnections = 100000;
						this.disconnecting = false;
						this.Paused = false;
						this.Options = new CertificateCache();
						this.preferredDHGroupBits = 2048;
						this.Connections = new Hashtable();
						this.PendingRemovals = new ExtensionList();
						this.certificate = SessionBase.EmptyBytes;
						this.clientCertRequired = false;
						this.verbosity = 0;
						this.defaultConnectionTimeout = 0;
						this.defaultMaxLineLength = 2048;
						SetTimeoutValue( 0 );
						if ( ByteHelpers.j() >= 6 )
						{
								yD( 65536 );
								yq( 16384 );
						}
						this.l = false;
						base.H = true;
				}
				/// <summary>
				/// Connections are closed before the base class disposes, and only on an explicit
				/// dispose of an object not yet disposed.
				/// </summary>
				public override void DisposeManaged ( bool disposing )
				{
						if ( disposing && ! this.IsDisposed )
						{
								DisconnectAll();
						}
						base.DisposeManaged( disposing );
				}
				/// <summary>
				/// Each send resolves the id through GetConnection, so an unknown id raises
				/// CertificateException 126 before anything is written.
				/// </summary>
				public virtual void SendText ( object connectionId , string text )
				{
						GetConnection( connectionId ).lZ( text );
				}
				public void SendBytes ( object connectionId , byte[] data )
				{
						GetConnection( connectionId ).yl( data );
				}
				public void SendBuffer ( object connectionId , byte[] data )
				{
						GetConnection( connectionId ).lc( data );
				}
				public virtual void SendEncoded ( object connectionId , string text )
				{
						// The text is turned into bytes by ByteStringHelper.CB with
						// GetValueText(), then sent as a buffer.
						SendBuffer( connectionId , ByteStringHelper.CB( text , GetValueText() ) );
				}
				public void SendLine ( object connectionId , string text )
				{
						// CRLF is appended before conversion, so SendLine(id, "OK") sends OK
						// followed by CR and LF.
						GetConnection( connectionId ).yl( CharsetUtil.W( text + "\r\n" ) );
				}
				public virtual void CloseConnection ( object connectionId )
				{
						GetConnection( connectionId ).u( false );
				}
				public void Shutdown ()
				{
						DisconnectAll();
				}
				/// <summary>
				/// Runs in two phases. Under SyncRoot() it claims the disconnecting flag and stops
				/// listening with Activate(false), so a concurrent second call returns at once.
				/// Outside the lock it closes each connection and blocks until the table is empty,
				/// which relies on the connections' callbacks taking the same lock.
				/// </summary>
				public virtual void DisconnectAll ()
				{
						lock ( this.SyncRoot() )
						{
								if ( this.disconnecting )
								{
										return;
								}
								this.disconnecting = true;
								try
								{
										Activate( false );
								}
								catch ( CertificateException )
								{
								}
						}
						try
						{
								// Enumerating a clone keeps the loop valid while connections
								// remove themselves from the live table.
								Hashtable snapshot = ( Hashtable )this.Connections.Clone();
								IEnumerator keys = SystemUtils.EnumerateKeys( ( IDictionary )snapshot );
								while ( keys.MoveNext() )
								{
										object key = keys.Current;
										object entry = null;
										lock ( this.SyncRoot() )
										{
												// Each entry is re-read from the live table because
												// it may have been removed since the clone; missing
												// entries are skipped.
												entry = SystemUtils.SyncGet( this.Connections , key );
										}
										if ( entry != null && entry is Connection )
										{
												( ( Connection )entry ).P( false , false );
										}
								}
								// Waits until every closed connection has a pending removal
								// recorded or is already gone; with no connections the loop is
								// skipped.
								while ( this.PendingRemovals.Count < SystemUtils.GetCount( this.Connections ) )
								{
										WaitRemaining();
								}
								// Entries with a pending removal leave the table only through
								// ReleaseConnection, so this second wait lasts until each one has
								// been released.
								while ( SystemUtils.GetCount( this.Connections ) > 0 )
								{
										WaitRemaining();
								}
								// Cleared so a later disconnect starts from an empty list.
								this.PendingRemovals.Clear();
						}
						finally
						{
								// Reset even when a wait throws, so DisconnectAll can run again.
								this.disconnecting = false;
						}
				}
				public override void SetPaused ( bool paused )
				{
						this.Paused = paused;
				}
				public override bool IsPaused ()
				{
						bool paused = this.Paused;
						return paused;
				}
				/// <summary>
				/// Compares the setting's name against each known option in turn. A matched branch
				/// returns the current value as text when setting.I() is true, and otherwise stores
				/// a value taken from the setting, after which the method returns an empty string.
				/// Names matched by no branch go to base.ApplyConfig.
				/// </summary>
				protected internal override string ApplyConfig ( AttributeSource setting )
				{
						if ( setting.A( "MaxConnections" ) )
						{
								if ( setting.I() )
								{
										return  "" + (GetMaxConnections());
								}
								SetMaxConnections( setting.U() );
						}
						else
						{
								if ( setting.A( "MaxLineLength" ) || setting.A( "DefaultMaxLineLength" ) )
								{
										if ( setting.I() )
										{
												return  "" + (GetDefaultMaxLineLength());
										}
										SetDefaultMaxLineLength( setting.U() );
								}
								else
								{
										if ( setting.A( "PreferredDHGroupBits" ) )
										{
												if ( setting.I() )
												{
														return  "" + (preferredDHGroupBits);
												}
												this.preferredDHGroupBits = setting.U();
										}
										else
										{
												if ( setting.A( "SSLProvider" ) )
												{
														if ( setting.I() )
														{
																return  "" + (ce() ??  "");
														}
														lt( setting.d() );
												}
												else
												{
														if ( setting.A( "SSLCipherStrength" ) )
														{
																if ( setting.I() )
																{
																		return  "" + (cU());
																}
																lb( setting.U() );
														}
														else
														{
																if ( setting.A( "SSLEnabledProtocols" ) )
																{
																		if ( setting.I() )
																		{
																				return  "" + (cY());
																		}
																		lq( setting.U() );
																}
																else
																{
																		if ( setting.A( "SSLEnabledCipherSuites" ) || setting.A( "DefaultSSLEnabledCipherSuites" ) )
																		{
																				// When ByteStringHelper.AN(setting.j()) is false,
																				// setting.j() is used as a connection id and the
																				// cipher suite value is read from or written to that
																				// SocketConnection; otherwise the server-wide value
																				// is used.
																				if ( ! ByteStringHelper.AN( setting.j() ) )
																				{
																						SocketConnection socketConnection = ( SocketConnection )this.GetConnection( setting.j() );
																						if ( setting.I() )
																						{
																								return socketConnection.O();
																						}
																						socketConnection.SetLabel( setting.d() );
																				}
																				else
																				{
																						if ( setting.I() )
																						{
																								return cO();
																						}
																						lD( setting.H() );
																				}
																		}
																		else
																		{
																				if ( setting.A( "SSLSecurityFlags" ) )
																				{
																						if ( setting.I() )
																						{
																								return  "" + (cD());
																						}
																						lu( setting.U() );
																				}
																				else
																				{
																						if ( setting.A( "SSLClientMode" ) )
																						{
																								if ( setting.I() )
																								{
																										return  "" + (eX());
																								}
																								EP( setting.g() );
																						}
																						else
																						{
																								if ( setting.A( "KeepAlive" ) )
																								{
																										if ( setting.I() )
																										{
																												return  "" + (J());
																										}
																										J( setting.g() );
																								}
																								else
																								{
																										if ( setting.A( "Linger" ) )
																										{
																												if ( setting.I() )
																												{
																														return  "" + (sc());
																												}
																												ys( setting.g() );
																										}
																										else
																										{
																												if ( setting.A( "DefaultConnectionTimeout" ) )
																												{
																														if ( setting.I() )
																														{
																																return  "" + (GetDefaultConnectionTimeout());
																														}
																														SetDefaultConnectionTimeout( setting.U() );
																												}
																												else
																												{
																														if ( setting.A( "AllowedClients" ) )
																														{
																																if ( setting.I() )
																																{
																																		return GetAllowedClients();
																																}
																																SetAllowedClients( setting.d() );
																														}
																														else
																														{
																																if ( setting.A( "BlockedClients" ) )
																																{
																																		if ( setting.I() )
																																		{
																																				return GetBlockedClients();
																																		}
																																		SetBlockedClients( setting.d() );
																																}
																																else
																																{
																																		if ( setting.A( "DefaultIdleTimeout" ) )
																																		{
																																				if ( setting.I() )
																																				{
																																						return  "" + (GetDefaultIdleTimeout());
																																				}
																																				SetDefaultIdleTimeout( setting.U() );
																																		}
																																		else
																																		{
																																				if ( setting.A( "IdleTimeout" ) )
																																				{
																																						// This option exists only per connection: without a
																																						// connection id nothing is read or written and an
																																						// empty string is returned.
																																						if ( ! ByteStringHelper.AN( setting.j() ) )
																																						{
																																								Connection connection = this.GetConnection( setting.j() );
																																								if ( setting.I() )
																																								{
																																										return  "" + (connection.GetTimeoutSetting());
																																								}
																																								connection.SetTimeoutSetting( setting.U() );
																																						}
																																				}
																																				else
																																				{
																																						// These negotiated values are read-only here. A read
																																						// with a connection id is answered by that
																																						// connection's ApplyConfig, a read without one
																																						// returns an empty string, and a write of any of
																																						// these names falls through to base.ApplyConfig.
																																						if ( ( setting.A( "SSLNegotiatedVersion" ) || setting.A( "SSLNegotiatedCipherEncAlg" ) || setting.A( "SSLNegotiatedCipher" ) || setting.A( "SSLNegotiatedCipherSuite" ) || setting.A( "SSLNegotiatedKeySize" ) || setting.A( "SSLNegotiatedKeyExchange" ) || setting.A( "SSLNegotiatedKeyExchangeSize" ) ) && setting.I() )
																																						{
																																								if ( ! ByteStringHelper.AN( setting.j() ) )
																																								{
																																										Connection connection = this.GetConnection( setting.j() );
																																										return connection.ApplyConfig( setting.n() );
																																								}
																																						}
																																						else
																																						{
																																								return base.ApplyConfig( setting );
																																						}
																																				}
																																		}
																																}
																														}
																												}
																										}
																								}
																						}
																				}
																		}
																}
														}
												}
										}
								}
						}
						return  "";
				}
				public byte[] GetCertificate ()
				{
						byte[] value = this.certificate;
						return value;
				}
				public void SetCertificate ( byte[] value )
				{
						this.certificate = value;
				}
				public bool IsClientCertRequired ()
				{
						bool value = this.clientCertRequired;
						return value;
				}
				public void SetClientCertRequired ( bool value )
				{
						this.clientCertRequired = value;
				}
				public string GetAllowedClients ()
				{
						string value = this.allowedClients;
						return value;
				}
				public void SetAllowedClients ( string value )
				{
						this.allowedClients = value;
				}
				public string GetBlockedClients ()
				{
						lock ( this.SyncRoot() )
						{
								string value = this.blockedClients;
								return value;
						}
				}
				public void SetBlockedClients ( string value )
				{
						lock ( this.SyncRoot() )
						{
								this.blockedClients = value;
						}
				}
				public int GetVerbosity ()
				{
						int value = this.verbosity;
						return value;
				}
				public virtual void SetVerbosity ( int value )
				{
						this.verbosity = value;
						// Also passes ProcessState.sl whether the new level is positive.
						ProcessState.sl( value > 0 );
				}
				public int GetDefaultConnectionTimeout ()
				{
						int value = this.defaultConnectionTimeout;
						return value;
				}
				public void SetDefaultConnectionTimeout ( int value )
				{
						this.defaultConnectionTimeout = value;
				}
				public virtual int GetDefaultIdleTimeout ()
				{
						int value = this.defaultIdleTimeout;
						return value;
				}
				public virtual void SetDefaultIdleTimeout ( int value )
				{
						this.defaultIdleTimeout = value;
				}
				public int GetDefaultMaxLineLength ()
				{
						int value = this.defaultMaxLineLength;
						return value;
				}
				public void SetDefaultMaxLineLength ( int value )
				{
						this.defaultMaxLineLength = value;
				}
				protected internal override bool HasCapacity ()
				{
						// Read without a lock; with the default limit of 100000, 99999 connections
						// give true and 100000 give false.
						bool hasCapacity =  this.Connections.Count < this.MaxConnections;
						return hasCapacity;
				}
				public override void Activate ( bool active )
				{
						// When eT() holds and eK() returns null, activation throws
						// CertificateException 282, so base.Activate is not reached.
						if ( active && eT() )
						{
								if ( eK() == null )
								{
										string message = "A valid certificate is required before the server can be activated.";
										throw new CertificateException( 282, message );
								}
								Connection.H( HasPendingStatus(), cO() );
						}
						base.Activate( active );
				}
				protected internal override bool TryAccept ( Socket socket )
				{
						bool[] accept;
						string connectionId;
						Connection connection;
						bool[] initial = new bool[]{
								this.Connections.Count < this.MaxConnections
						};
						accept = initial;
						// A blocked address is refused even when it also matches the allowed list,
						// since the blocked test is evaluated first.
						accept[ 0 ] = ! IsBlockedClient( SystemUtils.RemoteAddress( socket ) ) && IsAllowedClient( SystemUtils.RemoteAddress( socket ) );
						// The decision is passed as a one-element array so the event sink can
						// overturn it in place.
						OnClientCheck( SystemUtils.RemoteAddress( socket ) , SystemUtils.RemotePort( socket ) , accept );
						if ( accept[ 0 ] )
						{
								// The id joins the socket's hash code with the text of
								// ArrayCopy.F(); it becomes the Connections key and the id every
								// callback receives.
								connectionId = "" + socket.GetHashCode() + ArrayCopy.F();
								connection = this.CreateConnection( socket , connectionId );
								// Server settings are pushed onto the connection at accept time,
								// so changing an integer default such as the idle timeout
								// afterwards does not alter what this connection already holds.
								connection.N( false );
								connection.SetTimeoutValue( GetVerbosity() );
								connection.Ey( GetDefaultConnectionTimeout() );
								connection.lN( GetCertificate() );
								connection.Ec( IsClientCertRequired() );
								connection.yy( GetDefaultMaxLineLength() );
								connection.ys( sc() );
								connection.yt( sU() );
								connection.yo( sO() );
								connection.J( J() );
								connection.yq( sn() );
								connection.yD( sD() );
								connection.EK( this.eh() );
								connection.yu( sh() );
								connection.SetValueSlot( GetValueSlot() );
								connection.SetValueText( GetValueText() );
								connection.SetThreadCulture( GetThreadCulture() );
								connection.SetThreadUiCulture( this.IsMonoRuntime() );
								connection.yb( sY() );
								connection.EE( L() );
								connection.SetStatus( this.StatusFlags );
								connection.lh( cq() );
								connection.lb( cU() );
								connection.lD( cO() );
								connection.lq( cY() );
								connection.Ei( IsMacPlatform() );
								connection.Et( UpdateDeadline() );
								connection.Eh( this.HasPendingStatus() );
								connection.Es( this.GetValueText() );
								connection.lu( cD() );
								connection.Ev( eM() );
								connection.EG( eG() );
								connection.lh( cq() );
								connection.EP( false );
								connection.ly( eK() );
								connection.Eo( eq() );
								connection.b( IsPaused() );
								connection.Er( this );
								connection.EN( eI() );
								connection.aas = this.preferredDHGroupBits;
								connection.SetTimeoutSetting( GetDefaultIdleTimeout() );
								connection.EZ( ej() );
								connection.Ea( this.Y() );
								connection.Eb( ee() );
								connection.Ew( eD() );
								connection.ll( eZ() );
								// Registered before the work item is queued, so GetConnection and
								// the callbacks can find the connection as soon as it starts
								// running.
								SystemUtils.SyncSet( ( IDictionary )this.Connections , connectionId , connection );
								ThreadPool.QueueUserWorkItem( new WaitCallback( this.ProcessConnection ) , connection );
						}
						bool accepted = accept[ 0 ];
						return accepted;
				}
				/// <summary>
				/// Runs on a thread-pool thread. The UI culture name comes from IsMonoRuntime() and
				/// the culture name from GetThreadCulture(). A name CultureInfo rejects is
				/// swallowed, and a failure on the first also skips the second, leaving the
				/// thread's culture unchanged.
				/// </summary>
				protected internal virtual void ProcessConnection ( object state )
				{
						try
						{
								if ( ! ByteStringHelper.AN( IsMonoRuntime() ) )
								{
										Thread.CurrentThread.CurrentUICulture = new CultureInfo( IsMonoRuntime() );
								}
								if ( ! ByteStringHelper.AN( GetThreadCulture() ) )
								{
										Thread.CurrentThread.CurrentCulture = new CultureInfo( GetThreadCulture() );
								}
						}
						catch
						{
						}
						SocketConnection connection = ( SocketConnection )state;
						object connectionLock = connection.GetSyncRoot();
						bool lockTaken = false;
						try
						{
								// The connection's own sync root is held while P(true, false)
								// runs, and lockTaken makes Monitor.Exit happen only if the lock
								// was acquired.
								Monitor.Enter( connectionLock , ref lockTaken );
								connection.P( true , false );
						}
						finally
						{
								if ( lockTaken )
								{
										Monitor.Exit( connectionLock );
								}
						}
				}
				protected internal virtual Connection CreateConnection ( Socket socket , string connectionId )
				{
						// The connection shares the server's SyncRoot() and Options. An override
						// must still return a SocketConnection, because ProcessConnection and the
						// cipher-suite setting cast to that type.
						SocketConnection created = new SocketConnection( this , socket , this.SyncRoot() , connectionId );
						created.lJ( this.Options );
						Connection connection = created;
						return connection;
				}
				public void SetMaxConnections ( int value )
				{
						lock ( this.SyncRoot() )
						{
								this.MaxConnections = value;
						}
				}
				public int GetMaxConnections ()
				{
						lock ( this.SyncRoot() )
						{
								int value = this.MaxConnections;
								return value;
						}
				}
				protected internal Connection GetConnection ( object connectionId )
				{
						object entry = null;
						lock ( this.SyncRoot() )
						{
								entry = SystemUtils.SyncGet( this.Connections , connectionId );
						}
						// An unknown id, or one already removed, throws CertificateException 126
						// instead of returning null.
						if ( entry == null )
						{
								throw new CertificateException( 126, "Invalid connectionID." );
						}
						Connection connection = ( Connection )entry;
						return connection;
				}
				public bool IsValidHostPattern ( string pattern )
				{
						bool isHost = false;
						if ( ! pattern.Contains( ":" ) )
						{
								for ( int index = 0; index < pattern.Length; index++ )
								{
										if ( ( pattern[ index ] >= 'a' && pattern[ index ] <= 'z' ) || ( pattern[ index ] >= 'A' && pattern[ index ] <= 'Z' ) || pattern[ index ] == '-' )
										{
												isHost = true;
												break;
										}
								}
						}
						return isHost;
				}
				public bool IsAllowedClient ( string address )
				{
						// A null, "*" or blank list allows every address without looking at any
						// entry.
						if ( this.allowedClients == null || this.allowedClients.Equals( "*" ) || this.allowedClients.Trim().Equals( "" ) )
						{
								return true;
						}
						// Each entry is tried with WildcardMatcher.Matches first. A host-like
						// entry is then resolved through SystemUtils.ResolveAllAddresses, and each
						// resulting address is compared to the remote address by exact string
						// equality, so resolution runs again on every check.
						string[] entries = ByteStringHelper.H( this.allowedClients , "," );
						for ( int entryIndex = 0; entryIndex < entries.Length; entryIndex++ )
						{
								string entry = entries[ entryIndex ].Trim();
								if ( WildcardMatcher.Matches( address , entry ) )
								{
										return true;
								}
								if ( this.IsValidHostPattern( entry ) )
								{
										string[] resolved = SystemUtils.ResolveAllAddresses( entry );
										for ( int resolvedIndex = 0; resolvedIndex < resolved.Length; resolvedIndex++ )
										{
												if ( resolved[ resolvedIndex ].ToString().Equals( address ) )
												{
														return true;
												}
										}
								}
						}
						return false;
				}
				public bool IsBlockedClient ( string address )
				{
						string blocked = this.GetBlockedClients();
						// An empty list blocks nobody; unlike the allowed list, "*" gets no
						// shortcut and goes to WildcardMatcher.Matches like any other entry.
						if ( ByteStringHelper.AN( blocked ) )
						{
								return false;
						}
						string[] entries = ByteStringHelper.H( blocked , "," );
						for ( int entryIndex = 0; entryIndex < entries.Length; entryIndex++ )
						{
								string entry = entries[ entryIndex ].Trim();
								if ( WildcardMatcher.Matches( address , entry ) )
								{
										return true;
								}
								if ( this.IsValidHostPattern( entry ) )
								{
										string[] resolved = SystemUtils.ResolveAllAddresses( entry );
										for ( int resolvedIndex = 0; resolvedIndex < resolved.Length; resolvedIndex++ )
										{
												if ( resolved[ resolvedIndex ].ToString().Equals( address ) )
												{
														return true;
												}
										}
								}
						}
						return false;
				}
				protected internal virtual void OnClientCheck ( string address , int port , bool[] accept )
				{
						if ( this.eventSink != null )
						{
								// The sink may set accept[0] to change TryAccept's decision.
								this.eventSink.Es( address , port , accept );
						}
				}
				public void RemoveConnection ( object connectionId , int code , string description )
				{
						// For a known id, code 0 records the id in PendingRemovals and leaves it
						// in the table until ReleaseConnection, while any other code removes it
						// after the sink is notified. The notification runs outside the lock, and
						// unknown ids are ignored.
						if ( this.Connections.ContainsKey( connectionId ) )
						{
								if ( code == 0 )
								{
										lock ( this.SyncRoot() )
										{
												this.PendingRemovals.Add( connectionId );
										}
								}
								NotifyConnectionClosed( ( string )connectionId , code , description );
								lock ( this.SyncRoot() )
								{
										if ( code != 0 && this.Connections.ContainsKey( connectionId ) )
										{
												this.Connections.Remove( connectionId );
										}
								}
						}
				}
				protected internal virtual void NotifyConnectionClosed ( string connectionId , int code , string description )
				{
						if ( this.eventSink != null )
						{
								this.eventSink.Ei( connectionId , code , description );
						}
				}
				public void OnDataReceived ( object connectionId , byte[] data , bool endOfLine )
				{
						NotifyDataReceived( ( string )connectionId , data , endOfLine );
				}
				protected internal virtual void NotifyDataReceived ( string connectionId , byte[] data , bool endOfLine )
				{
						if ( this.eventSink != null )
						{
								this.eventSink.Eh( connectionId , data , endOfLine );
						}
				}
				public void ReleaseConnection ( object connectionId , int code , string description )
				{
						if ( this.Connections.ContainsKey( connectionId ) )
						{
								// Notifies first, then under SyncRoot() drops the id from
								// PendingRemovals through PendingRemovals.Y and removes it from
								// the table, which is what ends DisconnectAll's waits.
								NotifyDisconnected( ( string )connectionId , code , description );
								lock ( this.SyncRoot() )
								{
										if ( this.PendingRemovals.Contains( connectionId ) )
										{
												this.PendingRemovals.Y( connectionId );
										}
										this.Connections.Remove( connectionId );
								}
						}
				}
				protected internal virtual void NotifyDisconnected ( string connectionId , int code , string description )
				{
						if ( this.eventSink != null )
						{
								this.eventSink.Et( connectionId , code , description );
						}
				}
				public void OnClientIdle ( object connectionId )
				{
						NotifyClientIdle( ( string )connectionId );
				}
				public virtual void NotifyClientIdle ( string connectionId )
				{
						if ( this.eventSink != null )
						{
								this.eventSink.io( connectionId );
						}
				}
				public void LogMessage ( object connectionId , int level , string message )
				{
						WriteLog( ( string )connectionId , level , message );
				}
				protected internal virtual void WriteLog ( string connectionId , int level , string message )
				{
						if ( this.eventSink != null )
						{
								// The message is prefixed with the connection id, so OnResult's
								// messages arrive as "0: ..." with the result code as the level.
								this.eventSink.Eo( connectionId , level , connectionId + ": " + message );
						}
				}
				public override void OnResult ( int code , string message )
				{
						WriteLog( "0" , code , message );
				}
				public virtual void ForwardToListener ( object connectionId , string text )
				{
						// Each forwarder does nothing while Listener is null.
						if ( this.Listener != null )
						{
								this.Listener.OnNegotiated( ( string )connectionId , text );
						}
				}
				public virtual void ForwardDataToListener ( object connectionId , byte[] data , string first , string second , string third , bool[] accept )
				{
						if ( this.Listener != null )
						{
								// The accept array lets the listener answer in place; with no
								// listener it is left as the caller set it.
								this.Listener.OnCertificateRequest( ( string )connectionId , data , first , second , third , accept );
						}
				}
				public virtual void ForwardRequestToListener ( object connectionId , string first , string second , int[] numbers , string[] names , string[] values , string[] extras )
				{
						if ( this.Listener != null )
						{
								this.Listener.OnPeerParameters( ( string )connectionId , first , second , numbers , names , values , extras );
						}
				}
				internal override void WaitFor ( int timeout )
				{
						base.WaitFor( timeout );
						// After the base wait, each connection with a positive timeout setting is
						// waited on too, taken from a clone so the live table can change
						// meanwhile.
						Hashtable snapshot = ( Hashtable )this.Connections.Clone();
						IEnumerator keys = SystemUtils.EnumerateKeys( ( IDictionary )snapshot );
						while ( keys.MoveNext() )
						{
								object key = keys.Current;
								Connection connection = ( Connection )SystemUtils.SyncGet( snapshot , key );
								if ( connection != null && connection.GetTimeoutSetting() > 0 )
								{
										connection.WaitFor( timeout );
								}
						}
				}
		}
}
