/*
 * Runs mailbox and message operations on an IMAP connection (vD). Every option is read from the
 * settings object m, and results are written back through m.Fa before f is called. Each public
 * operation calls Connect, which either builds a fresh vD or, with keepalive, claims one from a
 * static pool keyed by server, port and credentials. Its finally block calls Release, which gives
 * the connection back. The connection, given this object, reports back through D (message
 * records), R and C (parts), hC and hu (ACL entries and mailbox names) and hW (log lines). The
 * fields fetching, collectAllParts and singleMessage decide what those callbacks store, so they
 * must be set before the fetch call that triggers them.
 */
using System;
using System.Collections.Generic;

namespace reo150R
{
internal class Wka : WkM, vl
{
  /// <summary>
  /// Part id that R matches when collectAllParts is false. R overwrites it with the id of each part
  /// it records, so a filename match in MX resolves to that part's id.
  /// </summary>
  private String partId = null;
  private String partFileName = null;
  /// <summary>
  /// Id of the last recorded part that has no filename and a text/plain or text/html type; MD
  /// fetches that part for the body. No method here resets it.
  /// </summary>
  private String bodyPartId = "";
  private String logFile = "";
  /// <summary>
  /// Comma-separated ids from the search in ListMessagesInMailbox, or the list the caller passed
  /// back in. PushMessage echoes it so a later page request can skip the search.
  /// </summary>
  private String messagesToList = "";
  /// <summary>
  /// When true, R records parts only while fetching is set. When false, R also records parts
  /// outside a fetch whose id or filename matches partId or partFileName.
  /// </summary>
  private Boolean collectAllParts = false;
  /// <summary>
  /// Once MD sets this, D stops creating message records for this instance.
  /// </summary>
  private Boolean singleMessage = false;
  /// <summary>
  /// attachmentNames collects the filenames of the current message's named parts, joined by '; ',
  /// and is handed to the next D record and then cleared. attachmentCount keeps counting across
  /// messages and is what MD reports.
  /// </summary>
  private Int32 attachmentCount = 0;
  private String attachmentNames = "";
  private Int32 startId = 0;
  /// <summary>
  /// maxItems caps how many records D builds, counted by fetchedCount, which N resets before each
  /// fetch; zero or less means no cap. nextPageIndex is the page after the one being output, or -1
  /// on the last page, in which case PushMessage leaves it out.
  /// </summary>
  private Int32 maxItems = 0;
  private Int32 fetchedCount = 0;
  private Int32 nextPageIndex = 0;
  private Boolean showLog = false;
  private Boolean includeLocation = false;
  /// <summary>
  /// Raised only around fetch and search calls, so that R records every part reported during them.
  /// </summary>
  private Boolean fetching = false;
  private WcG mailboxes = new WcG();
  private Boolean keepAlive = false;
  private Boolean gmailExtensions = false;
  private Boolean showLabels = false;
  private Boolean showThreadId = false;
  private Boolean showMsgId = false;
  /// <summary>
  /// Pool shared by all instances. Entries live under key, key1, key2 and so on with no gaps, and
  /// busyConnections holds the ones currently claimed. Both are touched only under poolLock.
  /// </summary>
  private static WcI connectionPool = new WcI();
  private static object poolLock = new object();
  private static HashSet<vD> busyConnections = new HashSet<vD>();
  private string currentMailbox = "";
  private WcG aclEntries = new WcG();
  private WcG messages = new WcG();
  private WcG parts = new WcG();
  private Boolean pageWisePush = false;
  /// <summary>
  /// Connection for the current operation; Connect sets it and Release clears it.
  /// </summary>
  private vD imap = null;
  /// <summary>
  /// Fallbacks that Connect and BuildConnectionKey use when WRo.lY holds for the matching setting;
  /// -1 and empty mean no fallback.
  /// </summary>
  private Int32 defaultSslMode = -1;
  private String defaultServer = "";
  private Int32 defaultPort = -1;
  /* ------------------------------------------------------------------ */
  public Wka(WYz settings)
  {
m=settings;
// showlog and keepalive keep their false defaults unless WRo.lY is false for the setting, so only
// given values are parsed with WzF.A.
Boolean skip=WRo.lY(settings.pC("showlog"));
if(!skip)
{
showLog=WzF.A(settings.pC("showlog"));
}
skip=WRo.lY(settings.pC("keepalive"));
if(!skip)
{
keepAlive=WzF.A(settings.pC("keepalive"));
}
  }
  /* ------------------------------------------------------------------ */
  private void Connect()
  {
String key;
// With keepalive, the pool walk runs under poolLock, so the busy check and the claim happen as one
// step. Without keepalive, each call gets a fresh vD tied to this object.
Boolean skip=!keepAlive;
if(!skip)
{
key=BuildConnectionKey();
lock(poolLock)
{
AcquirePooledConnection(key);
}
}
else
{
imap=new vD(this);
}
// uidmode is applied on every call, including to a reused pooled connection.
skip=m.pC("uidmode")==null;
if(!skip)
{
imap.WN(WzF.A(m.pC("uidmode")));
}
// Without gmailExtensions, the connection is given CheckGmailExtensions=false.
skip=gmailExtensions;
if(!skip)
{
imap.Wk("CheckGmailExtensions=false");
}
// Configure, the fallbacks and Du run only when imap.L() is false. A pooled connection for which
// L() is true is reused as it is, so settings outside the pool key, such as timeout or firewall,
// do not reach it.
skip=imap.L();
if(!skip)
{
Configure(m,imap);
// A fallback replaces what Configure set only when WRo.lY holds for the setting and a fallback
// exists. Example: no port setting and a defaultPort of 993 give Wj(993).
skip=!WRo.lY(m.pC("sslmode"))||defaultSslMode==-1;
if(!skip)
{
imap.WQ(defaultSslMode);
}
skip=!WRo.lY(m.pC("server"))||WRo.lY(this.defaultServer);
if(!skip)
{
imap.WY(this.defaultServer);
}
skip=!WRo.lY(m.pC("port"))||defaultPort==-1;
if(!skip)
{
imap.Wj(defaultPort);
}
imap.Du();
}
  }
  /* ------------------------------------------------------------------ */
  public void L()
  {
// Only claims or opens the connection. Release is not called, so imap stays claimed until a later
// operation releases it.
this.Connect();
  }
  /* ------------------------------------------------------------------ */
  public String O()
  {
// Disconnects the idle, unclaimed pooled connections for the current key. It returns one
// 'Disconnected: ...' note per connection, each followed by a space.
String key=BuildConnectionKey();
String result="";
lock(poolLock)
{
String current=key;
Int32 index=1;
// Walks key, key1, key2, ... until the first missing slot.
while(connectionPool.ContainsKey(current))
{
vD connection=(vD)connectionPool.S(current);
String idle=connection.Wk("Idle");
// Only entries whose Wk("Idle") value matches "true" and that are not in busyConnections are
// closed.
Boolean skip=!Wcz.q(idle,"true")||busyConnections.Contains(connection);
if(!skip)
{
connection.G(this);
connection.DR();
connectionPool.b(current);
result=result+"Disconnected: "+connection.O()+" for user: "+connection.DH()+" ";
connection.Dispose();
// After removal, the chain's last entry is moved into this slot. If one moved, the same slot is
// checked again instead of advancing, so the moved entry is not skipped.
skip=!FillPoolGap(key,current,index);
if(!skip)
{
continue;
}
}
// Slot n after the bare key is key+n; with index 1, the second slot is key+"1".
current=key+index;
index++;
}
}
return result;
  }
  /* ------------------------------------------------------------------ */
  private void AcquirePooledConnection(String key)
  {
// Claims the first idle, unclaimed entry in the chain. Idle, unclaimed entries met later in the
// same walk are disconnected when L() is true, then disposed and removed. Busy entries are passed
// over.
String current=key;
Int32 index=1;
Boolean skip;
while(connectionPool.ContainsKey(current))
{
vD connection=(vD)connectionPool.S(current);
String idle=connection.Wk("Idle");
skip=!Wcz.q(idle,"true")||busyConnections.Contains(connection);
if(!skip)
{
skip=!(imap==null);
if(!skip)
{
imap=connection;
imap.G(this);
busyConnections.Add(imap);
}
else
{
skip=!connection.L();
if(!skip)
{
connection.DR();
}
connection.Dispose();
connectionPool.b(current);
skip=!FillPoolGap(key,current,index);
if(!skip)
{
continue;
}
}
}
current=key+index;
index++;
}
// When nothing was claimed, current is the first empty slot, so the new connection extends the
// chain without a gap. Example: key and key1 exist but both are busy; the walk ends at key2 and
// the new vD is stored there.
skip=imap==null;
if(!skip)
{
return;
}
AddPooledConnection(current);
  }
  /* ------------------------------------------------------------------ */
  private void AddPooledConnection(String key)
  {
// The new connection is marked busy at once, so no other instance walking the chain under poolLock
// can claim it.
imap=new vD(this);
connectionPool.J(key,imap);
busyConnections.Add(imap);
  }
  /* ------------------------------------------------------------------ */
  private Boolean FillPoolGap(String key,String gap,Int32 index)
  {
// Moves the last entry of the chain into the removed slot so that every entry stays reachable.
String last=gap;
// index is the suffix after gap. Example: with chain key, key1, key2, key3 and gap key1 (index 2),
// last ends as key3, which is moved into key1 and removed. With gap key3 (index 4), nothing moves
// and false is returned.
while(connectionPool.ContainsKey(key+index))
{
last=key+index;
index++;
}
Boolean skip=last.Equals(gap);
if(!skip)
{
connectionPool.J(gap,(vD)connectionPool.S(last));
connectionPool.b(last);
}
return !skip;
  }
  /* ------------------------------------------------------------------ */
  private String FindBodyPartId(WcG messageParts)
  {
String result="";
for(Int32 index=0;(index<messageParts.e());index++)
{
WbW part=(WbW)messageParts.y(index);
// A part counts as the body only with an empty filename and a text/plain or text/html type,
// compared lowercased. The last such part wins; an empty result makes callers keep the full body.
Boolean skip=!part.O.Equals("")||(!part.L.ToLower().Equals("text/plain")&&!part.L.ToLower().Equals("text/html"));
if(!skip)
{
result=part.p;
}
}
return result;
  }
  /* ------------------------------------------------------------------ */
  private void Release()
  {
// Only a non-pooled connection for which L() is true gets DR; pooled ones stay in the chain.
// Removing the connection from busyConnections under poolLock is what makes a pooled entry
// claimable again, and clearing imap makes the next Connect start fresh.
Boolean skip=imap==null||keepAlive||!imap.L();
if(!skip)
{
imap.DR();
}
lock(poolLock)
{
busyConnections.Remove(imap);
}
imap=null;
  }
  /* ------------------------------------------------------------------ */
  private String BuildConnectionKey()
  {
// Builds server&port&email&password&token| and writes '*' for any part where WRo.lY holds, using
// the default server or port when set. Example: only a server named host and port 993 give
// 'host&993&*&*&*|'. Connections are shared only between calls whose five parts agree.
WIt builder=new WIt();
String key;
Boolean skip=WRo.lY(m.pC("server"));
if(!skip)
{
builder.MX(m.pC("server"));
}
else
{
skip=WRo.lY(this.defaultServer);
if(!skip)
{
builder.MX(this.defaultServer);
}
else
{
builder.MX("*");
}
}
builder.MX("&");
skip=WRo.lY(m.pC("port"));
if(!skip)
{
builder.MX(m.pC("port"));
}
else
{
skip=defaultPort==-1;
if(!skip)
{
builder.MX(defaultPort);
}
else
{
builder.MX("*");
}
}
builder.MX("&");
skip=WRo.lY(m.pC("email"));
if(!skip)
{
builder.MX(m.pC("email"));
}
else
{
builder.MX("*");
}
builder.MX("&");
skip=WRo.lY(m.pC("password"));
if(!skip)
{
builder.MX(m.pC("password"));
}
else
{
builder.MX("*");
}
builder.MX("&");
skip=WRo.lY(m.pC("OAuthAccessToken"));
if(!skip)
{
builder.MX(m.pC("OAuthAccessToken"));
}
else
{
builder.MX("*");
}
builder.MX("|");
key=builder.ToString();
return key;
  }
  /* ------------------------------------------------------------------ */
  private String ExtractName(String address)
  {
String name;
String result;
// For 'Name <box>', the text before '<' goes through WRo.XM. Input without '<' comes back
// unchanged.
Boolean skip=address.IndexOf("<")<0;
if(!skip)
{
name=Wcz.N(address,0,address.IndexOf("<"));
name=WRo.XM(name);
result=name;
}
else
{
result=address;
}
return result;
  }
  /* ------------------------------------------------------------------ */
  private void WriteLog(WYz settings,Int32 type,String text)
  {
// Does nothing unless showlog was set. Types 0, 1 and 2 get the Client, Server and Status
// prefixes; any other type gets none.
Boolean skip=!showLog;
if(!skip)
{
String prefix="";
skip=!(type==0);
if(!skip)
{
prefix="Client: ";
}
else
{
skip=!(type==1);
if(!skip)
{
prefix="Server: ";
}
else
{
skip=!(type==2);
if(!skip)
{
prefix="Status: ";
}
}
}
// With a logfile setting the line goes to the writer from WDI.y; otherwise it goes to the log#
// output field. Any exception here is swallowed, so logging cannot stop an operation.
try
{
skip=settings==null;
if(!skip)
{
logFile=settings.pC("logfile");
skip=WRo.lY(logFile);
if(!skip)
{
WDI writer=WDI.y(logFile);
skip=writer==null;
if(!skip)
{
writer.c(-1,"{0}{1}",new String[]{prefix,text});
}
}
else
{
settings.Fa("log#",prefix+text);
}
}
}
catch(Exception)
{
}
}
  }
  /* ------------------------------------------------------------------ */
  public String i(String address)
  {
String result;
// Takes the text after the first '<' and drops its last character, so 'Name <box>' yields 'box'.
// Input without '<' is returned as given.
Boolean skip=address.IndexOf("<")<0;
if(!skip)
{
address=Wcz.w(address,address.IndexOf("<")+1);
address=Wcz.N(address,0,address.Length-1);
}
result=address;
return result;
  }
  /* ------------------------------------------------------------------ */
  public void b()
  {
// Shared pattern: select the quoted mailbox, set the ids with Wc, run the command and mark
// success. A failure is wrapped in WRt and Release runs in finally, so f is reached only after a
// successful run.
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
imap.Ws(m.pC("flags"));
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message flags added correctly.",null);
  }
  /* ------------------------------------------------------------------ */
  public void f()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
// Differs from b only by the DZ call before Ws.
imap.DZ();
imap.Ws(m.pC("flags"));
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message flags set correctly.",null);
  }
  /* ------------------------------------------------------------------ */
  public void U()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
// gL comes before Wp(labels), just as DZ comes before Ws in f.
imap.gL();
imap.Wp(m.pC("labels"));
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message labels set correctly.",null);
  }
  /* ------------------------------------------------------------------ */
  public void b(Boolean enabled)
  {
// Read by Connect, MD, N and PushMessage. It must be set before Connect, which otherwise turns the
// Gmail check off on the connection.
gmailExtensions=enabled;
  }
  /* ------------------------------------------------------------------ */
  public void T()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.Dq();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Mailbox created successfully.",null);
  }
  /* ------------------------------------------------------------------ */
  public void N()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
