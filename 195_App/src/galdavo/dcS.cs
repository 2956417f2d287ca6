/*
 * Talks to one cluster node in the packet format of dcV so that its cluster map can be read. Q
 * connects and sends the HELO packet, w authenticates, V requests the map and parses it into dcz
 * entries, d sends a closing request, and o closes the connection. Each step resets one dcV
 * response over receiveBuffer, sends a dcV request built in sendBuffer, and waits in ReadResponse
 * until the response is complete; vJ feeds received bytes into that response. Q must run first,
 * because every later step uses the connection it opens.
 */
namespace galdavo
{
    internal sealed class dcS : dcg
    {
        private dTI connection;
        private dyT sendBuffer;
        private dyT receiveBuffer;
        private dcV response;
        private string connectionKey;
        private FI logger;
        private string host;
        public dcS(string key,FI log) {
connectionKey=key;logger=log;sendBuffer=new dyT();receiveBuffer=new dyT();
}
public void Q(string server,int port,bool useSsl,cz settings) {
host=server;string serverCert=xF.Nc(settings.vn("SSLServerCert"),"");
connection=new dTI(server,port);
connection.V(this);
connection.e(10);
connection.R(connectionKey);
connection.j(logger);
connection.L(settings);
connection.o("EXPLICIT");
// Without SSL, or with SSL but no SSLServerCert, only the ReduceMemoryAllocation option is set;
// with both, the certificate goes to T first.
if(!useSsl||xF.xu(serverCert)) {
connection.H("ReduceMemoryAllocation=1");
}
else {
connection.T(serverCert);
connection.H("ReduceMemoryAllocation=1");
}
string firewallServer=settings.vn("FirewallServer");
if(!xF.xu(firewallServer)) {
string firewallPort=settings.vn("FirewallPort");
string firewallUser=settings.vn("FirewallUser");
connection.N(firewallServer);
connection.d(xF.NG(firewallPort,-1));
if(!xF.xu(firewallUser)) {
string firewallPassword=settings.vn("FirewallPassword");
connection.S(firewallUser);
connection.z(firewallPassword);
}
string firewallType=settings.vn("FirewallType");
// FirewallType none, tunnel, socks4 and socks5 map to 0 through 3; any other value leaves HL
// uncalled. None of this runs unless FirewallServer is set.
if(dIV.S(firewallType,"none")) {
connection.HL(0);
}
else {
if(dIV.S(firewallType,"tunnel")) {
connection.HL(1);
}
else {
if(dIV.S(firewallType,"socks4")) {
connection.HL(2);
}
else {
if(dIV.S(firewallType,"socks5")) {
connection.HL(3);
}
}
}
}
}
connection.HH(true);
if(useSsl) {
connection.g();
}
if(logger!=null) {
logger.G(3,Fz.K,"Sending HELO request to server");
}
this.ResetResponse();
dcV request=new dcV(sendBuffer);
request.R(connection);
// ReadResponse(false) throws if the connection drops first, and a non-zero status fails the
// connect.
ReadResponse(false);
if(response.k()!=0) {
throw new Fm("Couchbase","Failed to connect to server: status "+response.k());}
}
/// <summary>
/// Asks the node for its mechanism list and accepts only an exact PLAIN among the space-separated
/// names. It then loops with the authenticator: each reply's value becomes the next challenge, and
/// the loop repeats while the status is 33. The first pass sends through B and later passes through
/// R; a final status other than 0 means the credentials were rejected.
/// </summary>
public void w(cz settings) {
string user=settings.vn("User");string password=settings.vn("Password");
if(logger!=null) {
logger.G(3,Fz.K,"Sending SASL LISTMECHS request to server");
}
this.ResetResponse();
dcV request=new dcV(sendBuffer);
request.u(connection);
ReadResponse(false);
if(response.k()!=0) {
throw new Fm("Couchbase","Failed to authenticate to server: status "+response.k());}
bool plainSupported=false;
string[] mechanisms=xF.xW(xF.PN(response.S()),' ');
foreach(string mechanism in mechanisms)
{
if(mechanism.Equals("PLAIN")) {
plainSupported=true;
break;}
}
dTO authenticator;
byte[] mechanismName;
if(plainSupported) {
authenticator=new dTc(user,password);
authenticator.iK(true);
mechanismName=dcV.K;
}
else {
throw new Fm("Couchbase","Failed to authenticate to server: no mutually supported auth mode");}
bool firstStep=true;
// Starting at 33 forces at least one pass, and the first challenge is the empty dfo.
int status=33;
byte[] challenge=dcV.dfo;
while(status==33)
{
authenticator.bZ(challenge);
byte[] answer=authenticator.iZ();
if(firstStep) {
if(logger!=null) {
logger.G(3,Fz.K,"Sending SASL AUTH request to server");
}
this.ResetResponse();
request.B(connection,mechanismName,answer);
ReadResponse(false);
status=response.k();
challenge=response.S();
firstStep=false;
}
else {
if(logger!=null) {
logger.G(3,Fz.K,"Sending SASL STEP request to server");
}
this.ResetResponse();
request.R(connection,mechanismName,answer);
ReadResponse(false);
status=response.k();
challenge=response.S();
}
}
if(status!=0) {
throw new Fm("Couchbase","Failed to authenticate to server: credentials rejected");}
}
/// <summary>
/// Reads the /json/nodesExt entries, counted from 1. The hostname is taken from the external
/// alternate address, else from hostname, else it is the connected host when thisNode is "true".
/// Entries left without a hostname are skipped. Ports are read under ports or services, with U, S
/// and n taken from n1qlSSL, cbas and cbasSSL.
/// </summary>
public bOy<dcz> V() {
if(logger!=null) {
logger.G(3,Fz.K,"Sending CLUSTERCONFIG request to server");
}
this.ResetResponse();
dcV request=new dcV(sendBuffer);
request.w(connection);
ReadResponse(false);
if(response.k()!=0) {
throw new Fm("Couchbase","Failed to get cluster info: status "+response.k());}
string json=xF.PN(response.S());
if(logger!=null) {
logger.G(3,Fz.K,"Received cluster map JSON: {0}",json);
}
Im parser=new Im();
parser.o(true);
parser.L(json);
parser.H();
parser.N("/json/nodesExt");
int count=parser.N();
bOy<dcz> nodes=new bOy<dcz>();
for(int index=1;index<=count;index++)
{
parser.N("./["+index+"]");
string servicesPath=null;
string hostname=null;
if(parser.B("./alternateAddresses/external/hostname")) {
parser.N("./alternateAddresses/external/hostname");
hostname=xF.xx(parser.P(),true);
parser.N("..");
}
else {
if(parser.B("./hostname")) {
parser.N("./hostname");
hostname=xF.xx(parser.P(),true);
parser.N("..");
}
else {
if(parser.B("./thisNode")) {
parser.N("./thisNode");
if("true".Equals(parser.P())) {
hostname=host;}
parser.N("..");
}
}
}
if(parser.B("./ports")) {
servicesPath="./ports";
}
else {
if(parser.B("./services")) {
servicesPath="./services";
}
}
if(!xF.xu(hostname)) {
dcz node=new dcz();
node.d=hostname;
parser.N(servicesPath);
if(parser.B("")) {
parser.N("");
node.b=xF.xx(parser.P(),true);
parser.N("..");
}
if(parser.B("")) {
parser.N("");
node.E=xF.xx(parser.P(),true);
parser.N("..");
}
if(parser.B("")) {
parser.N("");
node.i=xF.xx(parser.P(),true);
parser.N("..");
}
if(parser.B("./n1qlSSL")) {
parser.N("./n1qlSSL");
node.U=xF.xx(parser.P(),true);
parser.N("..");
}
if(parser.B("./cbas")) {
parser.N("./cbas");
node.S=xF.xx(parser.P(),true);
parser.N("..");
}
if(parser.B("./cbasSSL")) {
parser.N("./cbasSSL");
node.n=xF.xx(parser.P(),true);
parser.N("..");
}
nodes.Add(node);
}
// Going back to the array after each entry keeps the next relative ./[index] lookup valid.
parser.N("/json/nodesExt");
}
return nodes;
}
/// <summary>
/// Uses ReadResponse(true) because losing the connection after this request is not treated as an
/// error.
/// </summary>
public void d() {
this.ResetResponse();
dcV request=new dcV(sendBuffer);
request.o(connection);
ReadResponse(true);
}
public void o() {
if(connection!=null) {
connection.o();
connection.S();
}
}
/// <summary>
/// Needed before every request so that bytes left from an earlier reply are not parsed as part of
/// the next one.
/// </summary>
private void ResetResponse() {
receiveBuffer.im();
response=new dcV(receiveBuffer);
}
/// <summary>
/// Calls connection.M() until the response is complete or connection.R() turns false; only with
/// allowDisconnect may the second case pass silently.
/// </summary>
private void ReadResponse(bool allowDisconnect) {
while(!response.M()&&connection.R())
{
connection.M();
}
if(!allowDisconnect&&!connection.R()) {
throw new Fm("Couchbase","Connection to cloud cluster was lost");}
}
/// <summary>
/// Every received chunk goes to the current response, and one arriving after the response is
/// complete makes A throw; the result is always true.
/// </summary>
public bool vJ(byte[] data,int offset,int length) {
response.A(data,offset,length);
bool handled=true;return handled;
}
}
}
