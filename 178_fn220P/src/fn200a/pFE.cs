/*
 * Turns a Swagger-style JSON API description into a pFC document by acting as the event handler
 * for a Wj parser. ParseDocument or M starts the parse. l receives each element name and grows
 * currentPath. E receives each value and routes it by comparing currentPath with fixed paths. V
 * commits finished tags, parameters, responses, operations, paths and definitions, then trims the
 * path. The current* and builder fields are state shared by these callbacks, so they depend on
 * being called in document order, and parsed documents are cached per url in a static map shared
 * by all instances.
 */
using System;
using System.Threading;
namespace fn200a
{
internal class pFE : Wv
{
private   pFC document = new pFC();
/// <summary>
/// Segments are joined with "//", or with one extra "/" for names that begin with "/", as in
/// "//json//info//title"; l appends a segment and V removes the last one.
/// </summary>
private   string currentPath = "";
private   string currentName = "";
private   string currentPathKey = "";
private   string currentMethod = "";
private   string currentResponseCode = "";
private   string currentProperty = "";
private   string currentDefinition = "";
private   Wj parser = new Wj();
private   WjL<string, pFB> paths = new WjL<string, pFB>();
private   WjL<string, pFm> responses = new WjL<string, pFm>();
private   WjL<string, pBR> properties = new WjL<string, pBR>();
private   WXW<pkW> parameters = new WXW<pkW>();
private   WXW<string> requiredNames = new WXW<string>();
private   WXW<pFL> schemes = new WXW<pFL>();
private   WXW<string> operationTags = new WXW<string>();
private   WjL<string, pBI> definitions = new WjL<string, pBI>();
private   WXW<pFy> tags = new WXW<pFy>();
/// <summary>
/// Builders for the item being read; V hands each one to its parent when its object closes and
/// replaces it with a fresh instance, so values from one item never leak into the next.
/// </summary>
private   pFB pathItem = new pFB();
private   pFm response = new pFm();
private   pFy tag = new pFy();
private   pkI info = new pkI();
private   pFW operation = new pFW();
private   pFh responseReference = new pFh();
private   pBR parameterProperty = null;
private   System.Exception parseError = null;
private   pBz currentSchema = null;
private   pkW parameter = null;
private   pBI definition = null;
private   string responseType = "";
private   string parameterName = "";
private   pFn bodySchema = new pFn();
private   pkC externalDocs = null;
private   WXW<string> enumValues = null;
        public pFE()
        {
        }
/// <summary>
/// All building happens inside the callbacks while parser.E() runs; afterwards the collected info,
/// schemes, tags, paths and definitions are attached to the document field, which is returned.
/// </summary>
private pFC ParseDocument(string content, string mode)
{
parser.P(this);
parser.r(false);
parser.c(true);
pFC result;
bool isText;
isText = !mode.Equals ( "DATA" );
if (! isText)
{
parser.O(content);}
else
{
parser.Y(content);}
// l and V test names against "[", "{", "]" and "}" and read depth from parser.c(), so these
// options must be set before E().
parser.q("CacheContent=False");
parser.q("TrackNameStackIndexes=True");
parser.q("FireEndElementBeforeStackUpdate=True");
parser.q("FireEventsOnBrackets=True");
parser.E();
// A stored parseError is rethrown after the parse: a kv as it is, anything else wrapped in a new
// kv labelled "Json".
if (parseError != null)
{
if (parseError is kv)throw (kv)parseError;
throw new kv("Json",FO.gM(parseError));}
document.p(info);
document.y(schemes);
document.M(this.tags);
document.h(paths);
document.e(definitions);
result = document;
return result;
}
public pFC um(WLn connection,string url)
{
pFC result = M(connection,url,null);
return result;
}
/// <summary>
/// Double-checked cache: a first lookup, then a second one before the download, both under cacheLock,
/// so only one thread downloads a given address. A non-empty token is sent as a bearer header,
/// otherwise the connection's authorization setting is used.
/// </summary>
public pFC M(WLn connection,string url,string token)
{
pFC result = null;
Object lockObject = null;
WR request;
Wm stream;
bool lockTaken;
if (
(result = FindCached(url)) != null)
{
}
else
{
lockTaken = false;
try
{
// The download runs under cacheLock, so callers for any url, including FindCached, wait until this
// parse finishes.
System.Threading.Monitor.Enter(lockObject = cacheLock,ref lockTaken);
if (
documentCache.ContainsKey(url))
{
// Second check: another thread may have stored this url between FindCached and taking the lock.
return documentCache.FO(url);
}
request = new WR(connection);
if (! FO.Se(token))
{
request.dY("Authorization=Bearer " + token);}
else
{
request.ds(connection.Pm("authorization"));}
request.Wd(url);
stream = new Wm(request);
try
{
// The url is cached only if parsing succeeds; a throw leaves it uncached, and stream.K() runs
// either way.
document=ParseDocument(new Wy().T(stream),"DATA");
documentCache.Hg(url,document);
}
finally
{
stream.K();
}
result = document;
}
finally
{
if (lockTaken)
{
System.Threading.Monitor.Exit(lockObject);
}
}
}
return result;
}
public void P()
{
}
public void s()
{
}
/// <summary>
/// Plain names first update the context keys (path key, method, response code, property,
/// definition) from where currentPath stands, then extend it; an opening bracket adds a segment
/// only when it starts an array item.
/// </summary>
public void l(string name)
{
string arrayName;
int depth;
bool isBracket;
bool opensContainer;
isBracket = name.Equals("") || name.Equals("[") || name.Equals("{");
if (isBracket)
{
opensContainer = name.Equals("[") || name.Equals("{");
if (opensContainer)
{
// The bracketed segment is built from parser.l(depth-1); other code matches such segments as
// //allOf//[0], //allOf//[1] and //parameters//[.
depth = parser.c() - 1;
if (IsArrayItem(depth))
{
arrayName = "["+parser.l(depth-1)+"]";
currentPath = currentPath + "//" + arrayName;}}}
else
{
currentName = name;
// Keys are set before the name is appended, so they reflect the parent level: a name under
// //json//paths becomes the path key, the next level the method, the level under responses the
// status code.
if (currentPath.Equals("//json//paths"))
{
currentPathKey = name;}
else if (currentPath.Equals("//json//paths/" + currentPathKey))
{
currentMethod = name;}
else
{
String pathForResponses = currentPath;
String[] responsesParts = new String[5]; responsesParts[0] = "//json//paths/";responsesParts[1] = currentPathKey;responsesParts[2] = "//";responsesParts[3] = currentMethod;responsesParts[4] = "//responses";
if (pathForResponses.Equals(String.Concat(responsesParts)))
{
currentResponseCode = name;}
else
{
String pathForParameters = currentPath;
String[] parametersParts = new String[5]; parametersParts[0] = "//json//paths/";parametersParts[1] = currentPathKey;parametersParts[2] = "//";parametersParts[3] = currentMethod;parametersParts[4] = "//parameters";
if (pathForParameters.StartsWith(String.Concat(parametersParts)) && currentPath.EndsWith("schema//properties"))
{
currentProperty = name;}
else if (currentPath.Equals("//json//definitions//"+currentDefinition+"//properties") || (currentPath.StartsWith("//json//definitions//"+currentDefinition+"//allOf//[") && currentPath.EndsWith("//properties")))
{
currentProperty = name;}
else if (currentPath.Equals("//json//definitions"))
{
currentDefinition = name;
// A new definition starts as an object-typed pFn; E replaces it with a pkF if its type is "array".
definition = new pFn();
((pFn)definition).w("object");}}}
// Key "/pets" under "//json//paths" gives "//json//paths//pets", which equals "//json//paths/" +
// "/pets" as compared elsewhere; trimming at the last "//" still removes the whole key, even
// "/pets/{id}".
if (name.StartsWith("/"))
{
currentPath = currentPath + "/" + name;}
else
{
currentPath = currentPath + "//" + name;}
// Each definition property starts with a pFh placeholder; a later type value in E replaces it,
// while a $ref fills it in place.
if (currentPath.Equals("//json//definitions//"+currentDefinition+"//properties//"+currentProperty) || (currentPath.StartsWith("//json//definitions//"+currentDefinition+"//allOf//[") && currentPath.EndsWith("//properties//"+currentProperty)))
{
currentSchema = new pFh();}}
}
/// <summary>
/// The first matching currentPath test wins, so order matters where tests overlap: the parameters
/// "name" branch must come before the general parameters branch.
/// </summary>
public void E(string text)
{
string value = FO.uc(text,true);
string definitionPath = "//json//definitions//" + currentDefinition;
string extendedPath = definitionPath + "//allOf//[1]";
string operationPath = "//json//paths/" + currentPathKey + "//" + currentMethod;
string responsePath = operationPath + "//responses//" + currentResponseCode;
string propertyPath = "//properties//" + currentProperty;
pFh reference;
if (currentPath.Equals("//json//swagger"))
{
document.B(FO.uc(value,true));}
else if (currentPath.Equals("//json//host"))
{
document.U(FO.uc(value,true));}
else if (currentPath.Equals("//json//basePath"))
{
document.L(FO.uc(value,true));}
else if (currentPath.Equals("//json//schemes"))
{
schemes.Add(pFL.v(value));}
else if (currentPath.Equals("//json//info//version"))
{
info.G(value);}
else if (currentPath.Equals("//json//info//title"))
{
info.C(value);}
else if (currentPath.Equals("//json//info//description"))
{
info.y(value);}
else if (currentPath.Equals("//json//info//termsofService"))
{
info.T(value);}
else if (currentPath.StartsWith("//json//tags"))
{
if (currentPath.IndexOf("externalDocs") > 0)
{
// One pkC is created on a tag's first externalDocs value and attached at once; later values fill
// the same object until V resets it when the tag closes.
if (externalDocs == null)
{
externalDocs = new pkC();
tag.v(externalDocs);}
if (currentName.Equals("description"))
{
externalDocs.Yu(value);}
else if (currentName.Equals("url"))
{
externalDocs.Yt(value);}}
else
{
if (currentName.Equals("name"))
{
tag.T(value);}
else if (currentName.Equals("description"))
{
tag.K(value);}}}
else if (currentPath.Equals(operationPath + "//tags"))
{
this.operationTags.Add(value);}
else if (currentPath.Equals(operationPath + "//operationId"))
{
this.operation.o(value);}
else if (currentPath.Equals(operationPath + "//description"))
{
this.operation.h(value);}
else if (currentPath.Equals(responsePath + "//description"))
{
response.Yu(value);}
else if (currentPath.Equals(responsePath + "//schema//$ref"))
{
responseReference.Yt(value);}
else if (currentPath.Equals(responsePath + "//schema//type"))
{
// In V, a non-empty responseType makes the response keep this schema instead of responseReference;
// unknown type names fall back to pFQ, as "string" does.
responseType = value;
if (responseType.Equals("boolean"))
{
currentSchema = new pka();}
else if (responseType.Equals("array"))
{
currentSchema = new pkS();}
else if (responseType.Equals("integer"))
{
currentSchema = new pkt();}
else if (responseType.Equals("string"))
{
currentSchema = new pFQ();}
else if (responseType.Equals("date"))
{
currentSchema = new pkL();}
else if (responseType.Equals("date-time"))
{
currentSchema = new pkd();}
else
{
currentSchema = new pFQ();}
currentSchema.B(value);}
else if (currentPath.Equals(responsePath + "//schema//additionalProperties//type"))
{
currentSchema.B(value);}
else if (currentPath.Equals(responsePath + "//schema//additionalProperties//format"))
{
currentSchema.J(value);}
else if (currentPath.StartsWith(responsePath + "//schema//properties") && currentPath.EndsWith("$ref"))
{
responseReference.Yt(value);}
else if (currentPath.Equals(responsePath + "//schema//description"))
{
currentSchema.Ox(value);}
else if (currentPath.Equals(responsePath + "//schema//items//$ref"))
{
reference = new pFh();
reference.Yt(value);
((pkS)currentSchema).K(reference);}
else if (currentPath.StartsWith(operationPath + "//parameters") && currentName.Equals("name"))
{
// A name seen before "in" waits in parameterName (and is set on any existing parameter) until "in"
// creates the right kind; a name seen after "in" is set directly.
parameterName = value;
if (parameter != null)
{
parameter.Ob(parameterName);}}
else if (currentPath.StartsWith(operationPath + "//parameters"))
{
if (currentName.Equals("in"))
{
// "in" picks the object: path gives pFk, body pkh, formData pku, anything else pFF.
if (value.Equals("path"))
{
parameter = new pFk();}
else if (value.Equals("body"))
{
parameter = new pkh();}
else if (value.Equals("formData"))
{
parameter = new pku();}
else
{
parameter = new pFF();}
parameter.Ob(parameterName);
parameterName = "";}
if (parameter is pFk)
{
if (currentName.Equals("type"))
{
((pFk)parameter).OE(value);}
else if (currentName.Equals("required"))
{
parameter.OP(FO.mb(value,false));}
else if (currentName.Equals("description"))
{
parameter.Os(value);}}
else if (parameter is pFF)
{
// Skipping //items//type keeps an array parameter's item type from overwriting its own type.
if (currentName.Equals("type") && !currentPath.EndsWith("//items//type"))
{
((pFF)parameter).OE(value);}
else if (currentName.Equals("required"))
{
parameter.OP(FO.mb(value,false));}
else if (currentName.Equals("description"))
{
parameter.Os(value);}}
else if (parameter is pkh)
{
if (currentName.Equals("description"))
{
parameter.Os(value);}
else if (currentName.Equals("required") && !currentPath.EndsWith("schema//required"))
{
parameter.OP(FO.mb(value,false));}
else if (currentPath.EndsWith("schema//required"))
{
requiredNames.Add(value);}
else if (currentPath.EndsWith("schema//type"))
{
bodySchema.w(value);}
else if (currentPath.EndsWith("schema//$ref"))
{
bodySchema.rq(value);}
else if (currentPath.EndsWith("schema" + propertyPath + "//$ref"))
{
reference = new pFh();
reference.Yt(value);
this.parameterProperty = reference;}
else if (currentPath.EndsWith("schema" + propertyPath + "//type"))
{
pFQ textProperty = new pFQ();
textProperty.B(value);
this.parameterProperty = textProperty;}}}
else if (currentPath.Equals(definitionPath + "//type") || currentPath.Equals(extendedPath + "//type"))
{
if (value.Equals("array"))
{
definition = new pkF();
((pkF)definition).T(value);}}
else if (currentPath.Equals(definitionPath + "//description") || currentPath.Equals(extendedPath + "//description"))
{
if (definition is pkF)
{
((pkF)definition).M(value);}
else if (definition is pFn)
{
((pFn)definition).M(value);}}
else if (currentPath.Equals(definitionPath + "//required") || currentPath.Equals(extendedPath + "//required"))
{
requiredNames.Add(value);}
else if (currentPath.Equals(definitionPath + "//$ref") || currentPath.Equals(definitionPath + "//allOf//[0]//$ref"))
{
definition.rq(value);}
else if (currentPath.Equals(definitionPath + propertyPath + "//$ref") || currentPath.Equals(extendedPath + propertyPath + "//$ref"))
{
if (currentSchema is pFj)
{
((pFj)currentSchema).e(value);}
else if (currentSchema is pFh)
{
((pFh)currentSchema).Yt(value);}}
else if (currentPath.Equals(definitionPath + propertyPath + "//type") || currentPath.Equals(extendedPath + propertyPath + "//type"))
{
// A "null" type is ignored and leaves currentSchema as it was.
if (FO.mj(value, "null"))
{
return;}
// Constructors taking currentSchema.Ym() receive the value from the schema being replaced, usually
// the pFh placeholder; unlisted type names keep the current schema but still pass the value to B.
if (value.Equals("string"))
{
currentSchema = new pFQ(currentSchema.Ym());}
else if (value.Equals("integer"))
{
currentSchema = new pkv(currentSchema.Ym());}
else if (value.Equals("array"))
{
currentSchema = new pkS();}
else if (value.Equals("number"))
{
currentSchema = new pkX(currentSchema.Ym());}
else if (value.Equals("boolean"))
{
currentSchema = new pka();}
else if (value.Equals("float"))
{
currentSchema = new pkg();}
else if (value.Equals("date"))
{
currentSchema = new pkL(currentSchema.Ym());}
else if (value.Equals("datetime"))
{
currentSchema = new pkd(currentSchema.Ym());}
else if (value.Equals("object"))
{
currentSchema = new pFj();}
currentSchema.B(value);}
else if (currentPath.Equals(definitionPath + propertyPath + "//description") || currentPath.Equals(extendedPath + propertyPath + "//description"))
{
currentSchema.Ox(value);}
else if (currentPath.Equals(definitionPath + propertyPath + "//format") || currentPath.Equals(extendedPath + propertyPath + "//format"))
{
currentSchema.J(value);}
else if (currentPath.Equals(definitionPath + propertyPath + "//enum") || currentPath.Equals(extendedPath + propertyPath + "//enum"))
{
// enumValues grows over the whole property and is handed again to a pFQ on each value; V clears it
// when the property closes.
if (this.enumValues == null)
{
this.enumValues = new WXW<string>();}
this.enumValues.Add(value);
if (currentSchema is pFQ)
{
((pFQ)currentSchema).p(this.enumValues);}}
else if (currentPath.Equals(definitionPath + propertyPath + "//items//type") || currentPath.Equals(extendedPath + propertyPath + "//items//type"))
{
currentSchema.J(value);}
else if (currentPath.Equals(definitionPath + propertyPath + "//items//$ref") || currentPath.Equals(extendedPath + propertyPath + "//items//$ref"))
{
// The cast needs an earlier "array" type value to have made currentSchema a pkS; otherwise it
// throws InvalidCastException.
currentSchema.J("object");
reference = new pFh();
reference.Yt(value);
((pkS)currentSchema).K(reference);}
else if (currentPath.Equals(definitionPath + "//items//$ref") || currentPath.Equals(extendedPath + "//items//$ref"))
{
reference = new pFh();
reference.Yt(value);
((pkF)definition).I(reference);}
}
/// <summary>
/// While currentPath still names the closing element, the builder for that level is committed to
/// its parent; only then is the element's segment removed.
/// </summary>
public void V(string name)
{
int depth;
if (name.Equals(""))
{
return;}
bool closesObject = name.Equals("}");
string operationPath = "//json//paths/" + currentPathKey + "//" + currentMethod;
string responsePath = operationPath + "//responses//" + currentResponseCode;
// The externalDocs test keeps the inner object's closing brace from committing the tag early.
if (currentPath.StartsWith("//json//tags") && !currentPath.EndsWith("externalDocs") && closesObject)
{
this.tags.Add(tag);
tag = new pFy();
externalDocs = null;}
else if (currentPath.StartsWith(operationPath + "//parameters") && currentPath.EndsWith("schema//properties//" + currentProperty) && closesObject)
{
properties.Hg(currentProperty, this.parameterProperty);
currentProperty = "";
this.parameterProperty = new pFh();}
else if (currentPath.StartsWith(operationPath + "//parameters") && currentPath.EndsWith("schema") && closesObject)
{
bodySchema.L(requiredNames);
bodySchema.p(properties);
requiredNames = new WXW<string>();
properties = new WjL<string, pBR>();}
else if (currentPath.StartsWith(operationPath + "//parameters//[") && currentPath.EndsWith("]") && closesObject)
{
if (parameter is pkh)
{
((pkh)parameter).h(bodySchema);
bodySchema = new pFn();}
parameters.Add(parameter);
parameter = new pFk();}
else if (currentPath.Equals(responsePath) && closesObject)
{
// Schema {"$ref": "#/definitions/Pet"} leaves responseType empty, so responseReference is used;
// schema {"type": "array"} uses the pkS built in E.
response.Yt(responseType.Equals("") ? responseReference : currentSchema);
responses.Hg(currentResponseCode, response);
responseType = "";
response = new pFm();
responseReference = new pFh();
currentSchema = null;}
else if (currentPath.Equals(operationPath) && closesObject)
{
this.operation.M(this.operationTags);
this.operation.e(responses);
this.operation.w(parameters);
this.operation.Q(currentMethod);
// Methods other than get, post, put, delete and patch are not attached to pathItem, but their
// collections are still reset.
if (currentMethod.Equals("get"))
{
pathItem.J(this.operation);}
else if (currentMethod.Equals("post"))
{
pathItem.L(this.operation);}
else if (currentMethod.Equals("put"))
{
pathItem.p(this.operation);}
else if (currentMethod.Equals("delete"))
{
pathItem.T(this.operation);}
else if (currentMethod.Equals("patch"))
{
pathItem.R(this.operation);}
this.operationTags = new WXW<string>();
responses = new WjL<string, pFm>();
parameters = new WXW<pkW>();
this.operation = new pFW();}
else if (currentPath.Equals("//json//paths/" + currentPathKey) && closesObject)
{
paths.Hg(currentPathKey, pathItem);
pathItem = new pFB();}
else if ((currentPath.Equals("//json//definitions//" + currentDefinition + "//properties//" + currentProperty) || (currentPath.StartsWith("//json//definitions//" + currentDefinition + "//allOf//[") && currentPath.EndsWith("//properties//" + currentProperty))) && currentSchema != null && closesObject)
{
// A pFh placeholder whose G() is null is not stored; enumValues and currentSchema are cleared
// either way.
if (!(currentSchema is pFh && ((pFh)currentSchema).G() == null))
{
properties.Hg(currentProperty, currentSchema);}
currentProperty = "";
this.enumValues = null;
currentSchema = null;}
else if (currentPath.Equals("//json//definitions//" + currentDefinition) && closesObject)
{
// Only a pFn receives required names and properties; a pkF is stored without them, and both
// collections are renewed.
if (definition is pFn)
{
((pFn)definition).L(requiredNames);
((pFn)definition).p(properties);}
definitions.Hg(currentDefinition, definition);
requiredNames = new WXW<string>();
properties = new WjL<string, pBR>();
definition = null;}
// A closing "]" or "}" removes a segment only when it ends an array item, matching what l added;
// other ends remove the last named segment.
if (currentPath.Length > 0 && currentPath.LastIndexOf("//") > -1)
{
if (name.Equals("]") || closesObject)
{
depth = parser.c() - 1;
if (IsArrayItem(depth))
{
currentPath = WXu.X(currentPath, 0, currentPath.LastIndexOf("//"));}}
else
{
currentPath = WXu.X(currentPath, 0, currentPath.LastIndexOf("//"));}}
}
public void l(int index, string name)
{
}
public void k(string text)
{
}
public void q(string text)
{
}
/// <summary>
/// Depth 0 or below has no enclosing entry and gives false.
/// </summary>
private bool IsArrayItem(int depth)
{
bool result;
if (depth < 1)
{
result = false;}
else
{
result = parser.j(depth - 1).Equals("[");}
return result;
}
/// <summary>
/// Static, so one cache serves every pFE instance; reads and writes go through cacheLock.
/// </summary>
private static WjL<string, pFC> documentCache = new WjL<string, pFC>();
private static object cacheLock = new object();
private static pFC FindCached(string url)
{
lock (cacheLock)
{
return documentCache.ContainsKey(url) ? documentCache.FO(url) : null;
}
}
}
}
