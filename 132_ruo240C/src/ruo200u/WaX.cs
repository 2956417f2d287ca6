/*
 * Wraps a UDP datagram socket whose settings are held in fields until activation. Properties are
 * read and written by name through Js, and the setters check IsActive under the shared lock
 * ((WQt)this).r. Calling c(true) runs gB, which creates or adopts the socket, binds it, applies
 * the stored options through M(), may connect, and then arms an asynchronous receive. Each MI
 * callback copies one datagram, passes it to UI and re-arms the receive. Sends go through Y. If a
 * send would block, a pool thread runs Mr until the socket is writable again and then calls gl.
 * Host names are resolved with Dns.BeginGetHostEntry, and ResolveCounter serves as a token so that
 * stale results are dropped.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Threading;



namespace ruo200u {
/// <summary>
/// Every public entry that changes state takes the lock ((WQt)this).r, the same one the DNS and
/// socket callbacks take.
/// </summary>
internal class WaX:WQg {
/// <summary>
/// Sets the size of the receive buffer, which gB reallocates on each activation. It can only be
/// changed while inactive.
/// </summary>
private int MaxPacketSize=4096;
private byte[] ReceiveBuffer=new byte[4096];
private String RemoteHost="";
private int RemotePort=0;
private String LocalHost="";
private int LocalPort=0;
private bool IsActive=false;
/// <summary>
/// This is 65536 when WQd.W() is below 6, otherwise 0. M() and Ms apply only values above 2048, so
/// 0 leaves the socket's default buffer in place.
/// </summary>
private int InBufferSize=(WQd.W()<6)?65536:0;
private int OutBufferSize=(WQd.W()<6)?65536:0;
private bool ReceiveEnabled=true;
private bool UseConnection=false;
private bool DontRoute=false;
protected bool UseIPv6=false;
/// <summary>
/// A value of 2 means the address family follows whichever address was parsed or resolved. A value
/// of 1 or 0 mirrors UseIPv6. Both are set through the "UseIPv6" property, where the value "2"
/// selects the first case.
/// </summary>
protected int IPVersion=0;
/// <summary>
/// This is cleared while a SendTo is in flight and stays false after a would-block until Mr sees
/// the socket writable.
/// </summary>
private bool WriteReady=false;
protected int TimeToLive=0;
private bool ShareLocalPort=false;
private bool DontFragment=false;
protected int TypeOfService=0;
protected short QosTrafficType=0;
protected int QosSendFlow=0;
protected IntPtr QosHandle=IntPtr.Zero;
protected int QosFlowId=0;
protected int LogLevel=1;
private AsyncCallback LocalHostResolvedCallback=null;
private AsyncCallback RemoteHostResolvedCallback=null;
private AsyncCallback ReceiveCallback=null;
private WaitCallback WritableCallback=null;
/// <summary>
/// Bumped on every LocalHost or RemoteHost change and passed as the DNS AsyncState. A callback
/// whose state no longer equals it returns without touching anything.
/// </summary>
private int ResolveCounter=0;
protected Socket LocalSocket=null;
protected IPAddress LocalIP=null;
protected EndPoint LocalEndpoint=null;
protected IPAddress RemoteIP=null;
protected EndPoint RemoteEndpoint=null;
/// <summary>
/// Reset to Any or IPv6Any before each receive; the End call overwrites it with the sender's
/// endpoint.
/// </summary>
protected EndPoint ReceiveEndPoint=null;
/// <summary>
/// Filled only by receives made while CaptureIPPacketInfo is on, and exposed as a read-only
/// property.
/// </summary>
private IPAddress DestinationAddress=null;
/// <summary>
/// AddressFamily.Unknown is -1, so R() ignores it and falls back to the choice made by UseIPv6.
/// </summary>
private AddressFamily SocketAddressFamily=AddressFamily.Unknown;
private bool CaptureIPPacketInfo=false;
/// <summary>
/// The delegates are created once, so every asynchronous call reuses the same instances bound to
/// this object.
/// </summary>
internal WaX(Object d):base(d)
{
LocalHostResolvedCallback=new AsyncCallback(Mk);
RemoteHostResolvedCallback=new AsyncCallback(this.MW);
ReceiveCallback=new AsyncCallback(MI);
WritableCallback=new WaitCallback(Mr);
}
public virtual void gA(){
this.S();
}
/// <summary>
/// Restores the field defaults. IPVersion, LogLevel and DontFragment are not reset.
/// </summary>
protected internal virtual void S(){
#region EXPORT
MaxPacketSize=4096;
ReceiveBuffer=new byte[4096];
RemoteHost="";
RemotePort=0;
LocalHost="";
LocalPort=0;
IsActive=false;
InBufferSize=(WQd.W()<6)?65536:0;
OutBufferSize=(WQd.W()<6)?65536:0;
ReceiveEnabled=true;
UseConnection=false;
DontRoute=false;
UseIPv6=false;
WriteReady=false;
TimeToLive=0;
ShareLocalPort=false;
TypeOfService=0;
QosTrafficType=0;
QosSendFlow=0;
QosHandle=IntPtr.Zero;
QosFlowId=0;
ResolveCounter=0;
LocalSocket=null;
LocalIP=null;
LocalEndpoint=null;
RemoteIP=null;
RemoteEndpoint=null;
ReceiveEndPoint=null;
DestinationAddress=null;
SocketAddressFamily=AddressFamily.Unknown;
CaptureIPPacketInfo=false;
#endregion
}
/// <summary>
/// After the base call, the QoS handle is released through YXt.T, but only when it is nonzero.
/// </summary>
public override void JC(bool d){
base.JC(d);
if(QosHandle!=IntPtr.Zero){YXt.T(ref QosHandle);}
}
/// <summary>
/// Looks up a property by name. When d.e() is false the value is written and "" is returned;
/// otherwise the value is returned as a string. Unknown names go to base.Js. For example, "UseIPv6"
/// set to "2" gives IPVersion 2 and UseIPv6 true, while "true" gives IPVersion 1. QOSTrafficType
/// accepts the names BestEffort through Control, mapped to 0–5, or a plain number.
/// </summary>
protected internal override String Js(YKC d){
#region EXPORT_DEFINITION
if(d.F("MaxPacketSize")||d.F("MaxMessageSize")){
if(d.e()==false){a(d.u());return "";}else{return ""+lp();}
}else if(d.F("InBufferSize")){if(d.e()==false){Ms(d.u());return "";}else{return ""+lF();}
}else if(d.F("OutBufferSize")){if(d.e()==false){MV(d.u());return "";}else{return ""+lN();}
}else if(d.F("AbsoluteTimeout")){if(d.e()==false){base.M(d.b());return "";}else{return ""+base.i();}
}else if(d.F("TimeToLive")){if(d.e()==false){G(d.u());return "";}else{return ""+K();}
}else if(d.F("QOSFlags")){if(d.e()==false){this.Y(d.u());return "";}else{return ""+F();}
}else if(d.F("ShareLocalPort")){if(d.e()==false){this.Ml(d.b());return "";}else{return ""+lK();}
}else if(d.F("SocketHandle")){if(d.e()==false){M((Object)d.K());return "";}else{return ""+p();}
}else if(d.F("UseIPv6")){if(d.e()==false){if(d.K().Trim().Equals("2")){UseIPv6=true;IPVersion=2;}else{UseIPv6=d.b();IPVersion=UseIPv6?1:0;}}else{return ""+UseIPv6;}
}else if(d.F("QOSTrafficType")){if(d.e()==false){if(YKd.nk(d.K(),"BestEffort")){QosTrafficType=0;}else if(YKd.nk(d.K(),"Background")){QosTrafficType=1;}else if(YKd.nk(d.K(),"ExcellentEffort")){QosTrafficType=2;}else if(YKd.nk(d.K(),"AudioVideo")){QosTrafficType=3;}else if(YKd.nk(d.K(),"Voice")){QosTrafficType=4;}else if(YKd.nk(d.K(),"Control")){QosTrafficType=5;}else{QosTrafficType=(short)d.u();}}else{return ""+QosTrafficType;}}else if (d.F("CaptureIPPacketInfo")) {
	if (d.e() == false) { CaptureIPPacketInfo = d.b(); } else { return CaptureIPPacketInfo ? "True" : "False"; }}
else if (d.F("DestinationAddress")) {
	if (d.e() == true) { return DestinationAddress == null ? "" : DestinationAddress.ToString(); }
}else if(d.F("")){
if(d.e()==false){QosSendFlow=d.u();}else{return ""+QosSendFlow;}
}else if(d.F("LocalHost")){
if(d.e()==false){this.Mn(d.K());}else{return this.lM();}
}else if(d.F("LocalPort")){
if(d.e()==false){Mf(d.u());}else{return ""+le();}
}else if(d.F("LogLevel")){
if(d.e()==false){JP(d.u());}else{return ""+mP();}
}else if(d.F("AddressFamily")){if(d.e()==false){SocketAddressFamily=(AddressFamily)d.u();}else{return ""+(int)SocketAddressFamily;}}else if(d.F("DontFragment")){if(d.e()==false){DontFragment=d.b();}else{return DontFragment?"True":"False";}
}else{return base.Js(d);}
#endregion
return "";
}
#region EXPORT_SPECIAL
/// <summary>
/// Adopts an externally created socket and closes the current one first if active. gB then uses the
/// adopted socket as it is, without binding it.
/// </summary>
internal void M(Object d){
bool d1=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref d1);
if(IsActive){gf();}
LocalSocket=(Socket)d;
}finally{if(d1){System.Threading.Monitor.Exit(((WQt)this).r);}}}
internal Object p(){Object d=LocalSocket;return d;}
internal void W(Byte[] d){Y(d,0,d.Length);}
/// <summary>
/// When active, the value is read live from the socket. Any failure is swallowed, and the cached
/// value is returned instead.
/// </summary>
internal virtual int K(){
int d;
if(IsActive){
try{TimeToLive=(int)LocalSocket.GetSocketOption((LocalSocket.AddressFamily==AddressFamily.InterNetworkV6)?SocketOptionLevel.IPv6:SocketOptionLevel.IP,SocketOptionName.IpTimeToLive);
}catch{}}
d=TimeToLive;
return d;
}
internal virtual void G(int d){
// Values outside 0–255 are stored as 255; for example, -1 becomes 255. A value of 0 is stored but
// never pushed to the socket.
TimeToLive=(d>=0&&d<=255)?d:255;
String f;
if(IsActive&&d!=0){
try{LocalSocket.SetSocketOption((LocalSocket.AddressFamily==AddressFamily.InterNetworkV6)?SocketOptionLevel.IPv6:SocketOptionLevel.IP,SocketOptionName.IpTimeToLive,d);
}catch(Exception dc){f="Could not set TimetoLive: "+YKM.K(dc);throw new YKM(700,f);}}
}
/// <summary>
/// Works the same way as K, but for TypeOfService, which backs the QOSFlags property.
/// </summary>
internal int F(){
int d;
if(IsActive){
try{TypeOfService=(int)LocalSocket.GetSocketOption((LocalSocket.AddressFamily==AddressFamily.InterNetworkV6)?SocketOptionLevel.IPv6:SocketOptionLevel.IP,SocketOptionName.TypeOfService);
}catch{}}
d=TypeOfService;
return d;
}
/// <summary>
/// Unlike G, no range check is made. When active, a failure is reported as error 700 after the
/// field has already changed.
/// </summary>
internal void Y(int d){
TypeOfService=d;
String cw;
if(IsActive){
try{LocalSocket.SetSocketOption((LocalSocket.AddressFamily==AddressFamily.InterNetworkV6)?SocketOptionLevel.IPv6:SocketOptionLevel.IP,SocketOptionName.TypeOfService,d);
}catch(Exception bu){cw="Could not set QOSFlags: "+YKM.K(bu);throw new YKM(700,cw);}}
}
internal override void mB(){
bool d=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref d);
base.mB();
gf();
}finally{if(d){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// Activating an already-active control raises 104. IsActive is only updated after gB returns, so a
/// failed activation leaves it false. That also lets gB call Mn without tripping its active check.
/// </summary>
public virtual void c(bool d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(d){
if(N()){
throw new YKM(104,"Control is already Active.");
}
gB();}else if(N()){
gf();}
IsActive=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
public virtual bool N(){
bool d=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref d);
bool f;
f=IsActive;
return f;
}finally{if(d){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// Pushes the stored options onto a freshly bound socket. When a setting is rejected, the value the
/// socket really has is read back, so later getters report it.
/// </summary>
protected virtual void M(){
try{if(InBufferSize>2048){LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveBuffer,InBufferSize);}}catch{try{InBufferSize=(int)LocalSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveBuffer);}catch{}}
try{if(OutBufferSize>2048){LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.SendBuffer,OutBufferSize);}}catch{try{OutBufferSize=(int)LocalSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.SendBuffer);}catch{}}
try{if(DontRoute){LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.DontRoute,DontRoute);}}catch{try{DontRoute=(bool)LocalSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.DontRoute);}catch{}}
try{LocalSocket.SetSocketOption((LocalSocket.AddressFamily==AddressFamily.InterNetworkV6)?SocketOptionLevel.IPv6:SocketOptionLevel.IP,SocketOptionName.TypeOfService,TypeOfService);
}catch{try{TypeOfService=(int)LocalSocket.GetSocketOption(UseIPv6?SocketOptionLevel.IPv6:SocketOptionLevel.IP,SocketOptionName.TypeOfService);}catch{}}
try{G(TimeToLive);
}catch{TimeToLive=K();}
// A nonzero option value means broadcast is on. The option is changed only when it differs from
// D(), i.e. whether the remote is the broadcast address.
bool d=((int)LocalSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast)==0)==false;if(d!=D()){LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast,D()?1:0);}
}
/// <summary>
/// Returns false here. When overridden to return true for IPv6, gB binds to a link-local address
/// chosen by i() instead of IPv6Any.
/// </summary>
protected virtual bool e(){
bool d=false;
return d;
}
/// <summary>
/// When RemoteIP has a scope id, returns the local address with the same scope; for example, scope
/// 3 matches the local address whose ScopeId is 3. Otherwise returns the first local address whose
/// text starts with "f", excluding "::1" forms and "fe80::5efe" addresses. Raises 118 if nothing
/// qualifies.
/// </summary>
protected IPAddress i(){
long d=(RemoteIP==null?0:RemoteIP.ScopeId);
ArrayList f=YXv.L(true);
int j;
IPAddress s;
String Mc;
if(d>0){
for(j=0;j<f.Count;j++){s=(IPAddress)f[j];
if(d==s.ScopeId){return s;}}
}else{for(j=0;j<f.Count;j++){s=(IPAddress)f[j];
Mc=s.ToString();
if(!Mc.StartsWith("f")){continue;}if(!Mc.EndsWith(IPAddress.IPv6Loopback.ToString())&&!(Mc.IndexOf(IPAddress.IPv6Loopback.ToString()+"%")>(-1))){if(Mc.StartsWith("fe80::5efe")){continue;}return s;}}
}String fB="Could not find a valid IPv6 link local address.";
throw new YKM(118,fB);}
/// <summary>
/// Returns true in this class.
/// </summary>
protected virtual bool G(){
bool d=true;
return d;
}
protected bool D(){
bool d=(object)RemoteIP==(object)IPAddress.Broadcast;
return d;
}
/// <summary>
/// Builds the endpoint lazily; Md and Mo null it so it is rebuilt after either value changes.
/// Raises 102 with no address and 116 for port 0.
/// </summary>
protected virtual void x(){
String d;
if(RemoteEndpoint==null){
if(RemoteIP==null){
throw new YKM(102,"The RemoteHost address is invalid.");
}
if(RemotePort==0){
d="RemotePort can't be zero. Please specify a valid service port number.";
throw new YKM(116,d);
}
RemoteEndpoint=new IPEndPoint(RemoteIP,RemotePort);
}
}
/// <summary>
/// For IPv6 this returns an empty string, which Mn treats as "no local host", leaving the IPv6Any
/// default.
/// </summary>
protected virtual String gn(){
String d;
if(UseIPv6){
d="";
}else{
d=Dns.GetHostName();
}
return d;
}
protected virtual AddressFamily R(){
AddressFamily d;
if((int)SocketAddressFamily>=0){
d=SocketAddressFamily;}else{if(UseIPv6){
d=AddressFamily.InterNetworkV6;}else{
d=AddressFamily.InterNetwork;}}
return d;
}
protected virtual SocketType W(){
SocketType d=SocketType.Dgram;
return d;
}
protected virtual ProtocolType O(){
ProtocolType d=ProtocolType.Udp;
return d;
}
/// <summary>
/// ReuseAddress and DontFragment are set before Bind, since they must precede it to matter. With no
/// local host given, a loopback remote picks a loopback local address; otherwise the machine name
/// from gn() is resolved.
/// </summary>
protected virtual void gB(){
try{
if(LocalSocket==null){
LocalSocket=new Socket(R(),W(),O());
if(ShareLocalPort){
LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReuseAddress,1);}
if(DontFragment){
LocalSocket.SetSocketOption(SocketOptionLevel.IP,SocketOptionName.DontFragment,1);}
if(LocalIP==null&&this.LocalHost.Length==0){
if (RemoteHost.Equals("127.0.0.1") || RemoteHost.Equals("localhost")) {
	this.Mn("127.0.0.1");
} else if (UseIPv6 && (RemoteHost.Equals("::1") || RemoteHost.Equals("0:0:0:0:0:0:0:1"))) {
	this.Mn("::1");
} else {
	this.Mn(this.gn());
}}
// If resolution left no address, the socket binds to the wildcard address, or to i()'s pick when
// e() is true.
if(LocalIP==null){
if(UseIPv6){if(e()){
LocalIP=this.i();}else{
LocalIP=IPAddress.IPv6Any;}}else{
LocalIP=IPAddress.Any;}}
LocalEndpoint=new IPEndPoint(LocalIP,LocalPort);
LocalSocket.Bind(LocalEndpoint);
this.M();
if(UseConnection){
x();
LocalSocket.Connect(RemoteEndpoint);}}else{
// An adopted socket keeps whatever binding and connection it already has.
LocalEndpoint=LocalSocket.LocalEndPoint;
RemoteEndpoint=LocalSocket.RemoteEndPoint;
}
// The socket is switched to non-blocking so that SendTo raises error 10035 instead of waiting,
// which Y relies on.
LocalSocket.Blocking=false;
ReceiveEndPoint=null;
ReceiveBuffer=new byte[MaxPacketSize];
lx();
WriteReady=true;
}catch(Exception dc){
// Any failure closes the partly built socket before the error is rethrown.
gf();
throw new YKM(dc);}
}
/// <summary>
/// Shutdown and close errors are ignored. Nulling LocalSocket makes any pending MI or Mr callback
/// see a different socket and stop.
/// </summary>
protected virtual void gf(){
if(LocalSocket!=null){
try{LocalSocket.Shutdown(SocketShutdown.Both);}catch{}
try{LocalSocket.Close();}catch{}}
LocalSocket=null;
WriteReady=false;
}
/// <summary>
/// Can be set only while inactive. When true, gB connects the socket, and Md and Mo then refuse
/// changes while active.
/// </summary>
internal void j(bool d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive){
throw new YKM(117,"Cannot change the property while control is Active.");
}
UseConnection=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
internal bool lS(){
bool d=UseConnection;
return d;
}
internal void a(int d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive){
throw new YKM(112,"Cannot change the MaxPacketSize while control is Active.");
}
MaxPacketSize=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
internal int lp(){
int d=MaxPacketSize;
return d;
}
/// <summary>
/// A null buffer or a zero length is ignored. The call fails with 135 while a previous would-block
/// is pending, and with 109 when inactive.
/// </summary>
internal virtual void Y(Byte[] d,int f,int j){
if((d==null)||(j==0)){return;}
bool m=false;
try{System.Threading.Monitor.Enter(((WQt)this).r,ref m);
if(!WriteReady){throw new YKM(135,"Operation would block.");}
if(!IsActive){throw new YKM(109,"Control must be Active for this operation.");}
try{
WriteReady=false;
x();
LocalSocket.SendTo(d,f,j,SocketFlags.None,RemoteEndpoint);
D(j);
WriteReady=true;
}catch(Exception t){
// On error 10035 (would block), Mr is queued with the current socket and WriteReady stays false
// until Mr finds it writable. Other errors restore WriteReady before rethrowing.
if((t is SocketException)&&(YKM.M(t)==10035)){
ThreadPool.QueueUserWorkItem(WritableCallback,LocalSocket);
throw new YKM(135,"Operation would block.");
}
WriteReady=true;
throw new YKM(t);
}
}finally{if(m){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// Polls outside the lock in 10 ms steps (10000 µs), calling JA(1) between polls. It gives up as
/// soon as the socket is replaced, so a closed socket never fires gl.
/// </summary>
private void Mr(Object d){
if((LocalSocket==null)||(d!=(Object)LocalSocket)) {return;}
while(!WriteReady){
if(d!=(Object)LocalSocket){return;}
try{WriteReady=LocalSocket.Poll(10000,SelectMode.SelectWrite);base.JA(1);}catch(Exception){}}
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(d!=(Object)LocalSocket){return;}
WriteReady=true;
// Errors thrown by the gl hook are swallowed so that the lock is still signalled through YKj.q.
try{this.gl();}catch{}
YKj.q(((WQt)this).r);
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// Same as W, but an empty array is ignored instead of reaching Y.
/// </summary>
internal virtual void MM(Byte[] d){if ((d == null) || (d.Length == 0)) return;this.Y(d,0,d.Length);}
public bool lK(){bool d=ShareLocalPort;return d;}
public void Ml(bool d){ShareLocalPort=d;}
public override int mP(){int d=LogLevel;return d;}
public override void JP(int d){LogLevel=d;}
/// <summary>
/// When active, values above 2048 are applied at once and a failure raises 700 without storing the
/// value. Smaller values, for example 1024, are stored but not applied.
/// </summary>
internal void Ms(int d){
String j;bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive){try{if(d>2048){LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveBuffer,d);}}catch(Exception l){j="Could not set InBufferSize: "+YKM.K(l);throw new YKM(700,j);}}
InBufferSize=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
internal int lF(){int d=InBufferSize;return d;}
internal void MV(int d){
String j;bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive){try{if(d>2048){LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.SendBuffer,d);}}catch(Exception l){j="Could not set OutBufferSize: "+YKM.K(l);throw new YKM(700,j);}}
OutBufferSize=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
internal int lN(){int d=OutBufferSize;return d;}
/// <summary>
/// Can be set only while inactive. An empty value clears the local address. A literal address is
/// parsed directly. A name is resolved asynchronously, and the method polls with JA(100) until Mk
/// sets LocalIP or ede.
/// </summary>
internal void Mn(String d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive){
throw new YKM(107,"Cannot change the LocalHost while control is Active.");
}
ResolveCounter++;
LocalIP=null;
LocalEndpoint=null;
LocalHost=d==null?"":d;
if(LocalHost.Length==0){return;}
if(IPAddress.TryParse(d,out LocalIP)){
if(IPVersion==2){UseIPv6=LocalIP.AddressFamily==AddressFamily.InterNetworkV6;}
return;}else{
mA();
Dns.BeginGetHostEntry(LocalHost,LocalHostResolvedCallback,ResolveCounter);
while((LocalIP==null)&&(ede==null)){
JA(100);}}
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// Takes the first address, then prefers the first one of the family chosen by UseIPv6. An empty
/// list throws inside the try and ends up in ede. LocalHost is replaced by the address text.
/// </summary>
internal void Mk(IAsyncResult d){
IPHostEntry f;
int j=0;
System.Threading.Monitor.Enter(((WQt)this).r);try {
if(!ResolveCounter.Equals(d.AsyncState)){return;}
try{
f=Dns.EndGetHostEntry(d);
LocalIP=f.AddressList[0];
for(j=0;j<f.AddressList.Length;j++){
if(f.AddressList[j].AddressFamily==(UseIPv6?AddressFamily.InterNetworkV6:AddressFamily.InterNetwork)){
LocalIP=f.AddressList[j];
break;
}
}
if(IPVersion==2){
UseIPv6=LocalIP.AddressFamily==AddressFamily.InterNetworkV6;
}
LocalHost=LocalIP.ToString();
}catch(Exception mf){
ede=new YKM(mf);}
YKj.q(((WQt)this).r);} finally {
System.Threading.Monitor.Exit(((WQt)this).r);
}}
/// <summary>
/// When not active this returns gn(), not the stored LocalHost field.
/// </summary>
internal String lM(){
bool d=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref d);
String f;
if(IsActive &&  (this.LocalSocket!=null)){
f=((IPEndPoint)LocalSocket.LocalEndPoint).Address.ToString();}else{
f=this.gn();}
return f;
}finally{if(d){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// The endpoint is cleared so that gB builds a new one from the new port.
/// </summary>
internal void Mf(int d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive){
throw new YKM(106,"Cannot change the LocalPort at this time. A connection is in progress.");
}
LocalEndpoint=null;
LocalPort=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// While active this reports the port actually bound, so port 0 shows the one the system assigned.
/// </summary>
internal int le(){
bool d=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref d);
int f;
if(IsActive){
f=((IPEndPoint)LocalSocket.LocalEndPoint).Port;}else{
f=LocalPort;}
return f;
}finally{if(d){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// May change while active as long as the socket is not connected. Broadcast is switched off first
/// and switched on again only for the broadcast address string.
/// </summary>
public virtual void Md(String d){
int Mc;
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive&&UseConnection){
throw new YKM(101,"Cannot change the RemoteHost at this time. A connection is in progress.");
}
ResolveCounter++;
RemoteIP=null;
RemoteEndpoint=null;
RemoteHost=d==null?"":d;
if(RemoteHost.Length==0){return;}
if(LocalSocket!=null){
Mc=(int)LocalSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast);
if(Mc!=0){
LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast,0);}}
if(d.Equals(IPAddress.Broadcast.ToString())){
RemoteIP=IPAddress.Broadcast;
if(LocalSocket!=null){
Mc=(int)LocalSocket.GetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast);
if(Mc!=1){
LocalSocket.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.Broadcast,1);}}
return;}
if(IPAddress.TryParse(RemoteHost,out RemoteIP)){
// In auto mode (IPVersion 2), a LocalIP of the other family is dropped so that gB picks a matching
// local address.
if(IPVersion==2){
UseIPv6=RemoteIP.AddressFamily==AddressFamily.InterNetworkV6;
if(LocalIP!=null && (LocalIP.AddressFamily!=RemoteIP.AddressFamily)){
LocalIP=null;
}}
return;}else{
// ede is cleared so that an earlier error does not end the wait loop at once.
ede=null;
Dns.BeginGetHostEntry(RemoteHost,RemoteHostResolvedCallback,ResolveCounter);
while((RemoteIP==null)&&(ede==null)){
JA(100);}}
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
/// <summary>
/// Unlike Mk, there is no fallback to another family. If no address matches, error 102 is stored in
/// ede, which ends Md's wait.
/// </summary>
internal void MW(IAsyncResult d){
IPHostEntry f;
int j;
System.Threading.Monitor.Enter(((WQt)this).r);try {
if(!ResolveCounter.Equals(d.AsyncState)){return;}
try{
f=Dns.EndGetHostEntry(d);
for(j=0;j<f.AddressList.Length;j++){
if(f.AddressList[j].AddressFamily==(UseIPv6?AddressFamily.InterNetworkV6:AddressFamily.InterNetwork)){
RemoteIP=f.AddressList[j];
break;}}
if((IPVersion==2)&&(RemoteIP!=null)){
UseIPv6=RemoteIP.AddressFamily==AddressFamily.InterNetworkV6;
if(LocalIP!=null && (LocalIP.AddressFamily!=RemoteIP.AddressFamily)){
LocalIP=null;
}}
if(RemoteIP==null){
throw new YKM(102,(UseIPv6?"IPv6 address":"Address")+" not found for specified host.");}
RemoteHost=RemoteIP.ToString();
}catch(Exception mf){
ede=new YKM(mf);}
YKj.q(((WQt)this).r);} finally {
System.Threading.Monitor.Exit(((WQt)this).r);
}}
internal String li(){
String d=RemoteHost;
return d;
}
/// <summary>
/// The endpoint is cleared so that x() rebuilds it with the new port on the next send.
/// </summary>
internal void Mo(int d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
if(IsActive&&UseConnection){
throw new YKM(100,"Cannot change the RemotePort at this time. A connection is in progress.");
}
RemoteEndpoint=null;
RemotePort=d;
}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
internal int lG(){
int d=RemotePort;
return d;
}
/// <summary>
/// YKj.q wakes MI if it is waiting for receives to be enabled again.
/// </summary>
public virtual void ME(bool d){
bool f=false;try{System.Threading.Monitor.Enter(((WQt)this).r,ref f);
ReceiveEnabled=d;
YKj.q(((WQt)this).r);}finally{if(f){System.Threading.Monitor.Exit(((WQt)this).r);}}}
public virtual bool lD(){bool d=ReceiveEnabled;return d;}
/// <summary>
/// Retries until a receive is armed or the socket is gone. Each failure is reported through Pm. The
/// socket is passed as the state so callbacks can detect that it has been replaced.
/// </summary>
internal void lx(){
bool f=false;
while(LocalSocket!=null &&  (!f)){
try{
if(UseIPv6){
ReceiveEndPoint=new IPEndPoint(IPAddress.IPv6Any,0);}else{
ReceiveEndPoint=new IPEndPoint(IPAddress.Any,0);}
if(CaptureIPPacketInfo){
LocalSocket.BeginReceiveMessageFrom(ReceiveBuffer,0,MaxPacketSize,SocketFlags.None,ref ReceiveEndPoint,ReceiveCallback,LocalSocket);}else{
LocalSocket.BeginReceiveFrom(ReceiveBuffer,0,MaxPacketSize,SocketFlags.None,ref ReceiveEndPoint,ReceiveCallback,LocalSocket);}
f=true;
}catch(Exception ucf){
YKM l=new YKM(ucf);
Pm(l.W(),l.N());}}
}
/// <summary>
/// Ignores completions from a replaced socket. While receives are disabled it waits in 100 ms steps
/// through YKj.W.
/// </summary>
private void MI(IAsyncResult d){
Int32 k;
SocketFlags Smp;
IPPacketInformation Vaf;
Byte[] h;
IPEndPoint Mc;
String sr;
int po,ap;
System.Threading.Monitor.Enter(((WQt)this).r);try {
if(d.AsyncState!=(Object)LocalSocket){return;}
try{
k=0;
if(CaptureIPPacketInfo){
Smp=System.Net.Sockets.SocketFlags.None;
k=LocalSocket.EndReceiveMessageFrom(d,ref Smp,ref ReceiveEndPoint,out Vaf);
DestinationAddress = Vaf.Address;
}else{
k=LocalSocket.EndReceiveFrom(d,ref ReceiveEndPoint);
}
while(!ReceiveEnabled){
YKj.W(((WQt)this).r,100);if(d.AsyncState!=(Object)LocalSocket){return;}}
// Only the received count is copied, because ReceiveBuffer is reused by the next receive. For
// example, a 12-byte datagram yields a 12-byte array.
h=new Byte[k];
System.Array.Copy(ReceiveBuffer,0,h,0,k);
D(k);
Mc=(IPEndPoint)ReceiveEndPoint;
sr=Mc.Address.ToString();
po=Mc.Port;
UI(h,sr,po);
// If UI closed or replaced the socket, this return skips re-arming the receive.
if(d.AsyncState!=(Object)LocalSocket){return;}
}
catch(Exception di){
if(di is SocketException){
ap=((SocketException)di).ErrorCode;
// Errors 10035 and 10038 are dropped silently and 10054 is reported with its own text. In every
// case except the early returns, the receive is re-armed.
switch(ap){
case 10035:break;
case 10038:break;
case 10054:
H(ap,"Destination unreachable (service unavailable?).");
break;
default:
H(ap,"Winsock error in recv(): "+di.Message);
break;}}}
lx();
} finally {
System.Threading.Monitor.Exit(((WQt)this).r);
}}
/// <summary>
/// Forwards errors to Pm, which does nothing in this class; UI and gl are empty hooks.
/// </summary>
public virtual void H(int d,String f){Pm(d,f);}
public virtual void UI(Byte[] d,String f,int j){}
public virtual void gl(){}
public override void Pm(int d,String f){}
#endregion
}}
