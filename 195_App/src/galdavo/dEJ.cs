/*
 * Wraps the base connection with Couchbase-specific setup and server failover. The constructor
 * reads the settings once. It either stores a comma-separated server list or resolves one cloud
 * node through ResolveCloudServer, and it keeps any setup failure in initError so that t, O, Em
 * and Fa rethrow it instead of running. With several servers, t, O and Em share one retry pattern:
 * a connection-type failure, as judged by IsConnectionError, walks the other servers in ring
 * order, checks each with TestConnection, repeats the call, and records the server that worked in
 * activeIndex. The chosen host reaches later calls only through the _activeServer and _activePort
 * values passed to Fs.
 */
namespace galdavo
{
    internal class dEJ : lm
    {
        private cz settings;
        private bool useAnalytics;
        private bool allowJsonParameters;
        private bool validateJsonParameters;
        private bool multipleServers;
        private string[] servers;
        /// <summary>
        /// activeIndex is the server that last succeeded; currentIndex is the server being tried
        /// during a failover pass. Both are read only when servers was filled, that is, with
        /// several servers.
        /// </summary>
        private int activeIndex;
        private int currentIndex;
        /// <summary>
        /// Holds the message of the most recent failed TestConnection; the failover loops read it
        /// when they list each server's failure.
        /// </summary>
        private string lastTestError;
        /// <summary>
        /// Set only by the constructor and thrown by every public operation, so a bad setup fails
        /// each call rather than the constructor.
        /// </summary>
        private System.Exception initError;
        public dEJ(cz connectionSettings,nI owner) : base(connectionSettings,owner) {
settings=connectionSettings;
this.initError=null;
string server=xF.Nc(connectionSettings.vn("Server"),"");
try {
allowJsonParameters=xF.NV(connectionSettings.vn("AllowJSONParameters"),false);validateJsonParameters=xF.NV(connectionSettings.vn("ValidateJSONParameters"),false);
useAnalytics=xF.No(connectionSettings.vn("CouchbaseService"),"Analytics");
// Any comma in Server switches to the failover list, and cloud mode refuses that combination.
this.multipleServers=server.Contains(",");
bool cloud=xF.No(connectionSettings.vn("ConnectionMode"),"cloud");
if(cloud&&this.multipleServers) {
this.initError=new Fm("Couchbase","Multiple servers cannot be used with Cloud connections");}
else if(this.multipleServers) {
this.servers=xF.xW(server,',');
this.activeIndex=0;
currentIndex=0;
// The first server goes to Fs as _activeServer so that the first call is sent there.
connectionSettings.Fs("_activeServer",this.servers[0]);
}
else if(cloud) {
try {
this.ResolveCloudServer(server);
}
catch(System.Exception cloudError) {
// The cloud failure is kept as the inner exception, with its message repeated in the new one.
this.initError=new Fm("Couchbase","Failed to get cloud connection: "+xF.Pi(cloudError),cloudError);
}
}
}
catch(System.Exception error) {
// Errors from reading the settings also land in initError, so the constructor itself does not
// throw.
this.initError=error;
}
// The stored error is logged when settings.vs() gives a logger, then left for the next operation
// to throw.
if(this.initError!=null) {
FI logger=settings.vs();
if(logger!=null) {
logger.EK(1,Fz.K,this.initError);}
}
}
private void ResolveCloudServer(string server) {
bool useSsl=xF.NV(settings.vn("UseSSL"),false);
if(server.StartsWith("https://")) {
server=dIV.g(server,8);
useSsl=true;
}
else {
if(server.StartsWith("http://")) {
server=dIV.g(server,7);
}
}
string dnsServer=settings.vn("DNSServer");
if(xF.xu(dnsServer)) {
throw new Fm("Couchbase","A DNSServer must be provided when making a Cloud connection");}
bOy<string> bootstrapNodes;
try {
bootstrapNodes=dch.w(settings.vs(),server,useSsl,dnsServer);
}
catch(System.Exception lookupError) {
throw new Fm("Couchbase",xF.Pi(lookupError),lookupError);
}
if(bootstrapNodes.ty()==0) {
throw new Fm("Couchbase","Could not find any cloud nodes. Please check your Server setting.");}
string selectedHost=null;
string selectedPort=null;
string connectionKey=((lI)(object)settings).wG();
FI logger=settings.vs();
System.Exception lastError=null;
foreach(string bootstrapNode in bootstrapNodes)
{
dcS client=null;
if(logger!=null) {
logger.G(2,Fz.K,"Resolving services from bootstrap node {0}",bootstrapNode);
}
// Each entry is expected as host:port. An entry with no ':' makes hostAndPort[1] throw, and the
// catch records that like any other node failure.
string[] hostAndPort=xF.xW(bootstrapNode,':');
try {
client=new dcS(connectionKey,logger);
client.Q(hostAndPort[0],xF.NG(hostAndPort[1],-1),useSsl,settings);
// Cleared only after Q succeeds. A node that fails while connecting keeps the error recorded for
// an earlier node, while a failure after this point is recorded fresh.
lastError=null;
client.w(settings);
bOy<dcz> nodes=client.V();
string[] selected=SelectNode(nodes,useSsl);
// The closing request is sent before the selection is checked, so every node that was reached gets
// it; the finally block closes the client in all cases.
client.d();
if(selected!=null) {
selectedHost=selected[0];
selectedPort=selected[1];
break;}
// Reached when the cluster map had no node with a port for the chosen service; the loop goes on to
// the next bootstrap node.
lastError=new Fm("Couchbase","Could not find any nodes configured for "+(useAnalytics?"Analytics":"N1QL"));
}
catch(System.Exception nodeError) {
if(logger!=null) {
logger.EK(1,Fz.K,nodeError);}
// Only the first error since lastError was last cleared is kept.
if(lastError==null) {
lastError=nodeError;}
}
finally {
if(client!=null) {
client.o();}
}
}
if(!xF.xu(selectedHost)) {
string scheme=useSsl?"https://":"http://";
if(logger!=null) {
logger.G(2,Fz.K,"Selected active server {0}{1}:{2}",scheme,selectedHost,selectedPort);
}
settings.Fs("_activeServer",scheme+selectedHost);
settings.Fs("_activePort",selectedPort);
}
else {
if(lastError!=null) {
throw lastError;}
throw new Fm("Couchbase","Could not retrieve cloud connection information for unknown reason");}
}
/// <summary>
/// Returns the first node in cluster-map order whose port for the current service is set: n or S,
/// which V filled from cbasSSL and cbas, for analytics, and U, filled from n1qlSSL, or i otherwise,
/// the SSL field when useSsl holds. The result is {host, port}, or null when no node qualifies.
/// </summary>
private string[] SelectNode(bOy<dcz> nodes,bool useSsl) {
foreach(dcz node in nodes)
{
string port;
if(useAnalytics) {
if(useSsl) {
port=node.n;}
else {
port=node.S;}
}
else {
if(useSsl) {
port=node.U;}
else {
port=node.i;}
}
if(!xF.xu(port)) {
string[] result=new string[2];
result[0]=node.d;
result[1]=port;
return result;
}
}
return null;
}
/// <summary>
/// Classifies by message text only. Three phrases may appear anywhere, one must be the whole
/// message, and the other six must start it, HTTP 504, 502 and 418 among them. Any other message
/// counts as a non-connection error and is not retried.
/// </summary>
private bool IsConnectionError(System.Exception error) {
string message=xF.Pi(error);
bool result;
if(message.Contains("Timeout.")) {
result=true;}
else {
if(message.Contains("No connection could be made because the target machine actively refused it")) {
result=true;}
else {
if(message.Contains("Invalid JSON markup")) {
result=true;}
else {
if(message.Equals("Action impossible while not connected.")) {
result=true;}
else {
if(message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond")) {
result=true;}
else {
if(message.StartsWith("Connection failed: An existing connection was forcibly closed")) {
result=true;}
else {
if(message.StartsWith("Connection Closed")) {
result=true;}
else {
if(message.StartsWith("HTTP protocol error. 504")) {
result=true;}
else {
if(message.StartsWith("HTTP protocol error. 502")) {
result=true;}
else {
if(message.StartsWith("HTTP protocol error. 418")) {
result=true;}
else {
result=false;}
}
}
}
}
}
}
}
}
}
return result;
}
/// <summary>
/// Calls base.Fa directly, so this class's initError check is skipped. A connection-type failure
/// becomes false, with its message in lastTestError; any other error propagates and ends the
/// failover pass.
/// </summary>
private bool TestConnection() {
try {
base.Fa();
return true;
}
catch(System.Exception error) {
bool connectionError=this.IsConnectionError(error);
if(!connectionError) {
throw;}
lastTestError=xF.Pi(error);
return false;
}
}
private void AdvanceServer() {
// Always steps from activeIndex, not currentIndex. Example: with 3 servers and activeIndex 2,
// currentIndex becomes 0.
currentIndex=(this.activeIndex+1)%this.servers.Length;
settings.Fs(dOu.YY,"");
}
/// <summary>
/// Names servers[currentIndex], so it must be called before currentIndex moves on; the original
/// error stays as the inner exception.
/// </summary>
private System.Exception WrapServerError(System.Exception error) {
System.Exception wrapped=new System.Exception("When connected to server "+this.servers[currentIndex]+": "+xF.Pi(error),error);return wrapped;
}
/// <summary>
/// A single-server connection rethrows unchanged. With several servers, a non-connection error is
/// rethrown wrapped with the server name. Otherwise each other server is tried once in ring order
/// until currentIndex comes back to activeIndex; for example, 3 servers with activeIndex 0 try 1
/// and then 2. The final exception lists every failure and keeps the first error as inner.
/// </summary>
public override IJK[] t(string c,string f,string j,string[] k) {
if(this.initError!=null) {
throw this.initError;}
ddI failures;
try {
IJK[] tables=base.t(c,f,j,k);return tables;
}
catch(System.Exception error) {
if(!this.multipleServers) {
throw;}
bool connectionError=this.IsConnectionError(error);
if(!connectionError) {
throw this.WrapServerError(error);}
failures=new ddI();
failures.sF("\n").sF(this.servers[currentIndex]).sF(": ").sF(xF.Pi(error));
AdvanceServer();
while(currentIndex!=this.activeIndex)
{
settings.Fs("_activeServer",this.servers[currentIndex]);
if(this.TestConnection()) {
try {
IJK[] retried=base.t(c,f,j,k);
// Only a successful retry moves activeIndex, so the next failover starts after the server that now
// works.
this.activeIndex=currentIndex;
return retried;}
catch(System.Exception retryError) {
if(!this.IsConnectionError(retryError)) {
throw this.WrapServerError(retryError);}
failures.sF("\n").sF(this.servers[currentIndex]).sF(": ").sF(xF.Pi(retryError));
}
}
else {
// A failed test skips the retry for this server and records the test message instead.
failures.sF("\n").sF(this.servers[currentIndex]).sF(": In connection test: ").sF(lastTestError);
}
currentIndex=(currentIndex+1)%this.servers.Length;
}
throw new Fm("Couchbase","Could not get tables, all servers failed: "+failures.ToString(),error);
}
}
/// <summary>
/// Same failover loop as t; only the operation called and the final message differ.
/// </summary>
public override bzJ[] O(string c,string f,string j,string k) {
if(this.initError!=null) {
throw this.initError;}
ddI failures;
try {
bzJ[] columns=base.O(c,f,j,k);return columns;
}
catch(System.Exception error) {
if(!this.multipleServers) {
throw;}
bool connectionError=this.IsConnectionError(error);
if(!connectionError) {
throw this.WrapServerError(error);}
failures=new ddI();
failures.sF("\n").sF(this.servers[currentIndex]).sF(": ").sF(xF.Pi(error));
AdvanceServer();
while(currentIndex!=this.activeIndex)
{
settings.Fs("_activeServer",this.servers[currentIndex]);
if(this.TestConnection()) {
try {
bzJ[] retried=base.O(c,f,j,k);
this.activeIndex=currentIndex;
return retried;}
catch(System.Exception retryError) {
if(!this.IsConnectionError(retryError)) {
throw this.WrapServerError(retryError);}
failures.sF("\n").sF(this.servers[currentIndex]).sF(": ").sF(xF.Pi(retryError));
}
}
else {
failures.sF("\n").sF(this.servers[currentIndex]).sF(": In connection test: ").sF(lastTestError);
}
currentIndex=(currentIndex+1)%this.servers.Length;
}
throw new Fm("Couchbase","Could not get columns, all servers failed: "+failures.ToString(),error);
}
}
/// <summary>
/// When c.ns() holds, dcc rewrites the SQL text using the JSON parameter options and the analytics
/// flag. The result is parsed again and stored back into c through vb before the first attempt, so
/// retries reuse the rewritten statement. The failover loop that follows matches t.
/// </summary>
public override al Em(EO c,bzV f,int j) {
if(this.initError!=null) {
throw this.initError;}
IJm statement=c.nb();
if(c.ns()) {
string sql=statement.P().V();
dcc rewriter=new dcc(sql,f);
rewriter.H(allowJsonParameters);
rewriter.g(validateJsonParameters);
rewriter.S(useAnalytics);
sql=rewriter.R();
brW parsed=new brW(new bln(sql),(ES)null);
statement=new IJm(new brl(sql,(bTd)parsed,(blV)0),statement.g(),statement.B(),statement.e());
c.vb(statement);
}
ddI failures;
try {
al result=base.Em(c,f,j);return result;
}
catch(System.Exception error) {
if(!this.multipleServers) {
throw;}
bool connectionError=this.IsConnectionError(error);
if(!connectionError) {
throw this.WrapServerError(error);}
failures=new ddI();
failures.sF("\n").sF(this.servers[currentIndex]).sF(": ").sF(xF.Pi(error));
AdvanceServer();
while(currentIndex!=this.activeIndex)
{
settings.Fs("_activeServer",this.servers[currentIndex]);
if(this.TestConnection()) {
try {
al retried=base.Em(c,f,j);
this.activeIndex=currentIndex;
return retried;}
catch(System.Exception retryError) {
if(!this.IsConnectionError(retryError)) {
throw this.WrapServerError(retryError);}
failures.sF("\n").sF(this.servers[currentIndex]).sF(": ").sF(xF.Pi(retryError));
}
}
else {
failures.sF("\n").sF(this.servers[currentIndex]).sF(": In connection test: ").sF(lastTestError);
}
currentIndex=(currentIndex+1)%this.servers.Length;
}
throw new Fm("Couchbase","Could not execute query, all servers failed: "+failures.ToString(),error);
}
}
/// <summary>
/// Throws the stored setup error if there is one; otherwise defers to base.
/// </summary>
public override void Fa() {
if(this.initError!=null) {
throw this.initError;}
base.Fa();
}
}
}
