/*
 * Downloads message or event attachments. KN chooses the URL: the attachments collection, one
 * attachment by AttachmentId, or the raw $value when DownloadInEmlFormat is set. For EML, Kg runs
 * its own GET and either writes the bytes to a file or puts them in contentBytes. Otherwise the
 * base request runs and KS reads Q at resultPath with dd. fy then handles each attachment row,
 * saving contentBytes to a uniquely named file under downloadTo or writing it to the output
 * stream.
 */
using System;
using System.IO;
using System.Text;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AUY : AUe, AG, zY {
internal string resultPath;
internal string downloadTo;

internal bool downloadAsEml = false;
private bool isBase64;

private Qvd outputStream;

public override void KN() {
// AUe.r sets POST before KN runs, so this overrides it for every download.
ebr = "GET";
resultPath = "/json/value";
downloadAsEml = rH.DF(this.N.BI("DownloadInEmlFormat"), false);
downloadTo = rH.Do(this.N.BI("DownloadTo"), (string)null);
this.outputStream = (Qvd)dsn.Ox("stream:FileStream");
this.isBase64 = rH.Dm(this.N.BI("Encoding"), "base64");
if (!rH.Le(downloadTo)) {
dsu.L(pY.bon, "DownloadAttachments");
}
string baseUrl = this.N.BI("url");
string source = this.N.BI("AttachmentSource");
// Only Message and Event are accepted; any other source throws a 500 error.
if (rH.Dm(source, "Message")) {
source = "messages";
} else if (rH.Dm(source, "Event")) {
source = "events";
} else {
throw AHS.t("500", "This source  is not supported for downloading attachmetns '{0}'. Allowed sources are: Message, Event.", new object[] { source });
}
string sourceId = this.N.BI("SourceId");
string attachmentId = this.N.BI("AttachmentId");
// A userId on the row replaces the owner path ResolveOwnerPath derived from the connection.
if (!rH.Le(this.N.BI("userId"))) {
ebs = "users/" + this.N.BI("userId") + "/";
}
if (!downloadAsEml) {
if (rH.Le(attachmentId)) {
// A stream can carry only one attachment, so the collection request with a stream attached raises
// a 400 error.
if (this.outputStream != null) {
throw AHS.t("400", "Stream is not supported for multiple attachments download", new object[0]);
}
m = baseUrl + ebs + source + "/" + sourceId + "/attachments";
} else {
m = baseUrl + ebs + source + "/" + sourceId + "/attachments/" + attachmentId;
// A single attachment comes back as one object, so rows are read from /json instead of
// /json/value.
resultPath = "/json";
}
} else {
m = baseUrl + ebs + source + "/" + sourceId + "/$value";
}
}
public override void Kg() {
if (downloadAsEml) {
QY request = new QY(this.N, dsu.aT());
request.VG(m);
if (this.outputStream != null) {
request.po(this.outputStream);
}
request.G("Bearer " + this.N.BI("oauthaccesstoken"));
QI client = new QI(request);
string filePath = null;
if (!rH.Le(downloadTo)) {
// A path that rH.Cs matches against .eml is used as given. Otherwise Attachment.eml is appended,
// after a backslash when the path does not already end in a slash or backslash. For example,
// D:\files becomes D:\files\Attachment.eml.
char lastChar = downloadTo[downloadTo.Length - 1];
filePath = this.ValidateDownloadPath(rH.Cs(downloadTo.Trim(), ".eml", true) ? downloadTo : (lastChar == '\\' || lastChar == '/' ? downloadTo : downloadTo + "\\") + "Attachment.eml");
}
byte[] content = new Qx().M(client, "GET");
// With a download path the bytes go to the file through HUv.w; without one they are returned in
// contentBytes after rH.st.
if (!rH.Le(downloadTo)) {
HUv.w(dsn, content, filePath, 2);
} else {
dsn.gC("contentBytes", rH.st(content));
}
dsn.gC("Success", "true");
dsn.mW();
} else {
base.Kg();
}
}
public override void KS() {
if (!downloadAsEml) {
dd reader = new dd(dsn);
reader.HQ(this);
reader.Hr(false);
reader.h(Q, resultPath);
}
}
/// <summary>
/// Rows with no bytes from rH.sp are passed on untouched.
/// </summary>
public void fy(QQU context) {
QdM row = context.mI();
byte[] content = rH.sp(row.BI("contentBytes"));
string folder = row.BI("downloadTo");
string name = row.BI("name");
if (content != null) {
if (!rH.Le(folder)) {
int counter = 1;
string fileName = name;
// While rH.t holds for the folder and name, the next candidate becomes rH.u(name) + "(counter)" +
// rH.n(name), with counter 1, 2 and so on.
while (rH.t(folder + fileName)) {
try {
fileName = rH.u(name) + "(" + counter + ")" + rH.n(name);
} catch (System.IO.IOException ex) {
throw new Bd((System.Exception)ex);
}
counter++;
}
// The final path must pass both checks before anything is written; contentBytes is then replaced
// by a success message.
string filePath = this.EnsureWithinFolder(folder, this.ValidateDownloadPath(rH.q(folder, fileName)));
HUv.w(context, content, filePath, 2);
row.gx("contentBytes", "Downloaded Successfully");
} else {
// IOException from the stream write is ignored, and the row is still emitted.
if (this.outputStream != null) {
try {
this.outputStream.Od(rH.sp(row.BI("contentBytes")));
} catch (System.IO.IOException) {
}
}
// Unless Encoding is base64, contentBytes goes through rH.se before output.
if (!this.isBase64) {
row.gx("contentBytes", rH.se(row.BI("contentBytes")));
}
}
}
context.mW();
}

public void fl(HBv<QdM> rows) {
}
public void Nf(QdM row) {
}

/// <summary>
/// Raises a 500 error when rH.pg rejects the path; otherwise returns it unchanged.
/// </summary>
string ValidateDownloadPath(string path) {
if (!rH.pg(path)) {
throw AHS.t("500", "The download location is invalid : '{0}'", new object[] { path });
}
return path;
}

/// <summary>
/// The root gets a trailing separator so that a sibling directory sharing the prefix fails. For
/// example, root C:\data\ rejects C:\data2\f. The comparison ignores case, and the original path is
/// returned rather than the resolved one.
/// </summary>
string EnsureWithinFolder(string folder, string path) {
string root = Path.GetFullPath(folder);
if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString())) {
root += Path.DirectorySeparatorChar;
}
string fullPath = Path.GetFullPath(path);
if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)) {
throw AHS.t("500", "The download location is invalid : '{0}'", new object[] { path });
}
return path;
}
}
}
