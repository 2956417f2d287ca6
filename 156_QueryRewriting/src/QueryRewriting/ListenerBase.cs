/*
 * Adds a listening server socket to SecureTcpClient. Start resolves the local address, creates and
 * configures the socket, binds it (walking a configured port range on failure), then starts a
 * thread on AcceptLoop and waits until that thread raises listening. AcceptLoop hands each
 * accepted socket to the subclass through HasFreeSlot and AcceptClient, and SetLogSslPackets stops
 * it by clearing listening and closing the socket. These steps and the local host and port setters
 * lock the same object, CryptoSettings.x, and the setters refuse changes while listening.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
namespace QueryRewriting {
internal abstract partial class ListenerBase:SecureTcpClient {
public Thread listenThread = null;
private Socket serverSocket = null;
protected internal bool exclusive = true;
protected internal int backlog = 0;
protected internal bool listening = false;
protected internal bool useLocalFallbackHost = false;
protected internal bool useFallbackAddress = false;
private string portRange = "";
private int configuredPort = -1;
private bool useBackgroundThread = false;
internal ListenerBase(object owner, object context):base(owner, context) {
}
internal ListenerBase(object context):this(null, context) {
}
/// <summary>
/// When setting.k() is true the current value is returned as text; otherwise the value from
/// setting.X() is applied and an empty string is returned. Unknown names go to the base class.
/// </summary>
protected internal override string ApplyConfigSetting(ConfigReader setting) {
if (setting.U("BindExclusively")) {
if (setting.k()) {
return IsExclusive().ToString();
}
this.SetTransportOption(setting.X());
}
else if (setting.U("ShareLocalPort")) {
if (setting.k()) {
return IsExclusive() ? "false" : "true";
}
// ShareLocalPort is the inverse view of the same exclusive flag.
this.SetTransportOption(!setting.X());
}
else if (setting.U("ServerSocketHandle") && setting.k()) {
// ServerSocketHandle can only be read; with no open socket it reads as an empty string.
return serverSocket != null && serverSocket.Handle != IntPtr.Zero ? serverSocket.Handle.ToString() : "";
}
else if (setting.U("UseBackgroundThread")) {
if (setting.k()) {
return useBackgroundThread.ToString();
}
useBackgroundThread = setting.X();
}
else {
return base.ApplyConfigSetting(setting);
}
return "";
}
public override void SetLocalPort(int port) {
lock (((CryptoSettings)this).x) {
if (listening) {
throw new PgpException(106, "Cannot change LocalPort when Listening is true.");
}
base.SetLocalPort(port);
}
}
public override void SetLocalHost(string host) {
lock (((CryptoSettings)this).x) {
if (listening) {
throw new PgpException(107, "Cannot change LocalHost when Listening is true.");
}
this.LocalHostName = host;
Transport.D(StringHelper2.H(host));
}
}
public override int GetLocalPort() {
lock (((CryptoSettings)this).x) {
// While listening, the port is taken from serverSocket rather than from the configured value.
return listening ? DictionaryHelper.J(serverSocket) : base.GetLocalPort();
}
}
public override string GetLocalHost() {
lock (((CryptoSettings)this).x) {
// Order of choice: the bound socket, then the configured name, then the default host if
// useLocalFallbackHost is set, else empty.
if (listening) {
return DictionaryHelper.m(serverSocket);
}
if (this.LocalHostName != null && this.LocalHostName.Length > 0) {
return this.LocalHostName;
}
if (this.useLocalFallbackHost) {
return this.GetDefaultHost();
}
return "";
}
}
protected internal virtual string GetDefaultHost() {
return DictionaryHelper.A();
}
protected internal abstract bool HasFreeSlot();
protected internal abstract bool AcceptClient(Socket client);
public void SetBacklog(int value) {
// Zero and negative values are stored as 0, which Start turns into a backlog of 50.
this.backlog = value > 0 ? value : 0;
}
public int GetBacklog() {
return this.backlog;
}
public void SetTransportOption(bool value) {
exclusive = value;
}
public bool IsExclusive() {
return exclusive;
}
public string GetConfiguredHost() {
return this.portRange;
}
public void SetConfiguredHost(string value) {
// Changing the range resets configuredPort to -1, so the next Start picks its port from the range
// afresh.
this.configuredPort = -1;
this.portRange = value == null ? "" : value;
}
public int GetConfiguredPort() {
return this.configuredPort;
}
public void SetConfiguredPort(int value) {
this.configuredPort = value;
}
public bool IsListening() {
return listening;
}
public virtual void Start(bool enable) {
if (enable) {
// An active listener is stopped first, waiting for its thread to end, before a new socket is made.
if (listening) {
this.GetReceiveChunkSize();
}
UpdateEffectiveReconnectMode();
// Reconnect modes 0 and 1 need a server certificate and valid protocols and cipher suites before
// binding.
if (GetReconnectMode() == 1 || GetReconnectMode() == 0) {
if (GetSslServerCertificate() == null) {
throw new PgpException(282, "A valid certificate is required before the server can be activated.");
}
this.ValidateSslProtocols();
SecureTcpClient.ValidateCipherSuites(((CryptoSettings)this).b(), GetSslEnabledCipherSuites());
}
IPAddress address = null;
string host = GetLocalHost();
int port = this.GetLocalPort();
Exception createError = null;
try {
// Starts from the wildcard address of the chosen family; a host that parses as an IP is used
// directly, and a name is looked up, preferring the first address of the wanted family and
// otherwise taking the first address.
address = GetUseIPv6Flag() ? IPAddress.IPv6Any : IPAddress.Any;
if (host.Length > 0) {
IPHostEntry entry = !IPAddress.TryParse(host.Trim(), out address) ? Dns.GetHostEntry(host) : null;
if (entry != null && entry.AddressList.Length > 0) {
address = entry.AddressList[0];
for (int n = 0; n < entry.AddressList.Length; n++) {
if (entry.AddressList[n].AddressFamily == (GetUseIPv6Flag() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
address = entry.AddressList[n];
break;
}
}
}
}
serverSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
}
catch (Exception ex) {
serverSocket = null;
createError = ex;
}
try {
// The fallback address is tried only when no socket exists, no host was given and
// useFallbackAddress is set; if it also fails, its error replaces the earlier one.
if (serverSocket == null && (host == null || host.Length == 0) && useFallbackAddress) {
address = AddressHelper.A();
serverSocket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
}
}
catch (Exception ex) {
serverSocket = null;
createError = ex;
}
if (serverSocket == null) {
string message = "Could not create server socket";
if (createError != null) {
message = message + ": " + PgpException.D(createError);
}
else {
message += ".";
}
// Socket errors keep their mapped code; other failures use code 0.
throw new PgpException(createError is SocketException ? PgpException.I(createError) : 0, message);
}
try {
try {
// IPv6 sockets are made dual-stack when GetIPVersion() returns 2; a failure here is ignored.
if (address.AddressFamily == AddressFamily.InterNetworkV6 && GetIPVersion() == 2) {
serverSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
}
}
catch (Exception) {
}
try {
// ExclusiveAddressUse is not set when running on Mono.
if (Type.GetType("Mono.Runtime", false) == null) {
serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, exclusive ? 1 : 0);
}
}
catch (TypeLoadException) {
}
// ReuseAddress is written only when its current state disagrees with exclusive: exclusive
// listeners turn it off, shared ones turn it on.
bool reuseOff = (int)serverSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) != 1;
if (reuseOff != exclusive) {
serverSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, exclusive ? 0 : 1);
}
}
catch (Exception ex) {
serverSocket = null;
string message = "Could not configure server socket: " + PgpException.D(ex);
throw new PgpException(ex is SocketException ? PgpException.I(ex) : 0, message);
}
if (this.portRange != null && this.portRange.Length > 0) {
// With a range, the first port tried comes from the range instead of the local port.
this.configuredPort = GetNextPortInRange(this.portRange, this.configuredPort);
port = this.configuredPort;
}
// firstPort marks where the walk began, so a full cycle through the range can be detected.
int firstPort = this.configuredPort;
while (true) {
try {
serverSocket.Bind(new IPEndPoint(address, port));
// A backlog of 0 means 50.
serverSocket.Listen(this.backlog == 0 ? 50 : this.backlog);
this.configuredPort = port;
break;
}
catch (Exception ex) {
int code = PgpException.I(ex);
string message = "Could not bind server socket: " + PgpException.D(ex);
// Without a range any bind failure is fatal. With one, the next port is taken and the failure is
// reported through NotifyError, and the walk ends with an error when the range returns -1 or comes
// back to firstPort.
if (this.portRange != null && this.portRange.Length > 0) {
this.configuredPort = GetNextPortInRange(this.portRange, this.configuredPort);
}
if (this.portRange == null || this.portRange.Length == 0 || this.configuredPort == -1) {
serverSocket = null;
throw new PgpException(code, message);
}
if (this.configuredPort == firstPort) {
serverSocket = null;
throw new PgpException(code, message);
}
port = this.configuredPort;
NotifyError(code, message);
}
}
try {
listenThread = new Thread(new ThreadStart(AcceptLoop));
listenThread.IsBackground = useBackgroundThread;
listenThread.Start();
// AcceptLoop sets listening as its first step, so this loop ends once the thread runs.
while (!listening) {
WaitWithTimeout(1);
}
}
catch (PgpException) {
// If waiting fails, the half-started listener is stopped before the error is rethrown.
this.GetReceiveChunkSize();
throw;
}
}
else {
if (listening) {
this.GetReceiveChunkSize();
}
}
}
protected internal void GetReceiveChunkSize() {
this.SetLogSslPackets(true);
}
protected internal virtual void SetLogSslPackets(bool wait) {
lock (((CryptoSettings)this).x) {
// Nothing to do when neither a listener nor its thread exists.
if (!listening && listenThread == null) {
return;
}
listening = false;
if (serverSocket != null) {
try {
// Closing the socket makes a blocked Accept end with an exception, after which AcceptLoop sees
// listening false and exits.
serverSocket.Close();
}
catch (IOException) {
}
}
DictionaryHelper.Y(((CryptoSettings)this).x);
if (wait) {
// With wait, polls through DictionaryHelper.c until AcceptLoop clears listenThread; waiting from
// the listener thread itself would never end.
while (listenThread != null) {
DictionaryHelper.c(((CryptoSettings)this).x, 20);
}
}
}
}
protected internal virtual void AcceptLoop() {
listening = true;
while (listening) {
// listening is checked under the lock so a stop between iterations is seen before the next Accept.
lock (((CryptoSettings)this).x) {
if (!listening) {
break;
}
}
try {
// Accept runs outside the lock, so the setters and SetLogSslPackets are not blocked while waiting
// for a client.
Socket client = serverSocket.Accept();
lock (((CryptoSettings)this).x) {
// Subclass callbacks run under the lock; a client refused for lack of a slot or by AcceptClient is
// shut down and closed, ignoring errors.
if (!this.HasFreeSlot()) {
NotifyError(0, "Out of connection slots.");
try {
client.Shutdown(SocketShutdown.Both);
}
catch (Exception) {
}
try {
client.Close();
}
catch (Exception) {
}
}
else {
try {
if (!AcceptClient(client)) {
try {
client.Shutdown(SocketShutdown.Both);
}
catch (Exception) {
}
try {
client.Close();
}
catch (Exception) {
}
}
// AcceptClient may stop listening, as FileTransferSession does to take one client; the loop then
// clears its socket and thread and returns at once.
if (!listening) {
serverSocket = null;
listenThread = null;
DictionaryHelper.Y(((CryptoSettings)this).x);
return;
}
}
catch (Exception ex) {
// A failure in AcceptClient closes that client and is reported, but listening goes on.
try {
client.Shutdown(SocketShutdown.Both);
}
catch (Exception) {
}
try {
client.Close();
}
catch (Exception) {
}
NotifyError(0, "Listening error: " + PgpException.D(ex));
ReportError(ex);
}
}
}
}
catch (SocketException) {
}
catch (IOException) {
}
catch (Exception ex) {
// Socket and IO errors, such as those from closing the socket during Accept, end this iteration
// quietly; the while condition then decides whether to go on.
NotifyError(0, PgpException.D(ex));
}
}
lock (((CryptoSettings)this).x) {
// The thread reference is cleared last, which lets a waiting SetLogSslPackets return.
serverSocket = null;
DictionaryHelper.Y(((CryptoSettings)this).x);
}
listenThread = null;
}
}
}
