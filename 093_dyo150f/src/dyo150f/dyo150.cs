/*
 * Runs script executions and writes their results. SiA holds configuration and shared resources,
 * and creates an SiM context wrapped in an SrA request. It then clears and refills that context's
 * _input item from request parameters or a source item set, and turns the '@' directives it finds
 * into output settings. SiM keeps per-execution state: named items plus stacks of scripts, items,
 * meta items and output items, which Execute pushes and pops in matching pairs. Sin writes a
 * context's byte buffer or an error message to the output stream, and Siw turns an info keyword's
 * attributes and child nodes into rsb:info markup.
 */
namespace dyo150f {

internal sealed class Sin : SKM, SKw {
public void Jh(SiM context, SPr item){}
/// <summary>
/// Writes context.B.bit to the output through qW and then calls qh. Nothing is written when either
/// the output stream or the buffer is null. An IOException becomes an Srj with code
/// rsb:write_response.
/// </summary>
public void qd(SiM context)
{
byte[]data=context.B.bit;

try{

bool skip=context.bof==null||data==null;

if(!skip){

context.bof.qW(data);

context.bof.qh();

}

}catch(System.IO.IOException ex){

throw new Srj("rsb:write_response","The MelmeTro Engine failed to write to the response because of the following error. "+SFD.o(ex));

}

}
/// <summary>
/// Writes the text "ERROR:" plus the error's text, converted by SFF.v, and then calls qh. Nothing
/// is written when the stream or the error is null.
/// </summary>
public void Ja(SiM context,Srj error)
{

try{

bool skip=context.bof==null||error==null;

if(!skip){

context.bof.qW(SFF.v("ERROR:"+SFD.o(error)));

context.bof.qh();

}

}catch(System.IO.IOException ex){

throw new Srj("rsb:write_response","The MelmeTro Engine failed to write to the response because of the following error. "+SFD.o(ex));

}

}
public void qU(SiM context){}
}
}

namespace dyo150f {

internal sealed class Siw : Srr {
private SFv node;
private string description="";
private Sig info=null;
private string keywords="";
private string title="";
private string treatAs="list";
private string url="";
private string properties="";
/// <summary>
/// Attribute names are matched by prefix, so "desc" and "description" both set description. The
/// checks for desc, title and url are case-sensitive, while treatas, keywords and prop are compared
/// after ToLower. Any other attribute throws SrY tied to this node.
/// </summary>
public Siw(SFv source){

node=source;

SHS.S(node.D());

Sue items=node.X.B();

while(items.qf()){

SFA attribute=(SFA)items.qV();

string name=attribute.K();
string value=attribute.E();

bool skip=!name.StartsWith("desc");

if(!skip){

description=value;

}else{

skip=!name.StartsWith("title");

if(!skip){

title=value;

}else{

skip=!name.StartsWith("url");

if(!skip){

url=value;

}else{

skip=!name.ToLower().Equals("treatas");

if(!skip){

treatAs=value;

}else{

skip=!name.ToLower().Equals("keywords");

if(!skip){

keywords=value;

}else{

skip=!name.ToLower().StartsWith("prop");

if(!skip){

properties=value;

}else{

throw new SrY("rsb:info","Attribute "+name+" is not recognized by Info keyword.",node);

}

}

}

}

}

}

}

try{

// Attribute values go into the markup exactly as they were read. Child nodes whose chr is an SHw
// have bpb set to true before their C(null) output is appended inside the element.
string[]parts=new string[13];
parts[0]="<rsb:info description=\"";
parts[1]=description;
parts[2]="\" keywords=\"";
parts[3]=keywords;
parts[4]="\" title=\"";
parts[5]=title;
parts[6]="\" treatas=\"";
parts[7]=treatAs;
parts[8]="\" url=\"";
parts[9]=url;
parts[10]="\" properties=\"";
parts[11]=properties;
parts[12]="\">";
string markup=string.Concat(parts);
SbO children=node.v();

items=children.B();

while(items.qf()){

SFv child=(SFv)items.qV();

bool skip=!(child.chr is SHw);if(!skip){

SHw inner=(SHw)child.chr;

inner.bpb=true;

markup+=inner.C(null);

}

}
markup+="</rsb:info>";

info=new Sig(Stg.n(node.m.cir));

info.o(markup);

}catch(Srj ex){

throw new SrY("rsb:info",ex.S(),node);

}

}
/// <summary>
/// Calls context.R, which runs b.T only when b is set, and then stores node.cho in the context's
/// boc field.
/// </summary>
public void qI(SiM context){

context.R();

context.id(node.cho);

}
public Sig l(){

return info;

}
}
}

