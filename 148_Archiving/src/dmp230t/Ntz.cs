/*
 * Handles a binlog download command: the response packet stream is written to a file, with no rows
 * returned. The file path is built from the download_folder and binlog_filename parameters, and
 * the constructor resolves and checks it. iV performs the whole download on its first call. The
 * row and column members report an empty result with no columns.
 */
using System;
namespace dmp230t {
internal class Ntz : Ntc {
private static dLQ[] binlogColumns;
private Njj connection;
private Njx channel;
private string binlogFileName;
private string filePath;
private bool downloaded;
public Ntz(NjU owner, Njd command, LRo<NjQ> parameters) : base(owner, command) {
string downloadFolder = null;
NNy<NjQ> enumerator = parameters.E();
try {
while (enumerator.MoveNext()) {
NjQ parameter = enumerator.Current;
if (fi.RO(parameter.C(), "download_folder")) {
downloadFolder = parameter.B();
} else if (fi.RO(parameter.C(), "binlog_filename")) {
binlogFileName = parameter.B();
}
}
} finally {
if (enumerator != null) {
((System.IDisposable)enumerator).Dispose();
}
}
filePath = fi.O(downloadFolder, binlogFileName);
// The resolved path must lie strictly inside the folder; the check runs only when a file name was
// given.
if (!string.IsNullOrEmpty(binlogFileName) && !IsInsideFolder(downloadFolder, filePath)) {
throw new AN("BinLog", fi.VF("Invalid Binlog file name: {0}.", binlogFileName));
}
}
private static bool IsInsideFolder(string folder, string path) {
string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
// A trailing separator stops a sibling folder from matching. Example: with root /data/dl/, a path
// /data/dl2/f does not match, and the root itself fails the length test.
root = root.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
string full = System.IO.Path.GetFullPath(path);
return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
}
public static dLQ[] C() {
if (binlogColumns == null) {
string table = "SYS_COM_BINLOG_DUMP";
string prefix = "binlog.";
dLQ[] list = new dLQ[4];
list[0] = new dLQ(0, prefix + "server_id", null, null, table, "server_id", 1, 11, 10, 0, 0, false, true, "INTEGER", null, null);
list[1] = new dLQ(1, prefix + "binlog_filename", null, null, table, "binlog_filename", 1, 16, 128, 128, 0, false, true, "VARCHAR", null, null);
list[2] = new dLQ(2, prefix + "binlog_pos", null, null, table, "binlog_pos", 1, 11, 10, 0, 0, false, true, "INTEGER", null, null);
list[3] = new dLQ(3, prefix + "download_folder", null, null, table, "download_folder", 1, 16, 128, 128, 0, false, true, "VARCHAR", null, null);
binlogColumns = list;
}
return binlogColumns;
}
/// <summary>
/// Only stores the connection and channel; the base reset is not run. The base constructor's
/// RZ(null, null) call also lands here.
/// </summary>
public override void RZ(Njj connection, Njx packetChannel) {
this.connection = connection;
channel = packetChannel;
}
public override int iV() {
// The download happens once; later calls, or calls without a channel, return -1.
if (channel == null || downloaded) {
return -1;
}
byte[] header = channel.g(true);
int status = Njp.F(header, 0);
if (status != 0) {
if (status == 255) {
NgL error;
try {
error = NjA.w(new NWg(header), connection.y(), connection.r());
} catch (NgA ex) {
throw new AN("BinLog", Nyz.D(ex));
}
throw new AN("BinLog", error.M());
}
throw new AN("BinLog", fi.VF("Unknown packet header, content: {0}.", fi.Lk(header)));
}
NQV file = null;
int extraPackets = 0;
int extraSize = 0;
bool succeeded = false;
try {
try {
file = new NQV(filePath);
// The file starts with the fixed binlogMagic bytes before any event data.
file.XU(binlogMagic);
byte[] packet;
while ((packet = channel.g(true)) != null) {
channel.I(packet);
if (Njp.F(packet, 0) == 0) {
// Each data packet is written without its first 5 bytes.
file.h(packet, 5, packet.Length - 5);
// Byte 9 is the fifth byte of the written payload. The value 4 ends the download, and any packets
// still readable are only counted and logged as following the ROTATE event.
if (packet[9] == 4) {
while ((packet = channel.g(false)) != null) {
extraPackets++;
extraSize += packet.Length;
}
break;
}
} else if (Njp.F(packet, 0) == 254) {
break;
} else {
throw new AN("BinLog", fi.VF("Unknown packet type, content: {0}.", fi.Lk(packet)));
}
}
succeeded = true;
} catch (System.Exception ex) {
string[] arguments = new string[] { binlogFileName, fi.wq(ex) };
throw new AN("BinLog", fi.Jz("Failed to download the Binlog file, file name: {0}, error: {1}.", arguments), ex);
}
} finally {
// Logging happens only when a log is configured; the file is closed whether or not the download
// succeeded.
if (dum.fT().ma() != null) {
if (succeeded) {
dum.fT().ma().tU(1, "[SYS_COM_BINLOG_DUMP]", "Download succeeded, file: " + binlogFileName);
}
if (extraPackets > 0) {
AL log = dum.fT().ma();
log.tU(1, "[SYS_COM_BINLOG_DUMP]", "There are some other packets after the ROTATE event, packet count: " + extraPackets + ", total size: " + extraSize);
}
}
if (file != null) {
file.ak();
}
}
downloaded = true;
return -1;
}
public override bool mR() {
return false;
}
public override bool mm(int position) {
return false;
}
public override void mV() {
base.mV();
}
public override dUL[] md() {
return new dUy[0];
}
public override object mU(int ordinal) {
return null;
}
public override object Qa(int ordinal, int type) {
return null;
}
public override int mH() {
return 0;
}
public override int mp() {
return 0;
}
public override void mk(LUs value) {
}
private static byte[] binlogMagic = new byte[]{254, 98, 105, 110};
}

}