imap.DO();
// Dk, which MO also uses on its own, runs after DO only when WzF.A gives true for purge.
Boolean skip=!WzF.A(m.pC("purge"));
if(!skip)
{
imap.Dk();
}
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message Successfully Deleted",null);
  }
  /* ------------------------------------------------------------------ */
  public void H()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.DA();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Mailbox deleted successfully.",null);
  }
  /* ------------------------------------------------------------------ */
  public void Me()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.Dy();
// Wb receives the user setting after Dy; Mb uses the same Dy step before x(user, rights).
imap.Wb(m.pC("user"));
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Mailbox ACL changed.",null);
  }
  /* ------------------------------------------------------------------ */
  public void MM()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.Dy();
// aclEntries is cleared before Df so that only the entries hC adds during this call are output.
// The output loop runs after Release, once per entry, setting user and rights before each f.
aclEntries.Clear();
imap.Df();
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
for(Int32 index=0;(index<aclEntries.e());index++)
{
Wkz entry=(Wkz)aclEntries.y(index);
m.Fa("user",entry.V);
m.Fa("rights",entry.k);
f("The listing of access rights for user "+entry.V+".",null);
}
  }
  /* ------------------------------------------------------------------ */
  public void Ma()
  {
try
{
this.Connect();
// Unlike most operations, the mailbox name goes to WG without surrounding quotes. After gD, the
// name comes from H, the counts from y and Dt, and the flags from i.
imap.WG(m.pC("mailbox"));
imap.gD();
m.Fa("mailbox",imap.H());
m.Fa("messagecount",""+imap.y());
m.Fa("unreadmessagecount",""+imap.Dt());
m.Fa("mailboxflags",imap.i());
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f(m.pC("mailbox"),null);
  }
  /* ------------------------------------------------------------------ */
  public void MD()
  {
String subject="";
try
{
this.Connect();
// collectAllParts and singleMessage are set before the fetch, so R records every part during Dw
// and D keeps no message records. singleMessage stays set for this instance afterwards.
imap.c(true);
imap.WG("\""+m.pC("mailbox")+"\"");
collectAllParts=true;
singleMessage=true;
imap.Dy();
imap.Wc(m.pC("id"));
// With Gmail extensions and showlabels or showthreadid, extra fetches run with the X-GM-LABELS or
// X-GM-THRID option. FetchOption is then set back to FULL for the main fetch.
Boolean skip=!gmailExtensions;
if(!skip)
{
showLabels=WRo.b(m.pC("showlabels"),false);
showThreadId=WRo.b(m.pC("showthreadid"),false);
skip=!showLabels;
if(!skip)
{
currentMailbox=imap.H();
imap.Wk("FetchOption=(X-GM-LABELS)");
imap.Dw();
}
skip=!showThreadId;
if(!skip)
{
imap.Wk("FetchOption=(X-GM-THRID)");
imap.Dw();
}
imap.Wk("FetchOption=FULL");
}
fetching=true;
imap.Dw();
fetching=false;
// With Gmail extensions, a DL() of 0 after the fetch counts as no matching message and raises WRt.
skip=!gmailExtensions||imap.DL()!=0;
if(!skip)
{
throw new WRt("No mail found. Please specify a valid id and try again.");
}
imap.DE();
imap.DX();
m.Fa("id",m.pC("id"));
m.Fa("headers",imap.Z());
m.Fa("fromname",ExtractName(imap.f()));
m.Fa("fromemail",i(imap.f()));
String toEmails="";
String toNames="";
String ccEmails="";
String ccNames="";
// WU sorts recipients: 0 goes to the to lists and 1 to cc, and in the next loop 2 goes to bcc.
// toemail and toname are joined with commas and the trailing comma is trimmed later, so two to
// recipients give 'a,b'.
for(Int32 index=0;(index<imap.Dg());index++)
{
switch(imap.WU(index))
{
case 0:
toEmails=toEmails+imap.Wx(index)+",";
toNames=toNames+imap.Wh(index)+",";
break;
case 1:
ccEmails=ccEmails+imap.Wx(index)+",";
ccNames=ccNames+imap.Wh(index)+",";
break;
}
}
String to="";
String cc="";
String bcc="";
// Builds display lists joined by '; ', quoting the name when there is one. Example: Ann at a and a
// nameless b give '"Ann" <a>; b'. Empty lists are not output.
for(Int32 index=0;(index<imap.Dg());index++)
{
switch(imap.WU(index))
{
case 0:
skip=to.Length<=0;
if(!skip)
{
to+="; ";
}
skip=imap.Wh(index).Length<=0;
if(!skip)
{
to+="\""+imap.Wh(index)+"\" <"+imap.Wx(index)+">";
}
else
{
to+=imap.Wx(index);
}
break;
case 1:
skip=cc.Length<=0;
if(!skip)
{
cc+="; ";
}
skip=imap.Wh(index).Length<=0;
if(!skip)
{
cc+="\""+imap.Wh(index)+"\" <"+imap.Wx(index)+">";
}
else
{
cc+=imap.Wx(index);
}
break;
case 2:
skip=bcc.Length<=0;
if(!skip)
{
bcc+="; ";
}
skip=imap.Wh(index).Length<=0;
if(!skip)
{
bcc+="\""+imap.Wh(index)+"\" <"+imap.Wx(index)+">";
}
else
{
bcc+=imap.Wx(index);
}
break;
}
}
skip=WRo.lY(imap.f());
if(!skip)
{
m.Fa("from",imap.f());
}
skip=WRo.lY(to);
if(!skip)
{
m.Fa("to",to);
}
skip=WRo.lY(cc);
if(!skip)
{
m.Fa("cc",cc);
}
skip=WRo.lY(bcc);
if(!skip)
{
m.Fa("bcc",bcc);
}
skip=toEmails.Length<=0;
if(!skip)
{
toEmails=Wcz.N(toEmails,0,toEmails.Length-1);
}
skip=toNames.Length<=0;
if(!skip)
{
toNames=Wcz.N(toNames,0,toNames.Length-1);
}
m.Fa("toemail",toEmails);
m.Fa("toname",toNames);
skip=ccEmails.Length<=0;
if(!skip)
{
ccEmails=Wcz.N(ccEmails,0,ccEmails.Length-1);
}
skip=ccNames.Length<=0;
if(!skip)
{
ccNames=Wcz.N(ccNames,0,ccNames.Length-1);
}
m.Fa("ccemail",ccEmails);
m.Fa("ccname",ccNames);
m.Fa("date",imap.k());
m.Fa("size",""+imap.Dn());
m.Fa("subject",imap.Dv());
subject=imap.Dv();
m.Fa("flags",imap.w());
// With no recorded body part, the whole DM text is the body. Otherwise that part is fetched
// through WM and used, unless its DM text is empty, in which case the full body stays.
skip=!bodyPartId.Equals("");
if(!skip)
{
m.Fa("body",imap.DM());
}
else
{
String fullBody=imap.DM();
collectAllParts=true;
imap.WM(bodyPartId);
skip=imap.DM().Equals("");
if(!skip)
{
m.Fa("body",imap.DM());
}
else
{
m.Fa("body",fullBody);
}
}
m.Fa("attachments",""+attachmentCount);
skip=!gmailExtensions;
if(!skip)
{
skip=!showLabels;
if(!skip)
{
m.Fa("labels",imap.DD());
}
skip=!showThreadId;
if(!skip)
{
m.Fa("threadid",imap.DS());
}
skip=!showThreadId;
if(!skip)
{
m.Fa("msgid",imap.J());
}
}
// Each part recorded during the fetch is output as one part:* group.
for(Int32 index=0;(index<parts.e());index++)
{
WbW part=(WbW)parts.y(index);
m.Fa("part:contenttype#",part.L);
m.Fa("part:filename#",part.O);
m.Fa("part:id#",part.p);
m.Fa("part:size#",""+part.q);
}
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f(subject,"Message id "+m.pC("id")+" ("+subject+").");
  }
  /* ------------------------------------------------------------------ */
  public void MX()
  {
try
{
this.Connect();
partId=m.pC("partid");
partFileName=m.pC("partfilename");
// Fails at once when WRo.lY holds for both partid and partfilename.
Boolean skip=!WRo.lY(partId)||!WRo.lY(partFileName);
if(!skip)
{
throw new WRt("Either partid or partfilename must be defined.");
}
// collectAllParts is false and fetching stays false, so R keeps only parts whose id matches partId
// or whose filename matches partFileName. R also copies the matched id into partId for the WM call
// below.
collectAllParts=false;
imap.c(true);
imap.WN(WzF.A(m.pC("uidmode")));
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
messages.Clear();
imap.Dw();
// Message fields are output only when exactly one message record came back.
skip=!(messages.e()==1);
if(!skip)
{
this.PushMessage((WbF)messages.y(0));
}
// WW receives localfile before WM runs; content then holds that path instead of the DM text.
skip=WRo.lY(m.pC("localfile"));
if(!skip)
{
imap.WW(m.pC("localfile"));
}
imap.WM(partId);
skip=WRo.lY(m.pC("localfile"));
if(!skip)
{
m.Fa("content",m.pC("localfile"));
}
else
{
m.Fa("content",imap.DM());
}
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message Part "+m.pC("partid"),"Message part "+m.pC("partid"));
  }
  /* ------------------------------------------------------------------ */
  public void MQ()
  {
try
{
try
{
this.Connect();
// A new list replaces mailboxes; hu fills it with each name reported.
mailboxes=new WcG();
imap.WG(m.pC("searchcriteria"));
// subscribedOnly is the negation of the setting, so DC runs when subscribedonly is true and Dp
// runs otherwise.
Boolean subscribedOnly=!WzF.A(m.pC("subscribedonly"));
if(!subscribedOnly)
{
imap.DC();
}
else
{
imap.Dp();
}
}
catch(Exception ex)
{
throw new WRt(ex);
}
for(Int32 index=0;(index<mailboxes.e());index++)
{
String mailbox=(String)mailboxes.y(index);
m.Fa("mailbox",mailbox);
// Unless outputMailboxOnly is set, each mailbox is selected for its counts. A failure there is
// ignored so the name is still output. The connection stays held through this loop and is released
// only by the outer finally.
Boolean mailboxOnly=WRo.b(m.pC("outputMailboxOnly"),false);
Boolean skip=mailboxOnly;
if(!skip)
{
try
{
imap.WG(mailbox);
imap.gD();
m.Fa("messages",""+imap.y());
m.Fa("recent",""+imap.Dt());
m.Fa("flags",imap.i());
}
catch(Exception)
{
}
}
f(mailbox,null);
}
}
finally
{
Release();
}
  }
  /* ------------------------------------------------------------------ */
  public void Mg()
  {
try
{
this.Connect();
Boolean uidMode=WzF.A(m.pC("uidmode"));
Boolean skip=WRo.lY(m.pC("startid"));
if(!skip)
{
startId=WRo.S(m,"startid","_imap:listmessages");
}
skip=WRo.lY(m.pC("maxitems"));
if(!skip)
{
maxItems=WRo.S(m,"maxitems","_imap:listmessages");
}
imap.WN(uidMode);
imap.WR(m.pC("sortcriteria"));
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
// A maxItems of zero or less, or one above y() (the total after gD), becomes y().
Int32 offset=0;
skip=maxItems>0;
if(!skip)
{
maxItems=imap.y();
}
else
{
skip=maxItems<=imap.y();
if(!skip)
{
maxItems=imap.y();
}
}
// Paging applies only when itemsperpage is given and positive. Example with 50 messages and
// itemsperpage 20: page 1 gives offset 20, startId 30, count 20 and nextPageIndex 2. Page 2 gives
// offset 40 and startId 10, and since 60 is not below 50, count 10 and nextPageIndex -1.
skip=WRo.lY(m.pC("itemsperpage"))||!(WRo.lM(m.pC("itemsperpage"))>0);
Int32 count;
if(!skip)
{
skip=WRo.lY(m.pC("startpageindex"));
if(!skip)
{
offset=WRo.lM(m.pC("startpageindex"))*WRo.lM(m.pC("itemsperpage"));
startId=imap.y()-offset;
nextPageIndex=WRo.lM(m.pC("startpageindex"))+1;
}
else
{
startId=imap.y();
nextPageIndex=1;
}
skip=offset+WRo.lM(m.pC("itemsperpage"))<maxItems;
if(!skip)
{
count=maxItems-offset;
nextPageIndex=-1;
}
else
{
count=WRo.lM(m.pC("itemsperpage"));
}
}
else
{
startId=imap.y();
nextPageIndex=-1;
count=maxItems;
}
String ids="";
String separator="";
// Ids count down from startId and stop at 1 or after count ids, so page 1 above yields
// '30,29,...,11'.
for(Int32 id=startId,added=0;(id>0)&&(added<count);)
{
ids+=separator;
ids+=id;
separator=",";
id--;
added++;
}
// N fetches and outputs these ids on the connection still held here.
N(ids);
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
  }
  /* ------------------------------------------------------------------ */
  public void ML()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
// The destination goes through the same WG call as the source, after the source is selected and
// the ids are set; DJ runs after that.
imap.WG("\""+m.pC("destination")+"\"");
imap.DJ();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message(s) moved successfully.",null);
  }
  /* ------------------------------------------------------------------ */
  public void MO()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Dk();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Successfully purged mailbox "+m.pC("mailbox"),null);
  }
  /* ------------------------------------------------------------------ */
  public void Mw()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wo(m.pC("flags"));
// When data is given it is appended unchanged; otherwise a message is built from the separate
// settings.
Boolean skip=WRo.lY(m.pC("data"));
if(!skip)
{
imap.WI(m.pC("data"));
}
else
{
String headers="";
String body="";
vz message=new vz();
// importance, priority and sensitivity each map four lowercased words to 0 through 3. Any other
// value leaves the vz default untouched.
String importance=m.pC("importance").ToLower();
skip=!importance.Equals("unspecified");
if(!skip)
{
message.m(0);
}
else
{
skip=!importance.Equals("high");
if(!skip)
{
message.m(1);
}
else
{
skip=!importance.Equals("normal");
if(!skip)
{
message.m(2);
}
else
{
skip=!importance.Equals("low");
if(!skip)
{
message.m(3);
}
}
}
}
String priority=m.pC("priority").ToLower();
skip=!priority.Equals("unspecified");
if(!skip)
{
message.y(0);
}
else
{
skip=!priority.Equals("normal");
if(!skip)
{
message.y(1);
}
else
{
skip=!priority.Equals("urgent");
if(!skip)
{
message.y(2);
}
else
{
skip=!priority.Equals("nonurgent");
if(!skip)
{
message.y(3);
}
}
}
}
String sensitivity=m.pC("sensitivity").ToLower();
skip=!sensitivity.Equals("unspecified");
if(!skip)
{
message.r(0);
}
else
{
skip=!sensitivity.Equals("personal");
if(!skip)
{
message.r(1);
}
else
{
skip=!sensitivity.Equals("private");
if(!skip)
{
message.r(2);
}
else
{
skip=!sensitivity.Equals("companyconfidential");
if(!skip)
{
message.r(3);
}
}
}
}
String cc=m.pC("cc");
skip=WRo.lY(cc);
if(!skip)
{
message.S(cc);
}
skip=WRo.lY(m.pC("from"));
if(!skip)
{
message.O(m.pC("from"));
}
skip=WRo.lY(m.pC("to"));
if(!skip)
{
message.U(m.pC("to"));
}
skip=WRo.lY(m.pC("subject"));
if(!skip)
{
message.J(m.pC("subject"));
}
// The header text is taken after cc, from, to and subject are set; bcc is then appended to it by
// hand.
headers=message.S();
skip=WRo.lY(m.pC("bcc"));
if(!skip)
{
headers=headers+"Bcc: "+m.pC("bcc")+"\r\n";
}
String text=m.pC("text");
String html=m.pC("html");
Int32 attachments=m.pD("attachment");
Was[] mimeParts=null;
// With html, a plain-text version made by vs and the html itself form a UTF-8
// multipart/alternative. Without attachments, its header is added and it becomes the whole body
// after a MIME preamble; with attachments, it fills slot 0 of mimeParts.
skip=WRo.lY(html);
if(!skip)
{
Was[] alternatives=new Was[2];
vs converter=new vs();
converter.Fm(html);
Was plainPart=alternatives[0]=new Was();
plainPart.U(WRo.LQ(converter.w(),"utf-8"));
plainPart.O("text/plain");
plainPart.V(1);
plainPart.P("charset=\"UTF-8\"");
Was htmlPart=alternatives[1]=new Was();
htmlPart.U(WRo.LQ(html,"utf-8"));
htmlPart.O("text/html");
htmlPart.V(1);
htmlPart.P("charset=\"UTF-8\"");
Wav alternative=Wae.A(alternatives,"multipart/alternative");
mimeParts=new Was[attachments+1];
Was bodyPart=mimeParts[0]=new Was();
skip=attachments>0;
if(!skip)
{
headers+=alternative.e();
body="This is a message encoded in MIME format.\r\n\r\n"+WRo.LU(alternative.H(),"utf-8");
}
else
{
bodyPart.U(alternative.H());
bodyPart.V(4);
bodyPart.r(alternative.e());
}
}
else
{
// Plain text is used as the body directly unless there are attachments and text is not empty, in
// which case it goes into slot 0. Attachments with no text and no html leave mimeParts null.
skip=attachments>0&&!WRo.lY(text);
if(!skip)
{
body=text;
}
else
{
mimeParts=new Was[attachments+1];
Was textPart=mimeParts[0]=new Was();
textPart.U(WRo.LQ(text,"utf-8"));
textPart.O("text/plain");
textPart.V(1);
textPart.P("charset=\"UTF-8\"");
}
}
skip=attachments>0;
if(!skip)
{
imap.WI(headers+"\r\n\r\n"+body);
}
else
{
// Attachments start after slot 0 when it holds the body, or at slot 0 when mimeParts was null.
// Example: html plus two attachments gives three slots, with the alternative in 0 and attachment
// indexes 0 and 1 in slots 1 and 2.
Int32 slot=0;
skip=!(mimeParts==null);
if(!skip)
{
mimeParts=new Was[attachments];
}
else
{
slot=1;
}
for(Int32 index=0;(slot<mimeParts.Length);index++)
{
Was attachment=mimeParts[slot]=new Was();
attachment.w(m.FY("attachment",index));
attachment.G(WRo.L(m,m.FY("attachment",index)));
attachment.x(WRo.L(m,m.FY("attachment",index)));
attachment.e("attachment");
slot++;
}
Wav mixed=Wae.G(mimeParts);
headers+=mixed.e();
body=WRo.LU(mixed.H(),"utf-8");
imap.WI(headers+"\r\n\r\n"+body);
}
}
// Di runs after every append path.
imap.Di();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message successfully put to "+m.pC("mailbox"),null);
  }
  /* ------------------------------------------------------------------ */
  public void MS()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gD();
imap.Wc(m.pC("id"));
// Wo receives the flags before gn, as it does in Mw before the append.
imap.Wo(m.pC("flags"));
imap.gn();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Message flags removed correctly.",null);
  }
  /* ------------------------------------------------------------------ */
  public void MR()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.Wa(m.pC("newname"));
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Mailbox renamed successfully.",null);
  }
  /* ------------------------------------------------------------------ */
  public void Mp()
  {
String mailbox=m.pC("mailbox");
try
{
try
{
this.Connect();
// includeLocation makes PushMessage output the selected mailbox; the finally block clears it
// again.
includeLocation=true;
imap.WG(mailbox);
imap.gD();
imap.WR(m.pC("sortcriteria"));
}
catch(Exception ex)
{
throw new WRt(ex);
}
// A mailbox ending in '.*' or matching '*' is treated as a pattern and listed mailbox by mailbox.
// Any other name is listed under the name H returns after selection.
Boolean skip=!mailbox.EndsWith(".*")&&!Wcz.q(mailbox,"*");
if(!skip)
{
ListMailboxes(imap,mailbox);
}
else
{
ListMessagesInMailbox(imap.H());
}
}
finally
{
includeLocation=false;
Release();
}
  }
  /* ------------------------------------------------------------------ */
  private void ListMailboxes(vD connection,String pattern)
  {
connection.WG("\""+pattern+"\"");
connection.Dp();
// For 'Inbox.*', the parent 'Inbox' is listed first, then each of the q() names that Wt returns.
Boolean skip=!pattern.EndsWith(".*");
if(!skip)
{
ListMessagesInMailbox(Wcz.N(pattern,0,pattern.Length-2));
}
for(Int32 index=0;(index<connection.q());index++)
{
ListMessagesInMailbox(connection.Wt(index));
}
  }
  /* ------------------------------------------------------------------ */
  private void ListMessagesInMailbox(String mailbox)
  {
try
{
imap.WG("\""+mailbox+"\"");
String ids="";
messagesToList=m.pC("messagestolist");
// Without a messagestolist value, a search fills messages, with fetching raised so parts are kept.
// Ids are then taken from the last record backwards up to maxItems; a maxItems of zero or less
// becomes y().
Boolean skip=!WRo.lY(messagesToList);
if(!skip)
{
imap.Wk("FetchAfterSearch=False");
fetching=true;
messages.Clear();
imap.Dy();
imap.Wz(m.pC("searchcriteria"));
fetching=false;
skip=WRo.lY(m.pC("maxitems"));
if(!skip)
{
maxItems=WRo.S(m,"maxitems","imap:listmessages");
}
skip=maxItems>0;
if(!skip)
{
maxItems=imap.y();
}
String separator="";
Int32 index=messages.e()-1;
for(Int32 added=0;index>=0;)
{
// Stops once maxItems ids are taken. The maxItems>0 term keeps a zero cap from ending the loop at
// once.
skip=added<maxItems||!(maxItems>0);
if(!skip)
{
break;
}
ids+=separator;
ids+=((WbF)messages.y(index)).S;
separator=",";
index--;
added++;
}
// The full id list is kept in messagesToList so PushMessage can return it for later pages.
messagesToList=ids;
}
else
{
ids=messagesToList;
}
String page="";
skip=WRo.lY(m.pC("itemsperpage"));
if(!skip)
{
skip=WRo.lY(m.pC("startpageindex"));
Int32 first;
if(!skip)
{
// Slices page startpageindex out of the id list. Example: ids '9,7,4,2,1' with itemsperpage 2 give
// '4,2' and nextPageIndex 2 for page 1. Page 2 gives '1' and nextPageIndex -1, with last clamped
// from 6 to 5.
first=WRo.lM(m.pC("startpageindex"))*WRo.lM(m.pC("itemsperpage"));
nextPageIndex=WRo.lM(m.pC("startpageindex"))+1;
}
else
{
first=0;
nextPageIndex=1;
}
Int32 last=first+WRo.lM(m.pC("itemsperpage"));
String[] allIds=ids.Split(',');
skip=last<allIds.Length;
if(!skip)
{
last=allIds.Length;
nextPageIndex=-1;
}
String separator="";
for(Int32 index=first;(index<last)&&(index<allIds.Length);index++)
{
page+=separator;
page+=allIds[index];
separator=",";
}
}
else
{
page=ids;
}
N(page);
}
catch(Exception ex)
{
throw new WRt(ex);
}
  }
  /* ------------------------------------------------------------------ */
  public void N(String ids)
  {
// Needs a connection that the caller has already opened with the mailbox selected; N neither
// connects nor releases.
Boolean includeMessage=WRo.b(m.pC("IncludeMessage"),false);
Boolean downloadAttachments=WRo.b(m.pC("DownloadAttachments"),false);
Boolean overwrite=WRo.b(m.pC("Overwrite"),false);
imap.Wk("FetchOption=FULL");
imap.Wc(ids);
// With Gmail extensions, the FULL fetch option is replaced by an explicit item list, extended by
// X-GM-LABELS, X-GM-THRID or X-GM-MSGID as requested.
Boolean skip=!gmailExtensions;
if(!skip)
{
showLabels=WRo.b(m.pC("showlabels"),false);
showThreadId=WRo.b(m.pC("showthreadid"),false);
showMsgId=WRo.b(m.pC("showmsgid"),false);
String fetchItems="FLAGS INTERNALDATE RFC822.SIZE ENVELOPE BODYSTRUCTURE";
skip=!showLabels;
if(!skip)
{
fetchItems+=" X-GM-LABELS";
}
skip=!showThreadId;
if(!skip)
{
fetchItems+=" X-GM-THRID";
}
skip=!showMsgId;
if(!skip)
{
fetchItems+=" X-GM-MSGID";
}
imap.Wk("FetchOption=("+fetchItems+")");
}
fetching=true;
messages.Clear();
fetchedCount=0;
// messages and fetchedCount are reset first so that D's maxItems cap counts from zero. An empty id
// list skips the fetch and outputs nothing.
skip=ids.Equals("");
if(!skip)
{
imap.Dw();
}
fetching=false;
// With Gmail extensions and a DL() of 0, the per-message download is skipped, but any records that
// exist are still output below.
skip=!gmailExtensions||imap.DL()!=0;
if(!skip)
{
}
else
{
skip=!includeMessage;
if(!skip)
{
imap.c(true);
collectAllParts=true;
for(Int32 index=0;(index<messages.e());index++)
{
WbF message=(WbF)messages.y(index);
String attachmentFolder=WRo.e(m.pC("AttachmentFolder"),"");
String emlFolder=WRo.e(m.pC("EMLFolder"),"");
String subFolder="";
// Doubled backslashes become '/', and a non-empty folder gets a trailing '/'.
skip=attachmentFolder.IndexOf("\\")==-1;
if(!skip)
{
attachmentFolder=attachmentFolder.Replace("\\\\","/");
}
skip=WRo.lY(attachmentFolder)||attachmentFolder.EndsWith("/");
if(!skip)
{
attachmentFolder+="/";
}
skip=emlFolder.IndexOf("\\")==-1;
if(!skip)
{
emlFolder=emlFolder.Replace("\\\\","/");
}
skip=WRo.lY(emlFolder)||emlFolder.EndsWith("/");
if(!skip)
{
emlFolder+="/";
}
skip=messages.e()<=1;
if(!skip)
{
skip=!gmailExtensions;
if(!skip)
{
subFolder=message.i+"/";
}
else
{
subFolder=message.S+"/";
}
}
String fileName="";
skip=!gmailExtensions;
if(!skip)
{
fileName=message.i;
}
else
{
fileName=message.S;
}
// Each message is selected again by its own id, with overwrite passed to Wl, before its headers
// and body are read.
imap.Wl(overwrite);
imap.Wc(message.S);
imap.DE();
imap.DX();
// The .eml is written only when both a folder and a name exist, and not over a path WRo.hf reports
// unless Overwrite is set.
skip=WRo.lY(emlFolder+subFolder)||WRo.lY(fileName);
if(!skip)
{
WRo.hw(emlFolder+subFolder);
skip=!overwrite&&WRo.hf(emlFolder+subFolder+fileName+".eml");
if(!skip)
{
WRo.T(m,imap.Z(),emlFolder+subFolder+fileName+".eml");
WRo.l(m,imap.DM(),emlFolder+subFolder+fileName+".eml",true);
}
}
m.Fa("headers",imap.Z());
String fullBody=imap.DM();
String body;
// The body is chosen as in MD: the text of the part FindBodyPartId finds, falling back to the full
// body when there is no such part or its text is empty.
String messageBodyPartId=FindBodyPartId(message.cln);
skip=!messageBodyPartId.Equals("");
if(!skip)
{
body=fullBody;
}
else
{
imap.WM(messageBodyPartId);
skip=imap.DM().Equals("");
if(!skip)
{
body=imap.DM();
}
else
{
body=fullBody;
}
}
skip=!downloadAttachments;
if(!skip)
{
Int32 partCount=message.cln.e();
for(Int32 partIndex=0;(partIndex<partCount);partIndex++)
{
WbW part=(WbW)message.cln.y(partIndex);
skip=WRo.lY(part.O);
if(!skip)
{
String data;
// Without AttachmentFolder, the A() data goes through WRo.XR into the part. With it, WW gets the
// target path (Path.GetFileName drops directory parts of the name) before WM and is reset to empty
// afterwards, and the part gets only a 'Saved to' note.
skip=!WRo.lY(attachmentFolder);
if(!skip)
{
imap.WM(part.p);
data=WRo.XR(imap.A());
}
else
{
WRo.hw(attachmentFolder+subFolder);
imap.WW(attachmentFolder+subFolder+System.IO.Path.GetFileName(part.O));
data="Saved to: "+attachmentFolder;
imap.WM(part.p);
imap.WW("");
}
skip=WRo.lY(data);
if(!skip)
{
part.P(data);
}
}
}
}
// messages.O() returning true is reported as an invalid id.
skip=!messages.O();
if(!skip)
{
throw new Wot("Error in IMAP.","Id specified is not valid.");
}
WbF current=(WbF)messages.y(index);
current.r(new WbG(body,imap.Z()));
}
}
// pagewisepush outputs the records in list order; otherwise they go out from last to first.
pageWisePush=WRo.b(m.pC("pagewisepush"),false);
skip=!pageWisePush;
if(!skip)
{
for(Int32 index=0;(index<messages.e());index++)
{
WbF message=(WbF)messages.y(index);
this.PushMessage(message);
this.f(message.O,"Message id "+message.S+" ("+message.O+")");
}
}
else
{
for(Int32 index=messages.e()-1;(index>=0);index--)
{
WbF message=(WbF)messages.y(index);
this.PushMessage(message);
this.f(message.O,"Message id "+message.S+" ("+message.O+")");
}
}
}
  }
  /* ------------------------------------------------------------------ */
  public void Mb()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.Dy();