namespace dyo150f {

internal sealed class SiM {
/// <summary>
/// The four stacks are pushed and popped in pairs by Execute. The getters below read them through
/// v() or i(0), and E() removes an entry.
/// </summary>
private Suc scriptStack;
private Suc itemStack;
internal SuK bob;
internal SHu q;
private Suc metaStack;
private Suc outputStack;
internal SMO H;
internal Suc S;
private SiA owner=null;
internal SuK bny=new SuK();
internal StM b=null;
internal string bnz="\n";
public Stv B=new Stv();
internal SuK boa=new SuK();
internal int boc=0;
internal bool u=false;
internal bool L=false;
public Srb bof=null;
public SHi bog=null;
internal string boh="";
internal Srb W=null;
internal SbF U=null;
internal SuK boi=new SuK();
/// <summary>
/// Order matters here: _input is created before _output so that _output can be linked to it through
/// Na. The output and meta items are pushed before the script. S starts with a single null entry,
/// whose v() value m passes to Stg.Q as its base. InitializeHandler runs last because it needs q
/// and owner.
/// </summary>
public SiM(SiA host,SKw script,Srb output,Srb input){

owner=host;

bog=host.K();
this.q=host.A();
U=host.H();
this.H=new SMO();
this.ib(input);

bof=output;

bob=new SuK();

itemStack=new Suc();

outputStack=new Suc();

metaStack=new Suc();

scriptStack=new Suc();
this.S=new Suc();

this.S.j(null);

SPr inputItem=T("_input");

this.M().u("_input",inputItem);

SPr metaItem=T("_meta");

SPr outputItem=T("_output");

outputItem.Na(inputItem);

this.M().u("_output",outputItem);

iW(outputItem);

@is(outputItem);

ia(metaItem);

scriptStack.j(script);

SPr defaultItem=new SHn(this);

this.M().u("_",defaultItem);

SML.H();

SPD descItem;
SPH aboutItem;
SPX contextItem;
SPc cItem;
SPL rsbItem;
descItem=new SPD(this);
this.M().u(SPD.I,descItem);
aboutItem=new SPH(this);
this.M().u("_about",aboutItem);
contextItem=new SPX(this);
this.M().u("_context",contextItem);
cItem=new SPc(this);
this.M().u(SPc.x,cItem);
rsbItem=new SPL(this);
this.M().u("_rsb",rsbItem);

InitializeHandler();
}
/// <summary>
/// Handlers are keyed by Stg.R of their N. Registering a second handler under the same key goes
/// through boa.u.
/// </summary>
public void o(SKH handler){

boa.u(Stg.R(handler.N),handler);
}
/// <summary>
/// Removes the handler only when boa already holds an entry for that key.
/// </summary>
public void i(SKH handler){

bool missing=boa.o(Stg.R(handler.N))==null;

if(!missing){

boa.w(Stg.R(handler.N));

}
}
public void m(string path,SPr items,SKw script,SPr output,SPr meta){

Sri runner=Stg.Q(this,(string)this.S.v(),path);

this.Execute(runner,items,script,output,meta,path);
}
public void T(wb operation,SPr items,SKw script,SPr output,SPr meta){

Sri runner=new SHK(operation);

this.Execute(runner,items,script,output,meta,Stg.v(operation));
}
/// <summary>
/// Pushes only the arguments that are not null and names the execution only if B.C is still unset,
/// so the first name stays. The finally block pops exactly what was pushed, which keeps the stacks
/// balanced even when runner.JO throws.
/// </summary>
private void Execute(Sri runner,SPr items,SKw script,SPr output,SPr meta,string name){

bool skip;

try{

skip=items==null;if(!skip){iW(items);}

skip=output==null;if(!skip){@is(output);}

skip=meta==null;if(!skip){ia(meta);}

skip=script==null;if(!skip){this.@in(script);}

skip=!(B.C==null);
if(!skip){

B.C=name;

}

runner.JO(this,true);

}finally{

skip=items==null;
if(!skip){

Q();

}

skip=output==null;
if(!skip){

this.wj();

}

skip=meta==null;
if(!skip){

z();

}

skip=script==null;
if(!skip){

E();

}

}

}
public SPr j(){

SPr item=new SPr();

return item;

}
private void InitializeHandler(){

SHF inner=new SHc(this.q,owner.j());

SHF handler=new SHD(inner,this.q);

B.bir=handler;
}
/// <summary>
/// Removes a user item and clears its e field. Names whose key starts with '_' are left alone, and
/// an Srj from name normalisation is swallowed.
/// </summary>
public void n(string name){

try{

string key=Stg.XP(name);

SPr item;

bool skip=!(key[0]=='_');

if(!skip){return;}

item=(SPr)this.M().o(key);skip=item==null;if(!skip){this.M().w(key);

item.e="";}

}catch(Srj){}

}
public void R(){

bool skip=b==null;
if(!skip){

b.T(this);

}
}
public SKw i(){

return (SKw)scriptStack.i(0);

}
public SPr o(){

return (SPr)metaStack.i(0);

}
public SuK M(){

return bob;

}
public SKb G(string name){

return this.H.M(name,this);

}
public Ze Y(string name){

return this.H.Y(name,this);

}
/// <summary>
/// If the method's parameter count equals args.Length, the strings are passed as they are. If it
/// has one extra parameter, an SrA for this context is passed first, so args ["a","b"] reach a
/// three-parameter method as (SrA,"a","b"). Any other count returns null, and every exception is
/// reported as rsb:invoke_function.
/// </summary>
public object v(string className,string methodName,string[]args){

object result=null;

try{

System.Reflection.MethodInfo method=this.H.P(className,methodName,args,this);

System.Reflection.ParameterInfo[]parameters=method.GetParameters();

bool skip=!(parameters.Length==args.Length);

if(!skip){

result=method.Invoke(null,(object[])args);

}else{

skip=!(parameters.Length==args.Length+1);

if(!skip){

object[]values=new object[parameters.Length];

values[0]=new SrA(this);

SbM.P(args,0,values,1,args.Length);

result=method.Invoke(null,values);

}
}

}catch(System.Exception ex){
string code="rsb:invoke_function";string[]parts=new string[6];
parts[0]="The function '";
parts[1]=className;
parts[2]=".";
parts[3]=methodName;
parts[4]="' could not be found. The error was: ";
parts[5]=SFD.o(ex);
throw new Srj(code,string.Concat(parts));}

return result;

}
public SPr j(string name){

return Q(name);

}
/// <summary>
/// Returns an existing item under the normalised key, or creates and registers one. Creating a name
/// that starts with '_' throws, but such a name can still be looked up if it already exists.
/// </summary>
public SPr F(string name){

string key=Stg.XP(name);

SPr item=(SPr)this.M().o(key);

bool exists=!(item==null);

if(!exists){

exists=!(key[0]=='_');

if(!exists){

throw new Srj("rsb:create_item","Item names starting with the character '_' are reserved for internal items."+"Such items cannot be created.");

}

item=new SPr();

this.M().u(key,item);

item.e=key;

}

return item;

}
/// <summary>
/// Unlike F, uses the name as given, with no normalisation and no reserved-name check. The
/// constructor uses it for _input, _meta and _output.
/// </summary>
public SPr T(string name){

SPr item=(SPr)this.M().o(name);

bool exists=!(item==null);

if(!exists){

item=new SPr();

this.M().u(name,item);

item.e=name;

}

return item;

}
public SKF K(string name){

return this.H.j(name,this);

}
/// <summary>
/// Returns null instead of throwing when Stg.XP rejects the name.
/// </summary>
public SPr Q(string name){

try{

string key=Stg.XP(name);

return(SPr)this.M().o(key);

}catch(Srj){return null;}
}
public SPr l(string name){

return (SPr)this.M().o(name);

}
public SHF D(){

return B.bir;

}
public wb z(string name){

return this.H.F(name,this);

}
public Srb C(){

return wR();

}
/// <summary>
/// Builds a free item name by counting from 1. If prefix "row" is given and row1 exists but row2
/// does not, the result is "row2". A null or empty prefix becomes "_default".
/// </summary>
public string io(string prefix){

string candidate;
int counter;
bool valid=prefix!=null&&!prefix.Equals("");

if(!valid){prefix="_default";}

lock(this){

counter=1;

do{

candidate=prefix+counter++;

valid=!(l(candidate)==null);

}while(valid);

}

return candidate;

}
/// <summary>
/// The child context gets its own stacks and items but shares this context's boa handler table, so
/// handlers registered in either context appear in both.
/// </summary>
public SiM n(SKw script,Srb output,Srb input){

SiM child=new SiM(owner,script,output,input);

child.boa=boa;

return child;

}
/// <summary>
/// Maps four fixed service names to new service objects bound to this context. A null or unknown
/// name yields null.
/// </summary>
public object ii(string name){

object service;
bool skip=!(name==null);
if(!skip){

service=null;

}else{

skip=!name.Equals("file.service");

if(!skip){

service=new SKP(this);

}else{

skip=!name.Equals("language.service");

if(!skip){

service=new SKX(this);

}else{

skip=!name.Equals("log.service");

if(!skip){

service=new SKg(this);

}else{

skip=!name.Equals("event.service");

if(!skip){

service=new StY(this);

}else{

service=null;

}

}

}

}

}

return service;
}
public SKw l(){

return (SKw)scriptStack.v();

}
public SPr v(){

return (SPr)itemStack.v();

}
public SPr G(){

return (SPr)metaStack.v();

}
public SPr n(){

return (SPr)outputStack.v();

}
/// <summary>
/// This method and the three pop methods below return null whenever the stack call throws, instead
/// of passing the exception on.
/// </summary>
public SKw E(){

try{

return (SKw)scriptStack.E();

}catch(System.Exception){return null;}
}
public SPr Q(){

try{

return (SPr)itemStack.E();

}catch(System.Exception){return null;}
}
public SPr z(){

try{

return (SPr)metaStack.E();

}catch(System.Exception){return null;}
}
public SPr wj(){

try{

return (SPr)outputStack.E();

}catch(System.Exception){return null;}
}
public void ww(){

SPr input=T("_input");

SPr meta=G();

SbO names=input.D("*");

bool hasFormat=false;

for(int i=0;i<names.w();i++){

string name=(string)names.E(i);

string value=(string)input.Jt(name,true).E(0);

string method;
SbO values;
Stn ns;
bool skip=!name.StartsWith("@");
if(!skip){

skip=!name.Equals("@format");if(!skip){

hasFormat=true;name="@"+value;

}
skip=!name.Equals("@html");
if(!skip){

B.r="html";

}else{

skip=!name.Equals("@html-x");
if(!skip){

B.r="html";

Stg.v("ex_non_rss",B);

}else{

skip=!name.Equals("@info");
if(!skip){

B.p="info";

}else{

skip=!name.Equals("@x-http-method");
if(!skip){

// The method override is stored, lowercased, only when the meta value is null, post or get, as
// compared by Sun.R.
method=meta.Jr("",false);

skip=method!=null&&!Sun.R(method,"post")&&!Sun.R(method,"get");

if(!skip){

meta.hb("data:httpmethod",value.ToLower());

}

}else{

skip=!name.Equals("@odata");
if(!skip){

B.r="odata";

}else{

skip=!name.Equals("@odataj");
if(!skip){

B.r="odata_json";

}else{

skip=!name.Equals("@infoxml");
if(!skip){

B.r="infoxml";

B.p="info";

}else{

skip=!name.Equals("@json");
if(!skip){

B.r="json";

}else{

skip=!name.Equals("@json-x");
if(!skip){

B.r="json";

Stg.v("ex_non_rss",B);

}else{

skip=!name.Equals("@jsonp")&&!name.Equals("@callback");
if(!skip){

B.r="jsonp";

// The callback name comes from the directive's value. If Stg.l holds for that value, it falls back
// to the callback input, then to the jsonp input, and finally to "jsonpResponse".
skip=!Stg.l(value);if(!skip){values=input.Jt("callback",true);skip=values==null;if(!skip){value=(string)values.E(0);}}

skip=!Stg.l(value);if(!skip){values=input.Jt("jsonp",true);skip=values==null;if(!skip){value=(string)values.E(0);}}

skip=!Stg.l(value);if(!skip){value="jsonpResponse";}

B.j=value;

}else{

skip=!name.Equals("@rss");
if(!skip){

B.r="rss";

}else{

skip=!name.Equals("@csv");
if(!skip){

B.r="csv";

}else{

skip=!name.Equals("@console");
if(!skip){

B.r="console";

}else{

skip=!name.Equals("@csv-x");

if(!skip){

B.r="csv";

Stg.v("ex_non_rss",B);

}else{

skip=!name.Equals("@tsv");

if(!skip){

B.r="tsv";

}else{

skip=!name.Equals("@tsv-x");

if(!skip){

B.r="tsv";

Stg.v("ex_non_rss",B);

}else{

skip=!name.Equals("@ctable");

if(!skip){

B.biv=true;

}else{

skip=!name.Equals("@infocon");

if(!skip){

B.p="info";

B.r="infocon";

}else{

skip=!name.Equals("@igoogle");

if(!skip){

skip=!value.Equals("info");

if(!skip){

B.p="info";

B.r="googlegadgetinfo";

}else{

B.biu=true;

}

}else{

skip=!name.Equals("@xls");

if(!skip){

B.r="iqy";

B.p="info";

}else{

skip=!name.Equals("@xls-x");

if(!skip){

B.r="iqy";

B.p="info";

Stg.v("ex_non_rss",B);

}else{

skip=!name.Equals("@atom");

if(!skip){

B.r="atom";

}else{

skip=!name.Equals("@csize");

if(!skip){

B.F=value;

}else{

skip=!name.Equals("@soap");

if(!skip){

B.r="soap";

}else{

skip=!name.Equals("@fmtoptions");

if(!skip){

Stg.v(value,B);

}else{

skip=!name.Equals("@wsdl");

if(!skip){

B.p="info";

B.r="wsdl";

}else{

skip=!name.StartsWith("@odata");

if(!skip){

B.r="odata";

}else{

skip=!name.StartsWith("@dsdefault");

if(!skip){

B.r="dsdefault";

}else{

skip=!name.Equals("@phone");

if(!skip){

B.r="phone";

}else{

skip=!name.Equals("@phoneinfo");

if(!skip){

B.r="phoneinfo";

B.p="info";

}else{

skip=!name.Equals("@"+StL.o);

if(!skip){

B.N=value;

}else{

skip=!hasFormat;

if(!skip){

B.r=value;

}else{

skip=!name.StartsWith("@ns:");

if(!skip){

// Builds an "xml"-prefixed declaration from the rest of the name and the value. It is registered
// on _input only when Stn.Q yields a non-null v.
ns=new Stn();

ns.Q("xml"+Sun.E(name,1)+"="+value);

skip=ns.v==null;

if(!skip){

input.hp(ns.v,ns.q);

}

}else{

skip=!name.StartsWith("@xmlns:");

if(!skip){

ns=new Stn();

ns.Q(Sun.E(name,1)+"="+value);

skip=ns.v==null;

if(!skip){

input.hp(ns.v,ns.q);

}

}else{

// An '@' name that matches no branch is stored on _input with a null value list.
input.hb(name,(SbO)null);

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}

}}}}}}}}}}
}
public void @in(SKw script){

scriptStack.j(script);

}
public void iW(SPr item){

itemStack.j(item);

}
/// <summary>
/// iV sends the item to the script from scriptStack.v(), and iG sends it to the script at
/// scriptStack.i(0).
/// </summary>
public void iV(SPr item){

SKw script=l();

script.Jh(this,item);

}
public void iG(SPr item){

SKw script=(SKw)scriptStack.i(0);

script.Jh(this,item);

}
public void ia(SPr item){

metaStack.j(item);

}
public void @is(SPr item){

outputStack.j(item);

}
public void ip(SKw script){

scriptStack.E(script,0);

}
public void id(int value){

boc=value;

}
public void ib(Srb input){

W=input;

}
public Srb wR(){

return W;

}
public Stv wi(){

return B;

}
}
}

namespace dyo150f {

internal sealed class SiA {
private static void ApplyFeedLink(SiM context){

SPr items=context.v();

string feed=Stg.P(items);

SPr meta=context.T("_meta");

meta.hb("rss:link",Stg.K()+"?@html");

context.B.a=feed;

}
private string configuration=null;
private string basePath=null;
private SHi store=null;
private SbF resources=null;
private string serialNumber="INVALID_UNDEFINED_SNO";
private int counter=0;
private SHu provider=null;
private vc extension=null;
/// <summary>
/// A null configuration becomes the empty string. resources is created first because store and
/// provider are built on it.
/// </summary>
public SiA(string config,string path){

bool present=!(config==null);
if(!present){

configuration="";

}else{

configuration=config;

}
basePath=path;

resources=new SbF(this);

store=new SHi(resources);

provider=new SMF(basePath,store);
}
public SHu A(){

return provider;

}
public string M(){

return configuration;

}
public SHi K(){

return store;

}
public SbF H(){

return resources;

}
/// <summary>
/// Clears every _input value before copying the parameters. Keys for which Stg.XE returns null are
/// renamed through Scj.QS. String values are added once, each entry of an IEnumerable&lt;string&gt;
/// is added under the name plus "#", and values of other types are ignored. ww runs only after
/// _input is filled.
/// </summary>
public void K(SrM request,System.Collections.Hashtable parameters){

SiM context=((SrA)request).w();

SPr input=context.T("_input");

input.Nq("*");

bool skip=parameters==null;
if(!skip){

foreach(string key in parameters.Keys){

string name=key;

skip=!(Stg.XE(key)==null);
if(!skip){

name=Scj.QS(key);

}

object value=parameters[key];

skip=!(value is string);

if(!skip){

input.JZ(name,(string)value);

}else{

skip=!(value is System.Collections.Generic.IEnumerable<string>);

if(!skip){

System.Collections.Generic.IEnumerable<string>list=(System.Collections.Generic.IEnumerable<string>)value;

foreach(string entry in list){

input.JZ(name+"#",entry);

}

}

}

}}

context.ww();

ApplyFeedLink(context);

}

/// <summary>
/// Same sequence as the parameter overload, except that _input is filled by merging the source's
/// item set through JI.
/// </summary>
public void u(SrM request,Sij source){

SiM context=((SrA)request).w();

SPr input=context.T("_input");

input.Nq("*");

SPr items=((SiY)source).o();input.JI(items,false);

context.ww();

ApplyFeedLink(context);

}

/// <summary>
/// Copies each proxy and logging setting that is present in the configuration onto B, leaving B's
/// existing value in place for a missing key. The context is returned wrapped in an SrA, which the
/// two request overloads above unwrap through w().
/// </summary>
public SrM K(SHO script,Srb output,Srb input){

SiM context=new SiM(this,script,output,input);

SiK session=SML.H();

if(session!=null){

session.U();

}

context.B.O=basePath;

SMn settings=new SMn(configuration);

string value=settings.C("proxy_server");

bool missing=value==null;
if(!missing){

context.B.V=value;

}

value=settings.C("proxy_port");

missing=value==null;
if(!missing){

context.B.m=value;

}

value=settings.C("proxy_user");

missing=value==null;
if(!missing){

context.B.I=value;

}

value=settings.C("proxy_password");

missing=value==null;
if(!missing){

context.B.bja=value;

}

value=settings.C("proxy_ssl");

missing=value==null;
if(!missing){

context.B.D=value;

}

value=settings.C("");

missing=value==null;
if(!missing){

context.B.E=value;

}

value=settings.C("proxy_auto");

missing=value==null;
if(!missing){

context.B.B=value;

}

value=settings.C("logoperation");

missing=value==null;
if(!missing){

context.B.L=value;

}
context.B.bjb=configuration;
context.B.T=serialNumber;
SrM result=new SrA(context);
return result;

}
/// <summary>
/// Can be called more than once, because resources is checked for null before o is called on it.
/// The finalizer calls it and discards any exception.
/// </summary>
public void Y(){

bool skip=resources==null;
if(!skip){

resources.o();

}
resources=null;
store=null;
}
~SiA(){
try{

Y();

}catch{}}
public vc j(){

return extension;

}
public void u(vc value){

extension=value;

}
public static bool e=false;
private static SbO handlerTypes=new SbO();
private static SbO handlerResults=new SbO();
private static SbO pendingResults=new SbO();
/// <summary>
/// Compares the runtime types of the operation and each stored candidate. The last matching index
/// is returned, or -1 when none matches.
/// </summary>
public static int E(wb operation){

int index=-1;

for(int i=0;i<handlerTypes.w();i++){

wb candidate=(wb)handlerTypes.n(i);

bool skip=!(operation.GetType()==candidate.GetType());if(!skip){

index=i;

}

}

return index;

}
/// <summary>
/// Returns null for index -1 and an empty array when the stored entry is null.
/// </summary>
public static Sij[] w(int index){

Sij[]results=null;
bool skip=index==-1;

if(!skip){

results=(Sij[])handlerResults.n(index);

skip=!(results==null);

if(!skip){

results=new Sij[0];

}
}
return results;

}
/// <summary>
/// Writes to pendingResults, not to the handlerResults list that w reads.
/// </summary>
public static void E(Sij result,int index){

pendingResults.o(index,result);

}
public static string B=".NET";
}
}
