/*
 * Wraps an HTTP request so that it can gather, parse and report the response rows of one call. Dz
 * resets the per-call state before each request. Cm then joins every non-empty "description" value
 * into one comma-separated buffer, and el turns that buffer into the stored "response" or a parsed
 * JSON result once the call ends. em chooses the response parser from the request kind and the
 * format that callers set through N. mC turns failures into driver errors, and ee sets the token
 * prefix for the two token-based schemes.
 */
using System;
namespace fu230w{internal class wnD:wBS{private wwv descriptions=new wwv();private bool isSubTable;private bool isSubTableUpdate;private int descriptionCount=0;private bool checkLeadingWhitespace=true;
/// <summary>
/// The counter, the whitespace flag and the buffer are all reset here, so that values from an
/// earlier call never leak into the next one.
/// </summary>
public override void Dz(string method,string url){isSubTable=DK.cw(((wmZ)this).h.nn("issubtable"),false);isSubTableUpdate=DK.cw(((wmZ)this).h.nn("issubtableupdate"),false);G().G(isSubTable||isSubTableUpdate);checkLeadingWhitespace=true;descriptionCount=0;descriptions.r(0);base.Dz(method,url);}
/// <summary>
/// The count is raised before the test, so the ", " separator only goes before the second and later
/// descriptions: "a" then "b" gives "a, b".
/// </summary>
public override void Cm(RoP request){string description=request.Kf().la("description");if(!DK.cr(description)){if((descriptionCount=descriptionCount+1)>1){descriptions.lX(", ");}descriptions.lX(description);}}
/// <summary>
/// Two or more descriptions are put between "[" and "]" so that they parse as one JSON array. A
/// single description instead gets the /json/objects repeat path and the repeat-element values
/// relative to repeatelementxpath.
/// </summary>
public override void el(){base.el();if(isSubTableUpdate){((wmZ)this).h.WR("response",descriptions.ToString());((wmZ)this).h.KD();}else if(isSubTable&&descriptionCount>0){EU parser=new EU(((wmZ)this).h);if(descriptionCount>1){descriptions.DU(0,"[").lX("]");}else{hmY<string> paths=new hmY<string>();paths.Add("/json/objects");parser.o(paths);parser.ng(StripRepeatElementPaths());}
ParseResponse(parser,descriptions.ToString());}}
private void ParseResponse(EU parser,string json){parser.Q(true);parser.T(false);parser.u(EU.ahw);parser.g(json,this.c.n,"/json",true);
// If the first parse yields nothing, the raw response is parsed again. A first message of type
// "fatal" is raised as a 500 error, while any exception during this second read is ignored.
if(parser.s()==0){parser=new EU(((wmZ)this).h);parser.b(new wwc(),"/json",true);try{parser.k(new wv().u(t));}catch(Exception){}if(parser.F().qR()>0){wSl message=parser.F().Dl(0);if(DK.cx(message.la("messages_type"),"fatal")){throw wnT.N("500",message.la("messages_text"));}}}}
/// <summary>
/// Adds web exception handling.
/// </summary>
public override void mC(Exception error){if(error!=null){int status=t.J();string message=DK.wY(error);object connection=((wmZ)this).h.ng("connection");if(connection is Bi){cD logger=((Bi)connection).hK();if(logger!=null){logger.t(2,qU.a,"[{0}|Q-Id]\t[{1}|{2}] {3}",new object[]{dew.Ch(),"SplunkReq","HandleExc",message});}}
// A non-qZ error on a 200 status becomes an "Invalid URL" error unless both content-type checks on
// t.d() pass.
if(!(error is qZ)){if(status==200&&!(DK.It(t.d(),"json",true)&&DK.It(t.d(),"csv",true))){throw wnT.N("Invalid URL","The specified URL is incorrect for a Splunk connection. Example of a correct url format: http://localhost:8089");}}
// A 404 becomes hEa. A qZ error whose body yields message text is rethrown with the status as its
// code, and the return stops base.mC from running a second time.
if(status==404){throw new hEa(message);}if(error is qZ){wm parser=new wm(t.d(),dew);parser.x(true);parser.P(dey.N());if(!DK.cr(parser.V())){base.mC(new qZ(status+"",parser.V()));return;}}}
base.mC(error);}
/// <summary>
/// Any ContentType other than application/json is passed on to the request.
/// </summary>
public override void eK(){base.eK();dew.wd(10000);string contentType=((wmZ)this).h.nn("ContentType");if(!(contentType==null||DK.cx(contentType,"application/json"))){dew.EI(contentType);}}private string responseFormat="json";
/// <summary>
/// Creates the response parser for the current request format.
/// </summary>
public override wml em(){wBK kind=G().c();if(kind==wBK.squestionmark){wBl parser=new wBl(((wmZ)this).h,false);parser.e.G(false);parser.eS();return parser;}else if(responseFormat.Equals("raw")){return new wBm(((wmZ)this).h);}else if(responseFormat.Equals("csv")){wmo csvParser=new wmo(((wmZ)this).h,null);Dv settings=new Dv(((wmZ)this).h);settings.P(false);csvParser.Kz(settings);return csvParser;}else{G().A("/json/init_offset","rows@next");wBD jsonParser=new wBD(((wmZ)this).h,false);hmY<string> paths=G().G();string subPath=((wmZ)this).h.nn("subRepeatElementXPath");if(!DK.cr(subPath)){paths.Add(subPath);}
// The "/json/init_offset" path was mapped to "rows@next" just above, which is where the paging
// reader later finds the next offset.
jsonParser.J.I("ldjson");jsonParser.J.k(Em.a);jsonParser.J.N('_');jsonParser.J.Cp(paths);return jsonParser;}}
/// <summary>
/// Set by the paging and schema readers before the parser is created, with "json" or "csv"; em
/// reads it to pick the parser.
/// </summary>
public void N(string format){responseFormat=format;}
public wBP G(){wBP request=(wBP)dew;return request;}
public override void h(int kind,long position,int length,byte[] data){
// While the flag holds, kind-1 chunks that are one whitespace byte are dropped. The first other
// kind-1 chunk clears the flag, so later whitespace passes through.
if(kind==1&&checkLeadingWhitespace){if(IsSingleWhitespace(data)){
return;}else{
checkLeadingWhitespace=false;}}
base.h(kind,position,length,data);}
/// <summary>
/// Returns repeat element values relative to the repeat element path.
/// </summary>
private wwc StripRepeatElementPaths(){string repeatPath=((wmZ)this).h.nn("repeatelementxpath");wwc source=new wwc();wwc relative=new wwc();source.E(G().H());www keys=DK.Hb(source);for(;keys.ma();){string key=(string)keys.mv();relative.T(key.Replace(repeatPath,""),source.I(key));}return relative;}
/// <summary>
/// A missing token fails at once with a 500 error rather than sending an empty prefix.
/// </summary>
public override void ee(){string token;if(DK.cx(((wmZ)this).h.nn(""),"accesstoken")){token=((wmZ)this).h.nn("accesstoken");if(!DK.cr(token)){dew.L("Bearer "+token);}else{throw wBR.w("500","The AccessToken property must be set when using AuthScheme=AccessToken.");}}
else if(DK.cx(((wmZ)this).h.nn(""),"HTTPEventCollectorToken")){token=((wmZ)this).h.nn("accesstoken");if(!DK.cr(token)){dew.L("Splunk "+token);}else{throw wBR.w("500","The HTTPEventCollectorToken property must be set when using AuthScheme=AccessToken.");}}else{base.ee();}}
/// <summary>
/// Only a one-byte chunk can match; a byte such as 0x20 is cast straight to a char.
/// </summary>
private bool IsSingleWhitespace(byte[]data){bool whitespace=(data.Length==1&&char.IsWhiteSpace((char)data[0]));return whitespace;}}
}