imap.x(m.pC("user"),m.pC("rights"));
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Mailbox ACL changed.",null);
  }
  /* ------------------------------------------------------------------ */
  public void Mf()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gg();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Successfully subscribed to mailbox "+m.pC("mailbox"),null);
  }
  /* ------------------------------------------------------------------ */
  public void MU()
  {
try
{
this.Connect();
imap.WG("\""+m.pC("mailbox")+"\"");
imap.gv();
m.Fa("success","true");
}
catch(Exception ex)
{
throw new WRt(ex);
}
finally
{
Release();
}
f("Successfully unsubscribed from mailbox "+m.pC("mailbox"),null);
  }
  /* ------------------------------------------------------------------ */
  private void PushMessage(WbF message)
  {
// Copies one message record into the output fields; null is ignored.
Boolean skip=message==null;
if(!skip)
{
m.Fa("id",message.S);
m.Fa("fromname",ExtractName(message.W));
m.Fa("fromemail",i(message.W));
m.Fa("subject",message.O);
m.Fa("date",message.m);
m.Fa("size",""+message.clm);
m.Fa("flags",message.y);
m.Fa("toname",message.U);
m.Fa("toemail",message.clo);
m.Fa("ccname",message.J);
m.Fa("ccemail",message.K);
m.Fa("attachments",message.g);
skip=WRo.lY(message.W);
if(!skip)
{
m.Fa("from",message.W);
}
skip=WRo.lY(message.V);
if(!skip)
{
m.Fa("to",message.V);
}
skip=WRo.lY(message.h);
if(!skip)
{
m.Fa("cc",message.h);
}
skip=WRo.lY(message.n);
if(!skip)
{
m.Fa("bcc",message.n);
}
skip=!includeLocation;
if(!skip)
{
String location=imap.H();
// Strips one pair of surrounding quotes, so '"INBOX"' becomes INBOX. Shorter or unquoted names
// pass unchanged.
skip=location==null||location.Length<2||!location.StartsWith("\"")||!location.EndsWith("\"");
if(!skip)
{
location=Wcz.N(location,1,location.Length-1);
}
m.Fa("location",location);
}
skip=!gmailExtensions;
if(!skip)
{
skip=!showLabels;
if(!skip)
{
m.Fa("labels",message.p);
}
skip=!showThreadId;
if(!skip)
{
m.Fa("threadid",message.F);
}
skip=!showMsgId;
if(!skip)
{
m.Fa("msgid",message.i);
}
}
// Each part is output as one part:* group plus an attachmentData value.
WcG messageParts=message.cln;
for(Int32 index=0;(index<messageParts.e());index++)
{
WbW part=(WbW)messageParts.y(index);
m.Fa("part:contenttype#",part.L);
m.Fa("part:filename#",part.O);
m.Fa("part:id#",part.p);
m.Fa("part:size#",""+part.q);
m.Fa("attachmentData#",part.clp);
}
skip=WRo.lY(message.v.Y);
if(!skip)
{
m.Fa("headers",message.v.Y);
}
skip=WRo.lY(message.v.a);
if(!skip)
{
m.Fa("body",message.v.a);
}
// messagestolist and nextpageindex let the caller ask for the next page; a nextPageIndex of -1 or
// 0 is left out.
skip=WRo.lY(messagesToList);
if(!skip)
{
m.Fa("messagestolist",messagesToList);
}
skip=nextPageIndex<=0;
if(!skip)
{
m.Fa("nextpageindex",WRo.lw(nextPageIndex));
}
}
  }
  /* ------------------------------------------------------------------ */
  public void hC(String mailbox,String user,String rights)
  {
// Each call adds one Wkz entry. MM clears the list before Df and outputs it afterwards.
Wkz entry=new Wkz(user,rights);
aclEntries.Add(entry);
  }
  /* ------------------------------------------------------------------ */
  public void hu(String mailbox,String separator,String flags)
  {
// Keeps only the name for MQ; separator and flags are ignored.
mailboxes.Add(mailbox);
  }
  /* ------------------------------------------------------------------ */
  public void D(String messageId,String subject,String messageDate,String from,String flags,Int64 size,String extra1,String extra2,String extra3)
  {
// Ignored while singleMessage is set or once fetchedCount reaches a positive maxItems. Otherwise
// the parts recorded since the last record become this message's parts and parts is cleared, so a
// message's R calls must come before its D call.
Boolean skip=singleMessage||((maxItems>0)&&!(fetchedCount<maxItems));
if(!skip)
{
WcG messageParts=new WcG();
for(Int32 index=0;(index<parts.e());index++)
{
messageParts.Add(parts.y(index));
}
String toNames="";
String toEmails="";
String ccNames="";
String ccEmails="";
String to="";
String cc="";
String bcc="";
for(Int32 index=0;(index<imap.Dg());index++)
{
// Separators are added only when a list is non-empty and this recipient joins that list.
Boolean empty=toNames.Equals("")||!(imap.WU(index)==0);
if(!empty)
{
toNames+=", ";
}
empty=toEmails.Equals("")||!(imap.WU(index)==0);
if(!empty)
{
toEmails+=", ";
}
empty=ccNames.Equals("")||!(imap.WU(index)==1);
if(!empty)
{
ccNames+=", ";
}
empty=ccEmails.Equals("")||!(imap.WU(index)==1);
if(!empty)
{
ccEmails+=", ";
}
empty=!(imap.WU(index)==0);
if(!empty)
{
toNames+=imap.Wh(index);
toEmails+=imap.Wx(index);
}
else
{
empty=!(imap.WU(index)==1);
if(!empty)
{
ccNames+=imap.Wh(index);
ccEmails+=imap.Wx(index);
}
}
switch(imap.WU(index))
{
case 0:
empty=to.Length<=0;
if(!empty)
{
to+="; ";
}
empty=imap.Wh(index).Length<=0;
if(!empty)
{
to+="\""+imap.Wh(index)+"\" <"+imap.Wx(index)+">";
}
else
{
to+=imap.Wx(index);
}
break;
case 1:
empty=cc.Length<=0;
if(!empty)
{
cc+="; ";
}
empty=imap.Wh(index).Length<=0;
if(!empty)
{
cc+="\""+imap.Wh(index)+"\" <"+imap.Wx(index)+">";
}
else
{
cc+=imap.Wx(index);
}
break;
case 2:
empty=bcc.Length<=0;
if(!empty)
{
bcc+="; ";
}
empty=imap.Wh(index).Length<=0;
if(!empty)
{
bcc+="\""+imap.Wh(index)+"\" <"+imap.Wx(index)+">";
}
else
{
bcc+=imap.Wx(index);
}
break;
}
}
WbF message=new WbF(messageId,subject,messageDate,from,flags,size,attachmentNames,messageParts,toNames,toEmails,ccNames,ccEmails,to,cc,bcc,extra3,extra2,extra1);
messages.Add(message);
attachmentNames="";
parts.Clear();
fetchedCount++;
}
  }
  /* ------------------------------------------------------------------ */
  public void C(String id,Int64 size,String contentType,String fileName,String extra1,String extra2,String extra3,String extra4,String extra5)
  {
// Forwards to R; extra4 and extra5 are dropped.
R(id,size,contentType,fileName,extra1,extra2,extra3);
  }
  /* ------------------------------------------------------------------ */
  public void R(String id,Int64 size,String contentType,String fileName,String extra1,String extra2,String extra3)
  {
// Records the part while fetching, or outside a fetch when collectAllParts is false and the id or
// filename matches partId or partFileName.
Boolean skip=!fetching&&(collectAllParts||(!Wcz.q(id,partId)&&!Wcz.q(fileName,partFileName)));
if(!skip)
{
partId=id;
WbW part=new WbW(id,size,contentType,fileName);
parts.Add(part);
// An unnamed text/plain or text/html part becomes bodyPartId. A named part is counted as an
// attachment and its name joins attachmentNames.
skip=!fileName.Equals("");
if(!skip)
{
skip=!contentType.ToLower().Equals("text/plain")&&!contentType.ToLower().Equals("text/html");
if(!skip)
{
bodyPartId=id;
}
}
else
{
skip=attachmentNames.Equals("");
if(!skip)
{
attachmentNames+="; ";
}
attachmentNames+=fileName;
attachmentCount++;
}
}
  }
  /* ------------------------------------------------------------------ */
  private static void Configure(WYz settings,vD connection)
  {
// The port text goes through WzF.f and is cast to Int32.
connection.WQ(GetSslStartMode(settings));
connection.WY(settings.pC("server"));
connection.Wj((Int32)WzF.f(settings.pC("port")));
connection.c(true);
Boolean skip=WRo.lY(settings.pC("email"));
if(!skip)
{
connection.Wv(settings.pC("email"));
}
skip=WRo.lY(settings.pC("password"));
if(!skip)
{
connection.WD(settings.pC("password"));
}
// An access token is sent with a 'Bearer ' prefix plus x(7); email and password are each set on
// their own when given.
skip=WRo.lY(settings.pC("OAuthAccessToken"));
if(!skip)
{
connection.U("Bearer "+settings.pC("OAuthAccessToken"));
connection.x(7);
}
// timeout is required: Int32.Parse throws for a null or non-numeric value, which the operations
// wrap in WRt.
Int32 timeout=Int32.Parse(settings.pC("timeout"));
connection.We(timeout);
skip=WRo.lY(settings.pC("firewall_server"));
if(!skip)
{
connection.S();
connection.N(settings.pC("firewall_server"));
// firewall_type none, tunnel, socks4 and socks5 map to 0 through 3, compared lowercased. Other
// values leave e uncalled.
skip=!WRo.e(settings.pC("firewall_type"),"").ToLower().Equals("none");
if(!skip)
{
connection.e(0);
}
else
{
skip=!WRo.e(settings.pC("firewall_type"),"").ToLower().Equals("tunnel");
if(!skip)
{
connection.e(1);
}
else
{
skip=!WRo.e(settings.pC("firewall_type"),"").ToLower().Equals("socks4");
if(!skip)
{
connection.e(2);
}
else
{
skip=!WRo.e(settings.pC("firewall_type"),"").ToLower().Equals("socks5");
if(!skip)
{
connection.e(3);
}
}
}
}
skip=WRo.lY(settings.pC("firewall_port"));
if(!skip)
{
connection.b((Int32)WzF.f(settings.pC("firewall_port")));
}
skip=WRo.lY(settings.pC("firewall_user"));
if(!skip)
{
connection.WF(settings.pC("firewall_user"));
}
skip=WRo.lY(settings.pC("firewall_password"));
if(!skip)
{
connection.k(settings.pC("firewall_password"));
}
}
String recordFile=settings.pC("recordtofile");
skip=WRo.lY(recordFile);
if(!skip)
{
connection.Wk("RecordToFile=\""+recordFile+"\"");
}
// Each internalconfig entry is passed to Wk as given.
skip=settings.pD("internalconfig")<=0;
if(!skip)
{
Int32 count=settings.uC().Mp("internalconfig");
for(Int32 index=0;(index<count);index++)
{
connection.Wk(settings.FY("internalconfig",index));
}
}
// These three settings are passed after any internalconfig entries on every connection configured
// here.
connection.Wk("SynchronizeEvents=false");
connection.Wk("SSLIncludeCertChain=true");
skip=!WRo.b(settings.pC("UseManagedSecurityAPI"),false);
if(!skip)
{
connection.Wk("UseManagedSecurityAPI=true");
}
else
{
connection.Wk("UseManagedSecurityAPI=false");
}
  }
  /* ------------------------------------------------------------------ */
  private static Int32 GetSslStartMode(WYz settings)
  {
String sslMode=settings.pC("sslmode");
String port=settings.pC("port");
Int32 mode;
// Port '993', compared as exact text, forces 1 whatever sslmode says. Otherwise no sslmode or
// 'none' gives 3, 'explicit' 2, 'implicit' 1 and anything else 0. Example: port 143 with sslmode
// 'Explicit' gives 2.
Boolean skip=(port==null)||port.Equals("")||(!port.Equals("993"));
if(!skip)
{
mode=1;
}
else
{
skip=!(sslMode==null);
if(!skip)
{
mode=3;
}
else
{
skip=!sslMode.ToLower().Equals("explicit");
if(!skip)
{
mode=2;
}
else
{
skip=!sslMode.ToLower().Equals("implicit");
if(!skip)
{
mode=1;
}
else
{
skip=!sslMode.ToLower().Equals("none");
if(!skip)
{
mode=3;
}
else
{
mode=0;
}
}
}
}
}
return mode;
  }
  /* ------------------------------------------------------------------ */
  public void hD(String text,Int32 code,String description)
  {
  }
  /* ------------------------------------------------------------------ */
  public void Ch(Int32 value)
  {
  }
  /* ------------------------------------------------------------------ */
  public void hR(Int32 code,String text)
  {
  }
  /* ------------------------------------------------------------------ */
  public void hj(String name,String value)
  {
  }
  /* ------------------------------------------------------------------ */
  public void hW(Int32 type,String text)
  {
// Connection log lines arrive here with their type and go to WriteLog together with the settings
// m.
WriteLog(m,type,text);
  }
  /* ------------------------------------------------------------------ */
  public void CF(Int32 value)
  {
  }
  /* ------------------------------------------------------------------ */
  public void o(Int32 direction,Int64 bytes,Int32 percent,String text)
  {
  }
}
/* Wka */
}
