/*
 * Describes and performs an SMTP email send. DescribeInputs returns a fixed rsb:info XML block
 * listing the inputs and outputs. SendMessage stores the RequestContext2 it receives in the shared
 * field v, then feeds server, firewall, authentication, header, body and attachment values into a
 * RequestChannel before sending or queuing. GetSslMode and LogMessage read request values through
 * v, so they see nothing useful until SendMessage has assigned it. LogMessage keeps a counter
 * across calls so it can mask credential lines that follow a login command.
 */
using System;
using System.IO;
namespace QueryEngine { 
internal partial class SmtpSendMessage:NullCommand,ICommand ,ChannelOptions,ChannelOptionsBase{
/// <summary>
/// Appends fixed XML fragments to a TextBuilder in order, so the order of the NV calls is the order
/// of the entries in the returned text.
/// </summary>
public virtual string DescribeInputs (){string result;
TextBuilder v=new TextBuilder ();v.NV(
"<rsb:info desc='Sends an email message.'>"
);v.NV(ProtocolHelper.h("smtp"));v.NV(
"<input name=keepalive desc='Indicates whether the underlying SMTP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>"+
"<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"+
"<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />"+
"<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />"+
"<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />"+
"<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />"+
"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"+
"<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />"+
"<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/>"+
"<output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>"+
"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"+
"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"+
"<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />"+
"<output name=ssl:subject         desc='The subject of the SSL certificate.' />"+
"<output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/>"+
"<output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/>"+
"<output name=ssl:issuer           desc='The issuer of the SSL certificate.' />"+
"<output name=ssl:publickey        desc='The public key of the certificate.'/>"+
"<output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/>"+
"<output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/>"+
"<output name=ssl:subject          desc='The subject of the SSL certificate.' />"
);v.NV("<input name=smtpserver source=smtp_server desc='Host name or IP address of the SMTP server.'/>"+"<input name=smtpport   source=smtp_port desc='The port number that the server is listening on.' default='25'/>"+"<input name=user       source=smtp_user desc='The username to present during authentication.'/>"+"<input name=password   source=smtp_password desc='The password to present during authentication.'/>");v.NV(
"<input name=header:name#            desc='The name for each custom header to pass with the request.' />"+
"<input name=header:value#           desc='The value for each custom header to pass with the request.' />"
);v.NV(
"<input name=uidmode         desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />"
);v.NV(
"<input name=from            desc='The email address of the sender.' />"
);v.NV(
"<input name=to              desc='A comma separated list of addresses for destinations.' required=true/>"
);v.NV(
"<input name=subject         desc='The subject of the mail message.' required=true/>"
);v.NV(
"<input name=text            desc='The text body of the message to be sent (automatically set if html input is specified).' default=''/>"
);v.NV(
"<input name=html            desc='The HTML body of the message to be sent.' default=''/>"
);v.NV(
"<input name=attachment#     desc='File(s) to attach to the message.' default=''/>"
);v.NV(
"<input name=attachmentname# desc='The attachment name(s).' default=''/>"
);v.NV(
"<input name=attachmentData# desc='Base64 encoded file data to attach to the message. (Must specify filename in attachment.)' default=''/>"
);v.NV(
"<input name=inlineimagename# desc='The inline image name(s)' default=''/>"
);v.NV(
"<input name=inlineimageData# desc='' default=''/>"
);v.NV(
"<input name=inlineimage# desc='A semicolon-separated list of the inline image identifiers (cids) to be included in the message.' default=''/>"
);v.NV(
"<input name=cc              desc='A comma separated list of addresses for the cc field.' />"
);v.NV(
"<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />"
);v.NV(
"<input name=importance      desc='Importance of the mail message.' values='UNSPECIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />"
);v.NV(
"<input name=priority        desc='Priority of the mail message.' values='UNSPECIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />"
);v.NV(
"<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />"
);v.NV(
"<input name=deliverynotification    desc='Email address to send a delivery notification to.' />"
);v.NV(
"<input name=readreceipt             desc='Email address to send a read receipt to.' />"
);v.NV(
"<input name=localhost       desc='The name of the local host or user-assigned IP interface through which connections are initiated or accepted. Potentially useful on servers with multiple network interfaces.' />"
);v.NV(
"<input name=useipv6         desc='Whether or not to use IPv6.' values='FALSE,TRUE' default='FALSE' />"
);v.NV(
"<input name=charset         desc='The charset of this message to send.' default='UTF-8' />"
);
// When queueDir is set, SendMessage stores the message in that directory rather than taking the
// immediate-send branch.
v.NV(
"<input name=queueDir        desc='The location on disk where the message will be written before sending.' />"
);v.NV(
"<output name=messageid      desc='The ID for the message as returned from the server.' />"
);v.NV(
"</rsb:info>"
);result=v.ToString();
return result;
}            
/// <summary>
/// v is assigned before anything else because GetSslMode, called on the next line, and LogMessage
/// both read request values through it. cs is declared outside the try so the finally block can
/// test it.
/// </summary>
public  void SendMessage(RequestContext2 xE){ v=xE;RequestChannel cs=null;try{
// The SSL mode is handed to the channel before the server is set. The server name is read from the
// "server" key, and an empty result ends the send with an exception before any connection settings
// are applied.
cs=new RequestChannel(this); cs.ou(GetSslMode());string Hjj=v.Qz("server");if (StringUtil.yv(Hjj)){
Hjj=v.Qz("server");}
if (StringUtil.yv(Hjj)){
throw new TimeParseException("The attribute smtpserver is required by smtpSendMessage." );}
// The port is converted with NumberParser.J and cast to int. localhost is applied only when it is
// non-empty.
cs.L(Hjj );cs.C((int)NumberParser.J(xE.Qz("smtpport")));string s41=xE.Qz("localhost");if (!StringUtil.yv(s41)){
cs.B(s41 );}string t3=xE.Qz("timeout");if (!StringUtil.yv(t3)){
// timeout goes through int.Parse, so a non-numeric value throws and stops the send here. Channel
// options are passed as "Name=value" strings, and the RecordToFile value is wrapped in quotes.
cs.oF(int.Parse(t3));}  cs.on("UseTempFile=false" );string kh=xE.Qz("recordtofile" );if (!StringUtil.yv(kh)){
cs.on("RecordToFile=\""+kh +"\"");}
// Firewall settings apply only when firewall_server is non-empty. The password is passed only when
// a firewall user is also given.
if (!StringUtil.yv(xE.Qz("firewall_server" ))){
cs.n();cs.W(xE.Qz("firewall_server"));string u3=xE.Qz("firewall_port");if (!StringUtil.yv(u3)){
cs.E(int.Parse(u3));}if (!StringUtil.yv(xE.Qz("firewall_user"))){
cs.S(xE.Qz("firewall_user"));string fwPassword=xE.Qz("firewall_password" );if (!StringUtil.yv(fwPassword)){
cs.n(fwPassword );}
}
// Maps firewall_type without regard to case: none→0, tunnel→1, socks4→2, socks5→3. Any other text
// leaves cs.u uncalled.
string q2=xE.Qz("firewall_type").ToLower();if (q2.Equals( "none")){
cs.u(0);}else{
if (q2.Equals("tunnel" )){
cs.u(1);}else{
if (q2.Equals("socks4" )){
cs.u( 2);}else{
if (q2.Equals("socks5" )){
cs.u(3);}
}
}
}
}
// importance, priority and sensitivity are each lowercased and mapped to codes. For example,
// importance HIGH→1, NORMAL→2, LOW→3; priority NORMAL→1, URGENT→2, NONURGENT→3; sensitivity
// PERSONAL→1, PRIVATE→2, COMPANYCONFIDENTIAL→3; UNSPECIFIED→0 for all three. Unmatched values skip
// the call. readreceipt is always passed, while deliverynotification is passed only when
// non-empty.
cs.on("UseIPv6="+NumberParser.X(xE.Qz("useipv6")));if (xE.Qz("importance").ToLower().Equals("unspecified")){ cs.a(0);}else if(xE.Qz("importance").ToLower().Equals("high" )){ cs.a(1);}else if(xE.Qz("importance").ToLower().Equals("normal" )){ cs.a(2);}else if(xE.Qz("importance").ToLower().Equals("low")){cs.a(3);}if (xE.Qz("priority").ToLower().Equals("unspecified")){cs.oh(0);}else if(xE.Qz("priority").ToLower().Equals("normal" )){ cs.oh(1);}else if(xE.Qz("priority").ToLower().Equals("urgent" )){ cs.oh(2);}else if(xE.Qz("priority").ToLower().Equals("nonurgent")){cs.oh(3);}if (xE.Qz("sensitivity").ToLower().Equals("unspecified")){cs.oI(0);}else if(xE.Qz("sensitivity").ToLower().Equals("personal" )){ cs.oI(1);}else if(xE.Qz("sensitivity").ToLower().Equals("private" )){ cs.oI(2);}else if(xE.Qz("sensitivity").ToLower().Equals("companyconfidential")){cs.oI(3);}string dm =xE.Qz("deliverynotification" );if (!StringUtil.yv(dm)){
// The value StringUtil.Qs builds from email and user decides whether login details are passed. The
// password is added only inside that branch.
cs.g(dm);}cs.op(xE.Qz("readreceipt"));if (!StringUtil.yv(StringUtil.Qs(xE.Qz("email"),xE.Qz("user")))){
cs.@or(StringUtil.Qs(xE.Qz("email"),xE.Qz("user")));string pw=xE.Qz("password");if (!StringUtil.yv(pw)){
cs.oK(pw);}
}
// Maps authmechanism names through StringUtil.Ql to the codes 0, 1, 2, 4, 6 and 7. An unrecognised
// name leaves the code unset.
if (!StringUtil.yv(xE.Qz("authmechanism"))){
string Oe =xE.Qz("authmechanism");if (StringUtil.Ql(Oe, "UserPassword")){
cs.Y(0);}else if(StringUtil.Ql(Oe,"CRAMMD5"))cs.Y(1);else if(StringUtil.Ql(Oe,"NTLM"))cs.Y(2);else if(StringUtil.Ql(Oe,"SASLPlain"))cs.Y(4);else if(StringUtil.Ql(Oe,"Kerberos"))cs.Y(6);else if(StringUtil.Ql(Oe,"XOAUTH2"))cs.Y(7);}
// Runs after the authmechanism mapping, so a non-empty OAuthAccessToken replaces any earlier
// choice with code 7 and a Bearer authorization identity.
if (!StringUtil.yv(xE.Qz("OAuthAccessToken")))
{cs.on("AuthorizationIdentity=Bearer "+xE.Qz("OAuthAccessToken"));cs.Y(7);}string cz =xE.Qz("cc");if (!StringUtil.yv(cz)){
cs.p(cz);}string jv =xE.Qz("bcc");if (!StringUtil.yv(jv)){
cs.h(jv);}
// When from is empty, the user value is used as the sender instead.
if (StringUtil.yv(xE.Qz("from"))){
cs.M(xE.Qz( "user"));} else { cs.M(xE.Qz("from")); } string er=xE.Qz("to");if (!StringUtil.yv(er)){
cs.og(er);}string eo=xE.Qz("subject");if (!StringUtil.yv(eo)){
cs.oW(eo);}string ky=xE.Qz("charset");if (!StringUtil.yv(ky)){
cs.on("Charset="+ky);}
// OverrideFilename is switched on when there is at least one attachmentname or inlineimagename
// entry.
if(xE.QU("attachmentname")>0)
{
// Custom headers are built before the body and throw if the name and value counts differ. html
// takes precedence over text, and if both are empty the send fails.
cs.on("OverrideFilename=True");}if (xE.QU("inlineimagename")>0) { cs.on("OverrideFilename=True"); } cs.oo (BuildCustomHeaders(xE));string gl=xE.Qz("text");cs.oD(false);string qu = xE.Qz("html");if (!StringUtil.yv(qu)){
cs.Z(qu);}else if(!StringUtil.yv(gl)){
cs.oY(gl);}
else { throw new TimeParseException("either html or text must be specified."); } for(int i=0;i<xE.QU("attachment");i++){
// For each attachment index, the source is chosen in this order: non-empty attachmentdata gives
// Data, otherwise a non-null "stream:attachmentcontent" object gives Stream, otherwise File. For
// example, attachment#1 = "a.txt" with no data and no stream is loaded as a file, named from
// attachmentname or from StringUtil.v of the path.
IByteStream cj=(IByteStream)xE.eG("stream:attachmentcontent");AttachmentSource Loadtype_enum=AttachmentSource.File;string gh="";string jt=xE.Hj("attachment",i);if (!StringUtil.yv(xE.Hj("attachmentdata",i))){
gh=xE.Hj("attachmentdata",i);Loadtype_enum=AttachmentSource.Data;}else if(!(cj==null)){
Loadtype_enum=AttachmentSource.Stream;}
try{ if (Loadtype_enum==AttachmentSource.File){
cs.q(StringUtil.Qs(xE.Hj("attachmentname",i),StringUtil.v(jt)), xE.eA(jt));}else if(Loadtype_enum==AttachmentSource.Data){
IByteStream vf=new MemoryBodyStream(StringUtil.GJ(gh));cs.g(jt ,(Stream)vf);}else{cs.g(jt,(Stream)cj);}
}catch(Exception stream){
// Any failure while loading is rethrown as a SinkException that carries the original exception
// text.
throw new SinkException("Error loading attachment",stream.ToString());}
}for(int i=0;i<xE.QU("inlineimage");i++){
// Inline images use the same source order as attachments, but the Data branch calls index-based
// channel methods with i and the image identifier.
IByteStream cj=(IByteStream)xE.eG("stream:inlineimagecontent");AttachmentSource Loadtype_enum=AttachmentSource.File;string gh="";string jt=xE.Hj("inlineimage",i);if (!StringUtil.yv(xE.Hj("inlineimagedata",i))){
gh=xE.Hj("inlineimagedata",i);Loadtype_enum=AttachmentSource.Data;}else if(!(cj==null)){
Loadtype_enum=AttachmentSource.Stream;}
try{ if (Loadtype_enum==AttachmentSource.File){
cs.q(StringUtil.Qs(xE.Hj("inlineimagename",i),StringUtil.v(jt)), xE.eA(jt));}else if(Loadtype_enum==AttachmentSource.Data)
{cs.i();cs.Y(i ,jt);cs.t(i,StringUtil.GJ(gh));}else{cs.g(jt,(Stream)cj);}
}catch(Exception stream){
throw new SinkException("Error loading inline image",stream.ToString());}
}string tx=v.Qz("queueDir");if (StringUtil.yv(tx)){
cs.M();}else{
cs.on("KeepQueue=True");cs.oS(tx);cs.oE(tx);}
// The messageid output falls back to an empty string when cs.h() returns null. The success message
// goes through t with a null second argument.
xE.HA("messageid",cs.h() ?? "");t("Email to " +xE.Qz("to" )+" with subject '"+xE.Qz("subject" )+"' sent successfully.",null);
 }finally {if(cs!=null&&cs.t()){cs.S();} } } 
/// <summary>
/// Maps sslmode without regard to case: explicit→2, implicit→1, none→3, any other text→0, and
/// null→3. A value of "465" or "587" from the first lookup short-circuits the result to 0 whatever
/// sslmode says.
/// </summary>
private int GetSslMode(){ string U8=v.Qz("sslmode");
string Hjj=v.Qz("");int Z2;if (!StringUtil.yv(Hjj)&&(Hjj.Equals("465")||Hjj.Equals("587"))){Z2= 0;}else{ if (U8!=null){ if (U8.ToLower().Equals("explicit")){ Z2= 2;}else if (U8.ToLower().Equals("implicit")){ Z2= 1;}else if (U8.ToLower().Equals("none")) { Z2= 3;}else{Z2= 0;} }else Z2= 3;}
return Z2;
}
/// <summary>
/// Counts how many further client lines must be masked. It is set to 2 by a LOGIN line and
/// decremented on each client line masked after that.
/// </summary>
private int loginLinesToMask=0;
/// <summary>
/// se 0, 1 and 2 select the client, server and status prefixes, and any other value gets no prefix.
/// A status line is written at verbosity 2 or above, while other lines need verbosity above 2. For
/// example, at verbosity 2 a server line (se 1) is skipped, and at verbosity 3 it is written at
/// level 3.
/// </summary>
public void LogMessage (int se ,string yB ){
string Eb ="";string jg;int We ;string ht;LogSink io;if (se ==0) { Eb="SMTP Client: ";}else if(se ==1){ Eb="SMTP Server: ";}else if(se ==2){ Eb="SMTP Status: ";}
try{
// Nothing is logged while v is null. A non-empty connectionid is placed in front of the prefix.
if (v!=null){jg=v.Qz("logfile");We =StringUtil.Qj(v.Qz("verbosity"),0);ht=v.Qz("connectionid" );if (!StringUtil.yv(ht)){
Eb=StringUtil.mw("[Connection: {0}]\t{1}",ht,Eb);}
// The LOGIN test runs first. For example, "AUTH LOGIN" contains LOGIN, so it becomes "LOGIN *****"
// and the next two client lines become "*****"; any other line starting with AUTH, in any case,
// becomes "AUTH *****".
io=LogSink.Find(jg);if (se ==0 && yB.Contains("LOGIN")){
yB="LOGIN *****";loginLinesToMask=2;}
else if (se ==0 && loginLinesToMask>0){
yB="*****";loginLinesToMask--;}
else if (se ==0 && yB.StartsWith("AUTH", StringComparison.OrdinalIgnoreCase)){
yB="AUTH *****";}
// Status lines are written at level 2 and all other lines at level 3, and only when a LogSink was
// found for the logfile value. Exceptions are swallowed so that logging never interrupts the send.
if (io!=null && (We ==2 && se ==2 || (We >2))){
io.WriteFormatted(se ==2? 2:3,"{0}{1}",Eb,yB);}
}
}catch(Exception){
}
}
private static string BuildCustomHeaders(RequestContext2 cs){string Ok=JoinHeaderPairs(cs,"header:name","header:value");return Ok;} 
/// <summary>
/// Requires equal counts of names and values, and throws otherwise. Each pair becomes "name:
/// value\r\n"; for example, names X-A, X-B with values 1, 2 give "X-A: 1\r\nX-B: 2\r\n", and zero
/// pairs give an empty string.
/// </summary>
private static string JoinHeaderPairs(RequestContext2 cs,string jv,string Jq){string x7="";int a1=cs.QU(jv);int tm =cs.QU(Jq);if (a1!=tm){
throw new TimeParseException("You must provide the same number of parameters for "+jv+" and "+Jq);}for(int i=0;i<a1;i++){
x7=x7+cs.Hj(jv,i)+": "+cs.Hj(Jq,i)+"\r\n";}string result=x7;return result;}
   }
}
