/*
 * Runs one QUIC connection: it parses incoming datagrams, sorts their frames into stream,
 * flow-control, crypto and connection-close handling, and builds, pads and sends Initial,
 * Handshake and 1-RTT packets. Public methods such as Connect, QueueStreamWrite and AbortStream
 * pass their work to ExecuteAction under the lock ekt. ExecuteAction then waits by calling tI
 * until the connection or stream reaches the wanted state. A background sender thread runs
 * SenderLoop under the same lock. Each pass queues blocked and ACK frames, checks the loss timer
 * and sends one packet per space. Shared queues (pendingFrames, pendingPackets, scheduledStreams)
 * link the receive path, the loss and ACK callbacks and the sender.
 */
using System;
using System.Collections;
using System.Threading;

namespace Compression
{
internal class QuicConnection:QuicConnectionBase 
{
/// <summary>
/// Connection states. StopSenderThread sets StateIdle, and that value is also what ends
/// SenderLoop's outer loop.
/// </summary>
private const int StateIdle=0;
private const int StateInitial=1;
private const int StateRetried=2;
private const int StateHandshake=3;
private const int StateConnected=4;
private const int StateClosing=5;
private const int StateClosed=7;

/// <summary>
/// Action codes for ExecuteAction; the stream arguments for send and close reach it through the
/// pending* fields.
/// </summary>
private const int ActionConnect=0;
private const int ActionDisconnect=1;
private const int ActionSend=2;
private const int ActionCloseStream=4;

/// <summary>
/// Packet number space indexes; RequestProbe maps each to probeRequest as space plus one.
/// </summary>
private const int SpaceInitial=0;
private const int SpaceHandshake=1;
private const int SpaceApplication=2;

/// <summary>
/// QUIC frame type codes, compared with frame.j() in HandlePacket.
/// </summary>
private const int FrameTypePadding=0x00;
private const int FrameTypePing=0x01;
private const int FrameTypeAck=0x02;
private const int FrameTypeAckEcn=0x03;
private const int FrameTypeResetStream=0x04;
private const int FrameTypeStopSending=0x05;
private const int FrameTypeCrypto=0x06;
private const int FrameTypeNewToken=0x07;
private const int FrameTypeStream=0x08;
private const int FrameTypeMaxData=0x10;
private const int FrameTypeMaxStreamData=0x11;
private const int FrameTypeMaxStreamsBidi=0x12;
private const int FrameTypeMaxStreamsUni=0x13;
private const int FrameTypeDataBlocked=0x14;
private const int FrameTypeStreamDataBlocked=0x15;
private const int FrameTypeStreamsBlockedBidi=0x16;
private const int FrameTypeStreamsBlockedUni=0x17;
private const int FrameTypeNewConnectionId=0x18;
private const int FrameTypeRetireConnectionId=0x19;
private const int FrameTypePathChallenge=0x1a;
private const int FrameTypePathResponse=0x1b;
private const int FrameTypeConnectionClose=0x1c;
private const int FrameTypeApplicationClose=0x1d;
private const int FrameTypeHandshakeDone=0x1e;

/// <summary>
/// When null, IsServer() returns true, and SendPacket writes through o() instead of a datagram
/// sender.
/// </summary>
private DatagramSender sender;
private long quicVersion;
private bool reservedFlag;
private TlsHandler tls;
private TransportParameters localParameters;
private TransportParameters peerParameters;
private PacketNumberTracker idTracker;
private StreamManager streams;
private PacketNumberSpaces packetSpaces;
private PendingCryptoData cryptoData;
private CongestionController congestion;
private LossDetector lossDetector;
private ConnectionFlowControl flowControl;
private bool secondaryFlag;
private int state;
private Thread senderThread;
/// <summary>
/// 0 asks for a normal sender pass; 1, 2 and 3 force a probe in the Initial, Handshake or
/// Application space. SenderLoop resets it to 0 after every pass.
/// </summary>
private int probeRequest;
/// <summary>
/// SendPacket clears this on error 135 and EnableFlush sets it again. While false, SendPacket waits
/// and GetAvailableSendWindow reports 0.
/// </summary>
private bool flushEnabled;
private bool handshakeComplete;
private bool handshakeAcked;
/// <summary>
/// The table and the list are kept in step: ScheduleStream adds to both, and every removal from the
/// list either re-adds the stream or removes its id.
/// </summary>
private Hashtable scheduledStreamIds;
private HeaderCollection scheduledStreams;
/// <summary>
/// pendingFrames holds loose frames for the next 1-RTT packet; pendingPackets holds complete
/// Initial and Handshake packets waiting to be sent.
/// </summary>
private HeaderCollection pendingFrames;
private HeaderCollection pendingPackets;
private bool initialKeyDiscarded;
private bool handshakeKeyDiscarded;
/// <summary>
/// idleTimeout is -1 until the transport parameters are applied, and 0 means no idle limit.
/// idleTimerStart restarts on every handled packet, and pendingIdleReset arms one more restart on
/// the next sent packet for which packet.l() holds.
/// </summary>
private long idleTimeout;
private long pendingIdleReset;
private long idleTimerStart;
/// <summary>
/// Placed in every Initial packet; a verified Retry packet replaces it.
/// </summary>
private byte[] token;
/// <summary>
/// The two data limits go to ConnectionFlowControl in InitializeState; the stream window values are
/// only exposed through getters.
/// </summary>
private long initialMaxData;
private long maxData;
private long initialStreamWindow;
private long maxStreamWindow;
private bool keepAlive;
private bool logCongestionControl;
private bool logFlowControl;
private bool logRtt;
private bool logLossDetection;
private bool logReceivedPackets;
private bool useBidirectionalStream;
private int connectionTimeout;
private int maxCloseDelay;
/// <summary>
/// One 1500-byte buffer, reset and refilled for every outgoing packet.
/// </summary>
private PacketBuffer sendBuffer;
/// <summary>
/// These reassemble CRYPTO frame data separately for the Initial and Handshake spaces.
/// </summary>
private CryptoStreamBuffer initialCryptoBuffer;
private CryptoStreamBuffer handshakeCryptoBuffer;
/// <summary>
/// Whole datagrams that arrived before their keys were ready; ProcessQueuedPackets replays them.
/// </summary>
private HeaderCollection queuedHandshakePackets;
private HeaderCollection queuedAppPackets;
/// <summary>
/// These carry the arguments of QueueStreamWrite and AbortStream into ExecuteAction, which takes
/// only an action code.
/// </summary>
private long pendingStreamId;
private byte[] pendingBuffer;
private int pendingOffset;
private int pendingLength;
private bool pendingFin;
/// <summary>
/// While true, ActionSend uses WriteStreamDirect even when HZ() is positive.
/// </summary>
private bool inlineSend;
private long pendingErrorCode;

public QuicConnection(object parent, object context, DatagramSender datagramSender): base(parent, context)
{
// Defaults come first. The datagram sender is stored last, and InitializeState then rebuilds the
// per-connection components created above, keeping localParameters and the configuration values.
sender=null;
quicVersion=1;
reservedFlag=false;
tls=null;
localParameters=new TransportParameters();
peerParameters=null;
idTracker=new PacketNumberTracker();
streams=null;
packetSpaces=null;
cryptoData=null;
congestion=new CongestionController();
lossDetector=null;
flowControl=null;
secondaryFlag=false;
state=StateIdle;
senderThread=null;
probeRequest=0;
flushEnabled=true;
handshakeComplete=false;
handshakeAcked=false;
scheduledStreamIds=new Hashtable();
scheduledStreams=new HeaderCollection();
pendingFrames=new HeaderCollection();
pendingPackets=new HeaderCollection();
initialKeyDiscarded=false;
handshakeKeyDiscarded=false;
idleTimeout=-1;
pendingIdleReset=-1;
idleTimerStart=-1;
token=ByteDefaults.ekh;
initialMaxData=524288;
maxData=15728640;
initialStreamWindow=524288;
maxStreamWindow=6291456;
keepAlive=false;
logCongestionControl=true;
logFlowControl=true;
logRtt=true;
logLossDetection=true;
logReceivedPackets=true;
useBidirectionalStream=true;
connectionTimeout=0;
maxCloseDelay=3;
sendBuffer=new PacketBuffer(new byte [ 1500 ]);
initialCryptoBuffer=new CryptoStreamBuffer();
handshakeCryptoBuffer=new CryptoStreamBuffer();
queuedHandshakePackets=new HeaderCollection();
queuedAppPackets=new HeaderCollection();
pendingStreamId=0;
pendingBuffer=null;
pendingOffset=0;
pendingLength=0;
pendingFin=false;
inlineSend=false;
pendingErrorCode=0;
sender=datagramSender;
InitializeState();
}

public HeaderCollection GetPendingFrames()
{
return streams.a();
}

public bool IsConnected()
{
return state==StateConnected;
}

public void SetApplicationProtocol(string protocol)
{
tls.i(protocol);
}

public int GetLocalMaxStreams()
{
return localParameters.v;
}

public long GetInitialStreamWindow()
{
return initialStreamWindow;
}

public long GetMaxStreamWindow()
{
return maxStreamWindow;
}

/// <summary>
/// Restores three settings to their defaults and rebuilds all connection state; the logging and
/// keep-alive flags are left as they are.
/// </summary>
public override void ResetConnection()
{
connectionTimeout=0;
useBidirectionalStream=true;
maxCloseDelay=3;
InitializeState();
}

public void DisconnectIfConnected()
{
if(!IsConnected())
{
return;
}
ExecuteAction(ActionDisconnect);
}

/// <summary>
/// The stream kind follows useBidirectionalStream, so this opens a unidirectional stream when that
/// setting is false. A null from the stream manager means the stream limit is reached and becomes
/// error 202.
/// </summary>
public long OpenBidirectionalStream()
{
QuicStream stream=streams.X(useBidirectionalStream, IsServer());
if(stream==null)
{
throw new PgpException(202, "The number of streams created exceeded the maximum allowed value");
}
return stream.m();
}

public long OpenUnidirectionalStream()
{
QuicStream stream=streams.X(false, IsServer());
if(stream==null)
{
throw new PgpException(202, "The number of streams created exceeded the maximum allowed value");
}
return stream.m();
}

public void SendOnStream(long streamId, byte[] data, int offset, int length)
{
if(data==null||data.Length==0)
{
return;
}
QueueStreamWrite(streamId, data, offset, length, false);
}

/// <summary>
/// The lock spans both the field writes and ExecuteAction, so another writer cannot overwrite the
/// pending* arguments before they are read.
/// </summary>
public void QueueStreamWrite(long streamId, byte[] data, int offset, int length, bool fin)
{
lock(ekt)
{
pendingStreamId=streamId;
pendingBuffer=data;
pendingOffset=offset;
pendingLength=length;
pendingFin=fin;
ExecuteAction(ActionSend);
}
}

/// <summary>
/// The finally block restores inlineSend even when the write throws, so later QueueStreamWrite
/// calls go back to the HZ()-based choice.
/// </summary>
public void SendStreamDataInline(long streamId, byte[] data, int offset, int length, bool fin)
{
inlineSend=true;
try
{
QueueStreamWrite(streamId, data, offset, length, fin);
}
finally
{
inlineSend=false;
}
}

public void AbortStream(long streamId, long errorCode)
{
pendingStreamId=streamId;
pendingErrorCode=errorCode;
ExecuteAction(ActionCloseStream);
}

public void Connect(string host, int port)
{
if(IsConnected())
{
return;
}
tG(host);
tl(port);
ExecuteAction(ActionConnect);
}

/// <summary>
/// The limit is passed when idleTimeout plus idleTimerStart is below ArrayCopier.m(). For example,
/// a timeout of 30000 with a start of 1000 throws once m() exceeds 31000. idleTimerStart is zeroed
/// before throwing, so the check does not fire again until a packet restarts the timer.
/// </summary>
internal override void CheckIdleTimeout(int timeout)
{
base.CheckIdleTimeout(timeout);
if(idleTimeout>0&&idleTimerStart>0&&idleTimeout+idleTimerStart<ArrayCopier.m())
{
idleTimerStart=0;
throw new PgpException(1005, "Idle timeout");
}
}

/// <summary>
/// Each branch returns the current value as text when parameter.X() holds and otherwise stores
/// parameter.e() or parameter.a(), falling through to return an empty string. IdleTimeout writes
/// the local transport parameter, which ApplyPeerTransportParameters later combines with the peer's
/// value.
/// </summary>
protected internal override string GetTransportParameter(ConfigReader parameter)
{
if(parameter.a("ConnectionTimeout"))
{
if(parameter.X())
{
return connectionTimeout.ToString();
}
connectionTimeout=parameter.e();
}
else if(parameter.a("IdleTimeout"))
{
if(parameter.X())
{
return localParameters.gvh.ToString();
}
localParameters.gvh=parameter.e();
}
else if(parameter.a("KeepAlive"))
{
if(parameter.X())
{
return keepAlive?"True":"False";
}
keepAlive=parameter.a();
}
else if(parameter.a("LogCongestionControl"))
{
if(parameter.X())
{
return logCongestionControl?"True":"False";
}
logCongestionControl=parameter.a();
}
else if(parameter.a("LogFlowControl"))
{
if(parameter.X())
{
return logFlowControl?"True":"False";
}
logFlowControl=parameter.a();
}
else if(parameter.a("LogRTT"))
{
if(parameter.X())
{
return logRtt?"True":"False";
}
logRtt=parameter.a();
}
else if(parameter.a("LogLossDetection"))
{
if(parameter.X())
{
return logLossDetection?"True":"False";
}
logLossDetection=parameter.a();
}
else if(parameter.a("LogReceivedPackets"))
{
if(parameter.X())
{
return logReceivedPackets?"True":"False";
}
logReceivedPackets=parameter.a();
}
else if(parameter.a("UseBidirectionalStream"))
{
if(parameter.X())
{
return useBidirectionalStream?"True":"False";
}
useBidirectionalStream=parameter.a();
}
else if(parameter.a("MaxCloseDelay"))
{
if(parameter.X())
{
return maxCloseDelay.ToString();
}
maxCloseDelay=parameter.e();
}
else if(parameter.X()&&(parameter.a("SSLNegotiatedVersion")||parameter.a("SSLNegotiatedCipher")||parameter.a("SSLNegotiatedCipherEncAlg")||parameter.a("SSLNegotiatedCipherSuite")||parameter.a("SSLNegotiatedKeySize")||parameter.a("SSLNegotiatedKeyExchange")||parameter.a("SSLNegotiatedKeyExchangeSize")))
{
Hashtable negotiated=null;
if(tls!=null)
{
negotiated=tls.k();
}
if(negotiated==null)
{
return "";
}
// SSLNegotiatedCipherEncAlg has no entry of its own and reports the SSLNegotiatedCipher value.
if(parameter.a("SSLNegotiatedCipherEncAlg")&&negotiated.ContainsKey("SSLNegotiatedCipher"))
{
return (string)EdiHashLookup.a(negotiated, "SSLNegotiatedCipher");
}
if(!negotiated.ContainsKey(parameter.B()))
{
return "";
}
return (string)EdiHashLookup.a(negotiated, parameter.B());
}
else
{
return base.GetTransportParameter(parameter);
}
return "";
}

protected internal bool IsServer()
{
return sender==null;
}

/// <summary>
/// Packets are parsed only when IsServer() holds. A datagram can hold several coalesced packets, so
/// the loop runs until the buffer is used up. Any exception outside the per-packet parse goes to
/// SE.
/// </summary>
public override void ProcessDatagram(byte[] datagram, string remoteHost, int remotePort)
{
try
{
PacketBuffer buffer=new PacketBuffer(datagram);
tG(remoteHost);
tl(remotePort);
if(IsServer())
{
while(buffer.h()>0)
{
// Until the handshake completes, a packet whose keys are not ready (type 224 checked with tls.l,
// type 64 with tls.G) causes a copy of the whole datagram to be queued and the rest of it to be
// skipped.
if(!handshakeComplete)
{
int packetType=QuicPacket.D(buffer);
if(packetType==224&&!tls.l())
{
queuedHandshakePackets.Add(ArrayUtilities.Q(datagram));
LogDebug("Queueing handshake packet ("+datagram.Length+"bytes) for later decryption");
return;
}
if(packetType==64&&!tls.G())
{
queuedAppPackets.Add(ArrayUtilities.Q(datagram));
LogDebug("Queueing app packet ("+datagram.Length+"bytes) for later decryption");
return;
}
}
QuicPacket packet;
try
{
packet=QuicPacket.j(buffer, tls);
}
catch(Exception parseError)
{
CloseWithError(PgpException.P(parseError), "Failed to parse the received packet: "+PgpException.o(parseError));
return;
}
HandlePacket(packet);
}
}
}
catch(Exception ex)
{
SE(ex);
}
}

private void ExecuteAction(int action)
{
// Every action holds ekt for its whole run, and the waits inside call tI while holding it.
lock(ekt)
{
tO();
switch(action)
{
case ActionConnect:
{
// InitializeState clears everything from any earlier attempt. The deadline defaults to 60000 past
// ArrayCopier.m(); otherwise it is connectionTimeout, or failing that HZ(), multiplied by 1000.
// For example, a connectionTimeout of 5 gives m()+5000.
if(IsConnected())
{
return;
}
LogInfo("Start to connect to the remote server");
InitializeState();
long deadline=ArrayCopier.m()+60000;
if(connectionTimeout>0)
{
deadline=ArrayCopier.m()+connectionTimeout*1000;
}
else if(HZ()>0)
{
deadline=ArrayCopier.m()+HZ()*1000;
}
state=StateInitial;
// The sender thread is started only when qOI() is false, and SendHandshakePackets only queues the
// Initial packet in pendingPackets for the sender to send.
if(!qOI())
{
LZ(true);
StartSenderThread();
}
SendHandshakePackets(null);
while(!IsConnected()&&ArrayCopier.m()<deadline)
{
tI();
}
// On timeout the sender thread is stopped and LZ(false) is called before error 201 is thrown, so a
// later Connect starts clean.
if(!IsConnected())
{
StopSenderThread();
LZ(false);
throw new PgpException(201, "Connection timeout");
}
LogInfo("Connected to the remote server successfully");
break;
}
case ActionSend:
{
if(!IsConnected())
{
throw new PgpException(1006, "Action impossible while not connected.");
}
QuicStream stream=streams.P(pendingStreamId);
if(stream==null)
{
throw new PgpException(202, "invalid stream id");
}
// The blocking writer is used only when HZ() is positive and the call did not come through
// SendStreamDataInline.
if(!inlineSend&&HZ()>0)
{
WriteStreamBlocking(stream, pendingBuffer, pendingOffset, pendingLength, pendingFin);
}
else
{
WriteStreamDirect(stream, pendingBuffer, pendingOffset, pendingLength, pendingFin);
}
break;
}
case ActionCloseStream:
{
LogInfo("Close stream: "+pendingStreamId+", Error: "+pendingErrorCode);
QuicStream stream=streams.P(pendingStreamId);
if(stream==null)
{
throw new PgpException(202, "invalid stream id");
}
// When stream.Vj() holds, the error code is applied and the stream is scheduled so the sender
// emits it; the action then waits until the stream manager no longer returns the stream. The
// stream is removed afterwards in both cases.
if(stream.Vj())
{
stream.h(pendingErrorCode);
ScheduleStream(stream);
while(streams.P(stream.m())!=null)
{
tI();
}
}
streams.k(stream.m());
break;
}
case ActionDisconnect:
{
LogInfo("Start to disconnect from the remote server");
// A local close sends application close frame type 0x1d with error code 0 and an empty reason.
ConnectionCloseFrame closeFrame=new ConnectionCloseFrame(FrameTypeApplicationClose, 0L, "", 0);
CloseConnection(true, closeFrame);
LogInfo("Disconnect from the remote server successfully");
break;
}
}
}
}

/// <summary>
/// Loops until no data is left to hand over and stream.Vi() no longer holds, calling tI while Vi()
/// still holds. written grows by stream.y() after each attempt, so a partial write resumes at
/// offset+written.
/// </summary>
private void WriteStreamBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
{
int written=0;
while(true)
{
if(written<length&&!stream.w())
{
try
{
ScheduleStream(stream);
stream.j(data, offset+written, length-written, fin);
}
catch(PgpException ex)
{
if(ex.y()!=135)
{
throw;
}
while(!stream.z())
{
tI();
}
}
written+=stream.y();
}
else if(stream.Vi())
{
tI();
}
else
{
break;
}
}
}

/// <summary>
/// Schedules the stream before writing, so the sender thread takes the new data on its next pass.
/// </summary>
private void WriteStreamDirect(QuicStream stream, byte[] data, int offset, int length, bool fin)
{
ScheduleStream(stream);
stream.j(data, offset, length, fin);
}

private void FailConnection(string reason)
{
}

/// <summary>
/// IsConnected() is read before StopSenderThread because that call sets the state to idle. A local
/// close sends the close frame and lingers. A peer close with the connection up throws the peer's
/// code and reason, but only after the finally block has run.
/// </summary>
private void CloseConnection(bool local, ConnectionCloseFrame closeFrame)
{
try
{
bool connected=IsConnected();
StopSenderThread();
if(local)
{
SendPacket(CreateOneRttPacket(closeFrame));
state=StateClosing;
}
else
{
if(!connected)
{
return;
}
throw new PgpException((int)closeFrame.S, closeFrame.j());
}
// The linger time is three times congestion.l applied to the peer's parameter S, or to 0 before
// the peer's parameters are known. It is capped at maxCloseDelay*1000 unless maxCloseDelay is
// negative. For example, a computed 4500 with the default 3 becomes 3000.
long delay=3*congestion.l(GetPeerTransportParameters()==null?0:GetPeerTransportParameters().S);
if(maxCloseDelay>=0&&delay>maxCloseDelay*1000)
{
delay=maxCloseDelay*1000;
}
long deadline=delay+ArrayCopier.m();
while(ArrayCopier.m()<deadline)
{
tI();
}
}
finally
{
try
{
streams.c();
}
catch(Exception)
{
}
try
{
base.LZ(false);
}
catch(Exception)
{
}
state=StateClosed;
OnConnectionClosed((int)closeFrame.S, ArrayUtilities.iH(closeFrame.U));
}
}

/// <summary>
/// After the packet-type checks decide whether to drop the packet, its frames are handled in order.
/// cryptoData.c then records the packet, and the idle timer restarts when an idle limit is set.
/// </summary>
private void HandlePacket(QuicPacket packet)
{
if(HL()>=2)
{
LogVerbose("<=="+packet.ToString());
}
if(packet is InitialPacket)
{
// An Initial packet with no frames, or one arriving after the Initial keys were discarded, is
// dropped before idTracker sees it.
if(packet.G()==0)
{
LogVerbose("Receive Initial packet without any frames, drop it");
return;
}
if(initialKeyDiscarded)
{
LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
return;
}
InitialPacket initialPacket=(InitialPacket)packet;
idTracker.m(initialPacket.m());
}
else if(packet is RetryPacket)
{
RetryPacket retryPacket=(RetryPacket)packet;
if(state!=StateInitial)
{
CloseWithError(1002, "Ignore duplicated RETRY packet.");
return;
}
byte[] retryData=retryPacket.j();
byte[] integrityTag=retryPacket.N();
byte[] originalId=idTracker.e();
byte[] expectedTag=tls.j(originalId, retryData);
// The received tag is compared through ResultBuffer.k with the one tls.j computes over the
// original id and the retry data.
if(!ResultBuffer.k(integrityTag, expectedTag))
{
FailConnection("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
return;
}
packetSpaces=new PacketNumberSpaces(this);
idTracker.m(retryPacket.m());
token=retryPacket.i();
state=StateRetried;
SendHandshakePackets(null);
return;
}
else if(packet is HandshakePacket)
{
if(handshakeKeyDiscarded)
{
LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
return;
}
state=StateHandshake;
}
else if(packet is VersionNegotiationPacket)
{
CloseWithError(0, "Version negotiate is not supported, drop the connect");
throw new PgpException(1999, "Unsupported QUIC version");
}
HeaderCollection frames=packet.v();
for(int i=0;i<frames.Count;i++)
{
QuicFrame frame=(QuicFrame)frames[i];
switch(frame.j())
{
case FrameTypePadding:
case FrameTypePing:
break;
// An ACK received in the Handshake space sets handshakeAcked, which IsReadyToSend checks on the
// IsServer() side.
case FrameTypeAck:
if(packet.qqI()==SpaceHandshake)
{
handshakeAcked=true;
}
packetSpaces.X(packet.qqI(), (AckFrame)frame, ArrayCopier.m());
break;
case FrameTypeAckEcn:
CloseWithError(1999, "Receive unsupported frame: ACK_ECN");
break;
case FrameTypeResetStream:
{
ResetStreamFrame resetFrame=(ResetStreamFrame)frame;
QuicStream stream=streams.P(resetFrame.w);
if(stream==null)
{
CloseWithError(1001, "Received a RESET_STREAM for an unknow stream: "+resetFrame.w);
}
else
{
stream.G(resetFrame);
}
break;
}
case FrameTypeStopSending:
{
// The ACK lookup runs before the stream check, but OnPacketsAcked is called only when the stream
// exists. The stream also leaves both scheduling structures so the sender stops picking it.
StopSendingFrame stopFrame=(StopSendingFrame)frame;
HeaderCollection ackedPackets=packetSpaces.T(stopFrame.a);
QuicStream stream=streams.P(stopFrame.a);
if(stream==null)
{
CloseWithError(1001, "Received a STOP_SENDING for an unknow stream: "+stopFrame.a);
}
else
{
OnPacketsAcked(ackedPackets);
stream.e(stopFrame);
scheduledStreamIds.Remove(stream.m());
for(int index=0;index<scheduledStreams.Count;index++)
{
QuicStream scheduled=(QuicStream)scheduledStreams[index];
if(scheduled.m()==stream.m())
{
scheduledStreams.RemoveAt(index);
break;
}
}
}
break;
}
case FrameTypeCrypto:
{
CryptoFrame cryptoFrame=(CryptoFrame)frame;
if(packet is InitialPacket||packet is HandshakePacket)
{
CryptoStreamBuffer buffer=packet is InitialPacket?initialCryptoBuffer:handshakeCryptoBuffer;
// A result of -1 is logged as a duplicate and 1 as out of order; anything else means contiguous
// data is ready and goes to tls.X.
int result=buffer.c(cryptoFrame.X, cryptoFrame.U);
if(result==-1)
{
LogVerbose("Duplicated Crypto frame: "+cryptoFrame.ToString());
}
else if(result==1)
{
LogVerbose("Out of order Crypto frame: "+cryptoFrame.ToString());
}
else
{
byte[] data=buffer.e();
tls.X(data);
// Once all Initial crypto data has been consumed (the buffer total matches the bytes just read),
// queued Handshake datagrams are replayed.
if(packet is InitialPacket&&initialCryptoBuffer.m()==data.Length)
{
ProcessQueuedPackets(SpaceHandshake);
}
if(packet is HandshakePacket)
{
ApplyPeerTransportParameters();
}
}
}
if(packet is ZeroRttPacket)
{
OnError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
}
break;
}
case FrameTypeNewToken:
if(IsServer())
{
LogVerbose("Receive NEW_TOKEN frame, ignore it");
}
else
{
OnError(1001, "Ignore NEW_TOKEN frame sent by the client.");
}
break;
// The eight codes 0x08 to 0x0f are STREAM frame variants and are handled alike.
case FrameTypeStream:
case FrameTypeStream+1:
case FrameTypeStream+2:
case FrameTypeStream+3:
case FrameTypeStream+4:
case FrameTypeStream+5:
case FrameTypeStream+6:
case FrameTypeStream+7:
{
StreamFrame streamFrame=(StreamFrame)frame;
QuicStream stream=streams.P(streamFrame.w);
// An unknown id is either a stream that was already removed, whose frame is ignored, or a new
// stream opened here. A null from streams.X drops the frame.
if(stream==null)
{
if(streams.i(streamFrame.w))
{
LogVerbose("Recv STREAM frame for an old stream: "+streamFrame.w+", ignore it");
break;
}
LogVerbose("Open stream: "+streamFrame.w);
stream=streams.X(streamFrame.w);
if(stream==null)
{
LogVerbose("Cannot create the stream for '"+streamFrame.w+"'");
break;
}
}
if(!(streamFrame.X()&&streamFrame.g!=0))
{
OnStreamCreated(streamFrame.w);
}
if(streamFrame.B.Length>0)
{
// stream.m returns null when no data can be delivered yet; the window credit below follows the
// frame size either way.
byte[] data=stream.m(streamFrame);
if(data!=null)
{
OnStreamData(streamFrame.w, data, 0, data.Length);
}
stream.c().ZR(streamFrame.B.Length);
}
// The stream ends and is removed only when the frame passes streamFrame.k() and the stream's o()
// returns 3.
if(streamFrame.k()&&stream.o()==3)
{
OnStreamEnded(streamFrame.w);
streams.k(streamFrame.w);
}
break;
}
case FrameTypeMaxData:
{
MaxDataFrame maxDataFrame=(MaxDataFrame)frame;
flowControl.j(maxDataFrame.g);
break;
}
case FrameTypeMaxStreamData:
{
MaxStreamDataFrame maxStreamDataFrame=(MaxStreamDataFrame)frame;
QuicStream stream=streams.P(maxStreamDataFrame.K);
if(stream==null)
{
LogVerbose("Received a MAX_STREAM_DATA frame for an unknown stream: "+maxStreamDataFrame.K+", ignore it");
}
else
{
stream.c().j(maxStreamDataFrame.V);
}
break;
}
case FrameTypeMaxStreamsBidi:
{
MaxStreamsFrame maxStreamsFrame=(MaxStreamsFrame)frame;
// Only a MAX_STREAMS value above the current limit is applied; smaller or equal values are logged
// and ignored.
if(maxStreamsFrame.r>streams.y())
{
streams.w(maxStreamsFrame.r);
}
else
{
LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
}
break;
}
case FrameTypeMaxStreamsUni:
{
MaxStreamsFrame maxStreamsFrame=(MaxStreamsFrame)frame;
if(maxStreamsFrame.r>streams.h())
{
streams.T(maxStreamsFrame.r);
}
else
{
LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
}
break;
}
case FrameTypeDataBlocked:
// A MAX_DATA frame is queued only when flowControl.G() holds.
if(flowControl.G())
{
QueueFlowControlFrame(false, -1);
}
else
{
LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
}
break;
case FrameTypeStreamDataBlocked:
{
StreamDataBlockedFrame blockedFrame=(StreamDataBlockedFrame)frame;
QuicStream stream=streams.P(blockedFrame.x);
if(stream==null)
{
CloseWithError(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: "+blockedFrame.x);
}
else if(stream.c().P())
{
QueueFlowControlFrame(true, blockedFrame.x);
}
else
{
LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: "+blockedFrame.x+", but the receive window is large enough, ignore it");
}
break;
}
case FrameTypeStreamsBlockedBidi:
OnError(1999, "Received STREAMS_BLOCKED frame");
break;
case FrameTypeStreamsBlockedUni:
OnError(1999, "Received STREAMS_BLOCKED frame");
break;
case FrameTypeNewConnectionId:
{
NewConnectionIdFrame newIdFrame=(NewConnectionIdFrame)frame;
idTracker.m(newIdFrame.g, newIdFrame.x);
break;
}
case FrameTypeRetireConnectionId:
CloseWithError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
break;
case FrameTypePathChallenge:
CloseWithError(1999, "Receive unsupported frame: PATH_CHALLENGE");
break;
case FrameTypePathResponse:
CloseWithError(1999, "Receive unsupported frame: PATH_RESPONSE");
break;
case FrameTypeConnectionClose:
case FrameTypeApplicationClose:
CloseConnection(false, (ConnectionCloseFrame)frame);
break;
// HANDSHAKE_DONE completes the handshake only on the IsServer() side.
case FrameTypeHandshakeDone:
if(IsServer())
{
MarkHandshakeComplete();
state=StateConnected;
OnConnected(0, "OK");
}
else
{
OnError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
}
break;
default:
break;
}
}
cryptoData.c(packet);
if(idleTimeout>0)
{
idleTimerStart=ArrayCopier.m();
pendingIdleReset=idleTimerStart;
}
}

/// <summary>
/// Reports through OnError and logs at info level, but does not close or change state.
/// </summary>
public void CloseWithError(int code, string message)
{
OnError(code, message);
LogInfo("ERROR: "+message);
}

public void LogDebug(string message)
{
if(HL()>=3)
{
OnLog(3, message, "DEBUG");
}
}

public void LogVerbose(string message)
{
if(HL()>=2)
{
OnLog(2, message, "VERB");
}
}

public void LogInfo(string message)
{
if(HL()>=1)
{
OnLog(1, message, "INFO");
}
}

/// <summary>
/// These require fyj to be at least 3 and the matching Log* setting to be on.
/// </summary>
public bool ShouldLogCongestionControl()
{
return fyj>=3&&logCongestionControl;
}

public bool ShouldLogFlowControl()
{
return fyj>=3&&logFlowControl;
}

public bool ShouldLogRtt()
{
return fyj>=3&&logRtt;
}

public bool ShouldLogLossDetection()
{
return fyj>=3&&logLossDetection;
}

public bool ShouldLogReceivedPackets()
{
return fyj>=3&&logReceivedPackets;
}

private void StartSenderThread()
{
// SenderLoop clears senderThread on exit, and StopSenderThread waits for that.
senderThread=new Thread(new ThreadStart(SenderLoop));
senderThread.IsBackground=ekw;
senderThread.Name="QUIC-Sender-Thread";
senderThread.Start();
}

/// <summary>
/// The state is set to idle before waiting, and that is what ends the SenderLoop loop.
/// </summary>
private void StopSenderThread()
{
state=StateIdle;
lock(ekt)
{
while(senderThread!=null)
{
tI();
}
}
}

private void SenderLoop()
{
while(state!=StateIdle)
{
// Each pass runs under ekt, so it cannot interleave with ExecuteAction, RequestProbe or
// QueueStreamWrite.
lock(ekt)
{
QueueBlockedFrames();
QueuePendingAcks();
CheckLossTimer();
bool sent=false;
switch(probeRequest)
{
case 0:
// The `||` short-circuits, so once one space has sent, the later spaces wait for the next pass.
// Before the handshake completes, only a queued ACK can go out in a 1-RTT packet.
sent=SendForSpace(SpaceInitial, false);
sent=sent||SendForSpace(SpaceHandshake, false);
if(handshakeComplete)
{
sent=sent||SendForSpace(SpaceApplication, false);
}
else
{
sent=sent||SendPendingAck();
}
break;
case 1:
sent=SendForSpace(SpaceInitial, true);
break;
case 2:
sent=SendForSpace(SpaceHandshake, true);
break;
case 3:
sent=SendForSpace(SpaceApplication, true);
break;
}
probeRequest=0;
// Keep-alive: with nothing sent and under 1000 left before the idle limit, a forced application
// send goes out, and it becomes a PING when nothing is queued. For example, a limit of 30000
// started at t gives 500 left at t+29500.
if(!sent&&idleTimeout>0&&idleTimerStart>0&&keepAlive)
{
long remaining=(idleTimeout+idleTimerStart)-ArrayCopier.m();
if(remaining>0&&remaining<1000)
{
sent=SendForSpace(SpaceApplication, true);
}
}
if(!sent)
{
// Waiting happens only after an idle pass; a pass that sent something loops at once.
int wait=GetSenderWaitTime();
if(wait>0)
{
EdiHashLookup.B(ekt, wait);
}
}
}
}
LogDebug("Sender thread exited.");
senderThread=null;
}

/// <summary>
/// 0 before the handshake completes, 20 when cryptoData.y() is 0, otherwise the time since that
/// value capped at 20. For example, 7 gives a wait of 7.
/// </summary>
private int GetSenderWaitTime()
{
if(!handshakeComplete)
{
return 0;
}
long lastTime=cryptoData.y();
if(lastTime==0)
{
return 20;
}
return Math.Min(20, (int)(ArrayCopier.m()-lastTime));
}

/// <summary>
/// With force set, a PING goes out when there was nothing else to send, so a forced call always
/// returns true.
/// </summary>
private bool SendForSpace(int space, bool force)
{
bool sent=false;
if(space==SpaceInitial||space==SpaceHandshake)
{
sent=ResendHandshakePacket(space, force);
}
else if(space==SpaceApplication)
{
sent=SendAppPacket();
}
if(sent)
{
return true;
}
if(!force)
{
return false;
}
SendPing(space);
return true;
}

/// <summary>
/// Pulls the most recently queued ACK frame; older ACK frames stay queued.
/// </summary>
private bool SendPendingAck()
{
AckFrame ack=null;
for(int i=pendingFrames.Count-1;i>=0;i--)
{
QuicFrame frame=(QuicFrame)pendingFrames[i];
if(frame is AckFrame)
{
ack=(AckFrame)frame;
pendingFrames.RemoveAt(i);
break;
}
}
if(ack==null)
{
return false;
}
QuicPacket packet=CreateOneRttPacket(ack);
SendPacket(packet);
return true;
}

/// <summary>
/// Sends the first queued packet of the space. With none queued and force set, it rebuilds a packet
/// from packetSpaces.D(space), dropping the last ACK frame found, appends it and sends it; the
/// index saved before the append points at that packet.
/// </summary>
private bool ResendHandshakePacket(int space, bool force)
{
int index=FindPacketIndex(pendingPackets, space);
if(index<0)
{
if(!force)
{
return false;
}
SentPacketInfo sentInfo=packetSpaces.D(space);
if(sentInfo==null)
{
return false;
}
index=pendingPackets.Count;
HeaderCollection frames=sentInfo.T().v();
for(int i=frames.Count-1;i>=0;i--)
{
if(frames[i] is AckFrame)
{
frames.RemoveAt(i);
break;
}
}
QuicPacket resent;
if(space!=SpaceInitial)
{
resent=CreateHandshakePacket(frames);
}
else
{
resent=CreateInitialPacket(frames);
}
if(ShouldLogLossDetection())
{
LogDebug("PTO timeout during handshake, resent an unacked packet: "+sentInfo.T().ToString());
}
pendingPackets.Add(resent);
}
QuicPacket packet=(QuicPacket)pendingPackets[index];
pendingPackets.RemoveAt(index);
SendPacket(packet);
return true;
}

private bool SendAppPacket()
{
OneRttPacket packet=BuildAppPacket();
if(packet==null)
{
return false;
}
SendPacket(packet);
return true;
}

private OneRttPacket BuildAppPacket()
{
// The 1200-byte limit shrinks to lossDetector.m() when that is smaller. At 0 or below, only a
// single ACK frame may be taken.
int maxSize=1200;
int size=0;
HeaderCollection frames=new HeaderCollection();
bool onlyAcks=false;
long window=lossDetector.m();
if(window<=0)
{
onlyAcks=true;
}
else if(window<maxSize)
{
maxSize=(int)window;
}
// Frames are taken newest first, and the scan stops at the first frame that would not fit.
for(int i=pendingFrames.Count-1;i>=0;i--)
{
QuicFrame frame=(QuicFrame)pendingFrames[i];
if(!onlyAcks||frame is AckFrame)
{
int frameSize=frame.o();
if(size+frameSize>maxSize)
{
break;
}
frames.Add(frame);
size+=frameSize;
pendingFrames.RemoveAt(i);
if(onlyAcks)
{
break;
}
}
}
if(flowControl.qqF()>0&&!onlyAcks&&scheduledStreams.Count>0)
{
while(scheduledStreams.Count>0)
{
// Stream data is taken only with at least 128 bytes of room. For example, 1100 bytes already used
// against 1200 stops here.
if(128+size>maxSize)
{
break;
}
int index=0;
QuicStream stream=(QuicStream)scheduledStreams[index];
// Streams where c().qqF() is 0 are skipped; when every stream is skipped, the stream phase ends.
while(stream.c().qqF()==0)
{
index++;
if(index>=scheduledStreams.Count)
{
break;
}
stream=(QuicStream)scheduledStreams[index];
}
if(index>=scheduledStreams.Count)
{
break;
}
// The chosen stream leaves the front of the list and, if it still qualifies, returns to the back,
// so streams take turns across packets.
scheduledStreams.RemoveAt(index);
StreamFrame streamFrame=stream.v(maxSize-size);
if(streamFrame!=null)
{
frames.Add(streamFrame);
size+=streamFrame.o();
}
else if(stream.w())
{
// When no frame came back and stream.w() holds, the stream's closing frames are added and the
// stream is ended and removed.
HeaderCollection finalFrames=stream.N();
for(int j=0;j<finalFrames.Count;j++)
{
QuicFrame finalFrame=(QuicFrame)finalFrames[j];
frames.Add(finalFrame);
size+=finalFrame.o();
}
OnStreamEnded(stream.m());
streams.k(stream.m());
}
if((!stream.w()&&stream.j())||(stream.w()&&streamFrame!=null))
{
scheduledStreams.Add(stream);
}
else
{
scheduledStreamIds.Remove(stream.m());
}
}
}
if(frames.Count==0)
{
return null;
}
return CreateOneRttPacket(frames);
}

private void SendPing(int space)
{
HeaderCollection frames=new HeaderCollection();
frames.Add(new PingFrame());
QuicPacket packet=null;
switch(space)
{
case SpaceInitial:
// The 1-byte PING plus 1199 bytes of padding makes 1200 bytes of frames in an Initial probe.
frames.Add(new PaddingFrame(1199));
packet=CreateInitialPacket(frames);
break;
case SpaceHandshake:
frames.Add(new PaddingFrame(3));
packet=CreateHandshakePacket(frames);
break;
case SpaceApplication:
frames.Add(new PaddingFrame(3));
packet=CreateOneRttPacket(frames);
break;
}
SendPacket(packet);
}

private void QueueBlockedFrames()
{
// Blocked frames are queued whenever flowControl.e() or a scheduled stream's c().e() holds, so one
// may be queued on every sender pass while that holds.
if(flowControl.e())
{
EnqueueFrame(new DataBlockedFrame(flowControl.m()));
}
for(int i=0;i<scheduledStreams.Count;i++)
{
QuicStream stream=(QuicStream)scheduledStreams[i];
if(stream.c().e())
{
EnqueueFrame(new StreamDataBlockedFrame(stream.m(), stream.c().m()));
}
}
}

private void QueuePendingAcks()
{
// Before the handshake completes, Initial and Handshake ACKs go out as standalone packets; the
// application ACK always joins the frame queue.
if(!handshakeComplete)
{
AckFrame initialAck=cryptoData.j(SpaceInitial, true);
if(initialAck!=null)
{
pendingPackets.Add(CreateInitialPacket(initialAck));
}
AckFrame handshakeAck=cryptoData.j(SpaceHandshake, true);
if(handshakeAck!=null)
{
pendingPackets.Add(CreateHandshakePacket(handshakeAck));
}
}
AckFrame appAck=cryptoData.j(SpaceApplication, true);
if(appAck!=null)
{
EnqueueFrame(appAck);
}
}

private void CheckLossTimer()
{
// When deadline is above 0 and has passed, packetSpaces.v() runs.
long deadline=packetSpaces.k;
if(deadline>0&&ArrayCopier.m()>deadline)
{
packetSpaces.v();
}
}

public void SendHandshakePackets(byte[] data)
{
switch(state)
{
case StateInitial:
case StateRetried:
{
HeaderCollection frames=new HeaderCollection();
// The ClientHello sits at crypto offset 0, followed by an optional ACK and padding filling up to
// 1200 bytes. For example, a 300-byte hello with a 20-byte ACK gets 880 bytes of padding.
localParameters.gvl=idTracker.m();
LogVerbose("Transport Parameter: "+localParameters.ToString());
byte[] clientHello=tls.B(localParameters);
frames.Add(new CryptoFrame(0L, clientHello));
AckFrame ack=cryptoData.j(SpaceInitial, true);
if(ack!=null)
{
frames.Add(ack);
}
frames.Add(new PaddingFrame(1200-clientHello.Length-(ack==null?0:ack.o())));
InitialPacket initialPacket=CreateInitialPacket(frames);
tls.T(initialPacket.e());
pendingPackets.Add(initialPacket);
break;
}
case StateHandshake:
{
HeaderCollection frames=new HeaderCollection();
frames.Add(new CryptoFrame(0L, data));
AckFrame ack=cryptoData.j(SpaceHandshake, true);
if(ack!=null)
{
frames.Add(ack);
}
frames.Add(new PaddingFrame(1200-data.Length-(ack==null?0:ack.o())));
HandshakePacket handshakePacket=CreateHandshakePacket(frames);
pendingPackets.Add(handshakePacket);
// On the IsServer() side, sending Handshake data also discards the Initial keys and their queued
// packets.
if(IsServer())
{
DiscardKeys(SpaceInitial);
}
break;
}
case StateConnected:
{
OneRttPacket packet=new OneRttPacket();
packet.G(idTracker.e());
packet.e(packetSpaces.P++);
packet.G(idTracker.e());
SendPacket(packet);
break;
}
}
}

/// <summary>
/// The packet is written into the shared buffer and recorded with packetSpaces. It then goes either
/// to the datagram sender at tc() and tB() or through o(). Any failure becomes OnError 508 instead
/// of propagating.
/// </summary>
private void SendPacket(QuicPacket packet)
{
try
{
sendBuffer.qOK();
packet.Wt(sendBuffer, tls);
packetSpaces.e(packet);
if(HL()>=2)
{
LogVerbose("==>"+packet.ToString());
}
if(sender!=null)
{
byte[] datagram=sendBuffer.v();
sender.G(datagram, tc(), tB());
}
else
{
while(true)
{
try
{
while(!flushEnabled)
{
tI();
}
o(sendBuffer.P(), 0, ((ByteBuffer)sendBuffer).m());
break;
}
catch(PgpException ex)
{
// Error 135 clears flushEnabled and retries, and the retry then waits in tI until EnableFlush sets
// it again. Other errors leave through the outer catch.
if(ex.y()!=135)
{
throw;
}
flushEnabled=false;
}
}
}
if(pendingIdleReset>0&&packet.l())
{
idleTimerStart=ArrayCopier.m();
pendingIdleReset=0;
}
}
catch(Exception)
{
OnError(508, "Failed to send packet.");
}
}

/// <summary>
/// Returns the first packet whose type matches the space, or -1. Any other space value matches the
/// first packet in the list.
/// </summary>
private int FindPacketIndex(HeaderCollection packets, int space)
{
if(packets==null||packets.Count==0)
{
return -1;
}
int index;
for(index=0;index<packets.Count;index++)
{
QuicPacket packet=(QuicPacket)packets[index];
if(space==SpaceInitial)
{
if(packet is InitialPacket)
{
break;
}
}
else if(space==SpaceHandshake)
{
if(packet is HandshakePacket)
{
break;
}
}
else if(space==SpaceApplication)
{
if(packet is OneRttPacket)
{
break;
}
}
else
{
break;
}
}
return index>=packets.Count?-1:index;
}

private InitialPacket CreateInitialPacket(QuicFrame frame)
{
HeaderCollection frames=new HeaderCollection();
frames.Add(frame);
// The padding fills the rest of 1200 bytes; for example, a 40-byte ACK gets 1160 bytes of padding.
frames.Add(new PaddingFrame(1200-frame.o()));
return CreateInitialPacket(frames);
}

private InitialPacket CreateInitialPacket(HeaderCollection frames)
{
InitialPacket packet=new InitialPacket();
((QuicPacketHeader)packet).m(quicVersion);
packet.e(idTracker.m());
packet.G(idTracker.e());
((QuicPacket)packet).e(packetSpaces.gvw++);
packet.m(token);
for(int i=0;i<frames.Count;i++)
{
packet.w((QuicFrame)frames[i]);
}
return packet;
}

private HandshakePacket CreateHandshakePacket(QuicFrame frame)
{
HeaderCollection frames=new HeaderCollection();
frames.Add(frame);
return CreateHandshakePacket(frames);
}

private HandshakePacket CreateHandshakePacket(HeaderCollection frames)
{
HandshakePacket packet=new HandshakePacket();
packet.m(quicVersion);
packet.e(idTracker.m());
packet.G(idTracker.e());
((QuicPacket)packet).e(packetSpaces.H++);
packet.e(idTracker.m());
packet.G(idTracker.e());
for(int i=0;i<frames.Count;i++)
{
packet.w((QuicFrame)frames[i]);
}
return packet;
}

private OneRttPacket CreateOneRttPacket(QuicFrame frame)
{
HeaderCollection frames=new HeaderCollection();
frames.Add(frame);
return CreateOneRttPacket(frames);
}

private OneRttPacket CreateOneRttPacket(HeaderCollection frames)
{
// A pending application ACK is appended to the caller's list, so every 1-RTT packet built here
// also carries it.
AckFrame ack=cryptoData.j(SpaceApplication, true);
if(ack!=null)
{
frames.Add(ack);
}
OneRttPacket packet=new OneRttPacket();
packet.G(idTracker.e());
packet.e(packetSpaces.P++);
packet.G(idTracker.e());
for(int i=0;i<frames.Count;i++)
{
packet.w((QuicFrame)frames[i]);
}
return packet;
}

/// <summary>
/// On the IsServer() side, sending waits for handshake completion or a Handshake-space ACK;
/// otherwise it is always allowed.
/// </summary>
public bool IsReadyToSend()
{
if(IsServer())
{
return handshakeComplete||handshakeAcked;
}
return true;
}

public bool IsHandshakeComplete()
{
return handshakeComplete;
}

public bool IsFlushEnabled()
{
return flushEnabled;
}

public TlsHandler GetTlsHandler()
{
return tls;
}

public CongestionController GetCongestionController()
{
return congestion;
}

public ConnectionFlowControl GetConnectionFlowControl()
{
return flowControl;
}

public TransportParameters GetPeerTransportParameters()
{
return peerParameters;
}

public long GetAvailableSendWindow()
{
if(!IsFlushEnabled())
{
return 0;
}
// The smaller of lossDetector.m() and flowControl.qqF(); for example, 4000 and 9000 give 4000.
return Math.Min(lossDetector.m(), flowControl.qqF());
}

public void OnPacketAcked(SentPacketInfo packetInfo)
{
lossDetector.y(packetInfo.gvt);
}

/// <summary>
/// After lossDetector is told, STREAM frames in acknowledged 1-RTT packets go back to their
/// streams, and ACK frames inside them go to cryptoData.o with the packet's space.
/// </summary>
public void OnPacketsAcked(HeaderCollection packets)
{
lossDetector.h(packets);
for(int i=0;i<packets.Count;i++)
{
SentPacketInfo packetInfo=(SentPacketInfo)packets[i];
QuicPacket packet=packetInfo.T();
if(packet is OneRttPacket)
{
HeaderCollection frames=packet.v();
for(int j=0;j<frames.Count;j++)
{
QuicFrame frame=(QuicFrame)frames[j];
if(frame is StreamFrame)
{
StreamFrame streamFrame=(StreamFrame)frame;
QuicStream stream=streams.P(streamFrame.w);
if(stream!=null)
{
stream.P(streamFrame);
}
else
{
LogVerbose("Discard Ack Frames: "+streamFrame.ToString());
}
}
else if(frame is AckFrame)
{
cryptoData.o(packet.qqI(), (AckFrame)frame);
}
}
}
}
}

public void OnPacketsLost(HeaderCollection packets)
{
lossDetector.f(packets);
for(int i=0;i<packets.Count;i++)
{
SentPacketInfo packetInfo=(SentPacketInfo)packets[i];
QuicPacket packet=packetInfo.T();
long oldNumber=packet.e();
// Lost Initial and Handshake packets are resent whole under a fresh number. For lost 1-RTT
// packets, stream data goes back to its stream for rescheduling and every other frame is requeued
// one by one.
if(packet is InitialPacket)
{
packet.e(packetSpaces.gvw++);
pendingPackets.Add(packet);
LogVerbose("Retransmit packet: OldPkNum("+oldNumber+"), NewPkNum("+packet.e()+")");
}
else if(packet is HandshakePacket)
{
packet.e(packetSpaces.H++);
pendingPackets.Add(packet);
LogVerbose("Retransmit packet: OldPkNum("+oldNumber+"), NewPkNum("+packet.e()+")");
}
else if(packet is OneRttPacket)
{
HeaderCollection frames=packet.v();
for(int j=0;j<frames.Count;j++)
{
QuicFrame frame=(QuicFrame)frames[j];
if(frame is StreamFrame)
{
StreamFrame streamFrame=(StreamFrame)frame;
QuicStream stream=streams.P(streamFrame.w);
if(stream!=null)
{
stream.l(streamFrame);
ScheduleStream(stream);
}
else
{
LogVerbose("Discard lost frame: "+streamFrame.ToString());
}
}
else
{
pendingFrames.Add(frame);
}
}
}
else
{
CloseWithError(-1, "Unhandled loss packet for: "+packet.m());
}
}
}

public void RequestProbe(int space, bool ptoTimeout)
{
lock(ekt)
{
// An application-space probe is accepted only on a PTO timeout. The request is stored for the
// sender's next pass.
if(!ptoTimeout&&space==SpaceApplication)
{
CloseWithError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
return;
}
switch(space)
{
case SpaceInitial:
probeRequest=1;
break;
case SpaceHandshake:
probeRequest=2;
break;
case SpaceApplication:
probeRequest=3;
break;
}
}
}

public void OnIdle()
{
}

public void DiscardKeys(int space)
{
// Packets tracked for the space go to lossDetector.B, queued packets of the space are dropped, and
// the flag makes HandlePacket drop later packets of that type.
HeaderCollection discarded=packetSpaces.m(space);
lossDetector.B(discarded);
for(int i=pendingPackets.Count-1;i>=0;i--)
{
QuicPacket packet=(QuicPacket)pendingPackets[i];
if(packet.qqI()==space)
{
pendingPackets.RemoveAt(i);
}
}
if(space==SpaceInitial)
{
initialKeyDiscarded=true;
LogVerbose("Discard Initial Key");
}
else if(space==SpaceHandshake)
{
handshakeKeyDiscarded=true;
LogVerbose("Discard Handshake Key");
}
}

public bool HasPendingKeyUpdate()
{
return false;
}

/// <summary>
/// With forStream false, streamId is not used. With true, the id must belong to an existing stream,
/// as the STREAM_DATA_BLOCKED path checks before calling.
/// </summary>
public void QueueFlowControlFrame(bool forStream, long streamId)
{
if(!forStream)
{
EnqueueFrame(new MaxDataFrame(flowControl.qqC()));
}
else
{
QuicStream stream=streams.P(streamId);
EnqueueFrame(new MaxStreamDataFrame(streamId, stream.c().qqC()));
}
}

public void ApplyPeerTransportParameters()
{
peerParameters=tls.a();
LogVerbose("Transport Parameter (Peer): "+peerParameters.ToString());
// The idle limit is the smaller of the two non-zero values, and 0 only when both are 0. For
// example, peer 30000 with local 0 gives 30000, and peer 30000 with local 10000 gives 10000.
flowControl.j(peerParameters.gvj);
if(peerParameters.gvh==0&&localParameters.gvh==0)
{
idleTimeout=0;
}
else
{
idleTimeout=peerParameters.gvh==0?localParameters.gvh:localParameters.gvh==0?peerParameters.gvh:(peerParameters.gvh<localParameters.gvh?peerParameters.gvh:localParameters.gvh);
}
streams.u(localParameters.G);
streams.j(localParameters.h);
streams.w(peerParameters.G);
streams.T(peerParameters.h);
}

/// <summary>
/// Replays the queued application datagrams. Completion is marked here only when IsServer() is
/// false; the other side waits for HANDSHAKE_DONE.
/// </summary>
public void CompleteHandshake()
{
ProcessQueuedPackets(SpaceApplication);
if(!IsServer())
{
MarkHandshakeComplete();
}
}

public void MarkHandshakeComplete()
{
handshakeComplete=true;
// The crypto buffers are reset and the Handshake keys discarded once the handshake is complete.
initialCryptoBuffer.G();
handshakeCryptoBuffer.G();
DiscardKeys(SpaceHandshake);
}

public void EnqueueFrame(QuicFrame frame)
{
pendingFrames.Add(frame);
}

public void ProcessQueuedPackets(int space)
{
if(space==SpaceHandshake)
{
LogDebug("Handshake key is available");
if(queuedHandshakePackets.Count>0)
{
LogDebug("Pending Handshake packets count: "+queuedHandshakePackets.Count+", try to decrypt them");
// Each queued datagram goes back through ProcessDatagram with the stored remote host and port. A
// failure is reported and the remaining datagrams are still tried before the queue is cleared.
for(int i=0;i<queuedHandshakePackets.Count;i++)
{
try
{
ProcessDatagram((byte[])queuedHandshakePackets[i], tQ(), ti());
((ByteDefaults)this).l();
}
catch(Exception ex)
{
CloseWithError(PgpException.P(ex), "Failed to parse the queued handshake packet: "+PgpException.o(ex));
}
}
queuedHandshakePackets.Clear();
}
}
else if(space==SpaceApplication)
{
LogDebug("App key is available");
if(queuedAppPackets.Count>0)
{
LogDebug("Pending App packets count: "+queuedAppPackets.Count+", try to decrypt them");
for(int i=0;i<queuedAppPackets.Count;i++)
{
try
{
ProcessDatagram((byte[])queuedAppPackets[i], tQ(), ti());
((ByteDefaults)this).l();
}
catch(Exception ex)
{
CloseWithError(PgpException.P(ex), "Failed to parse the queued App packet: "+PgpException.o(ex));
}
}
queuedAppPackets.Clear();
}
}
}

private void ScheduleStream(QuicStream stream)
{
// The id table stops a stream from entering the send list twice.
if(EdiHashLookup.a(scheduledStreamIds, stream.m())==null)
{
EdiHashLookup.P(scheduledStreamIds, stream.m(), stream.m());
scheduledStreams.Add(stream);
}
}

/// <summary>
/// The TLS handler is reused through tj() after the first call, and every other per-connection
/// component is rebuilt. The configuration fields and localParameters are kept.
/// </summary>
private void InitializeState()
{
if(tls==null)
{
tls=new TlsHandler(this);
}
else
{
tls.tj();
}
peerParameters=null;
idTracker=new PacketNumberTracker();
streams=new StreamManager(this);
packetSpaces=new PacketNumberSpaces(this);
cryptoData=new PendingCryptoData(this);
congestion=new CongestionController();
lossDetector=new LossDetector(this);
flowControl=new ConnectionFlowControl(this, initialMaxData, maxData);
probeRequest=0;
handshakeComplete=false;
handshakeAcked=false;
scheduledStreamIds=new Hashtable();
scheduledStreams=new HeaderCollection();
pendingFrames=new HeaderCollection();
pendingPackets=new HeaderCollection();
initialKeyDiscarded=false;
handshakeKeyDiscarded=false;
idleTimeout=-1;
pendingIdleReset=-1;
idleTimerStart=-1;
token=ByteDefaults.ekh;
initialCryptoBuffer.G();
handshakeCryptoBuffer.G();
queuedHandshakePackets.Clear();
queuedAppPackets.Clear();
}

/// <summary>
/// Overridable notification hooks with empty bodies; the connection raises them on connect, close,
/// stream events and log output.
/// </summary>
public virtual void OnConnected(int code, string description)
{
}

public virtual void OnLogEntry(string message, int level, string category)
{
}

public virtual void OnConnectionClosed(int code, string description)
{
}

public override void OnError(int code, string description)
{
}

/// <summary>
/// Lets a SendPacket call waiting on flushEnabled carry on.
/// </summary>
public override void EnableFlush()
{
flushEnabled=true;
}

public virtual void OnLog(int level, string message, string category)
{
}

public virtual void OnStreamReset(long streamId)
{
}

public virtual void OnStreamCreated(long streamId)
{
}

public virtual void OnStreamData(long streamId, byte[] data, int offset, int length)
{
}

public virtual void OnStreamEnded(long streamId)
{
}

public virtual void OnConnectionInfo(string info)
{
}

public virtual void OnHandshakeData(byte[] data, string subject, string issuer, string status, bool[] accept)
{
}

public virtual void OnTlsInfo(string name, byte[] data, string subject, string issuer, string status, bool[] accept)
{
}

public virtual void OnTlsStatus(string message, string detail)
{
}

public virtual void OnTlsDetails(string version, string cipher, string keyExchange, int[] sizes, string[] names, string[] values, string[] extras)
{
}
}
}
