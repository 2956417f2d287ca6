/*
 * Registry entry holding a fresh GUID id, the owner's name and detail, the options, a mutable flag
 * and a counter. The owner object is kept only for identity matching.
 */
using System;
namespace dpp230u{
internal class
GlX{
public readonly string o;
public readonly string v;
public readonly string p;
public readonly rW f;
public bool j;
public long U;
private readonly object owner;
public GlX(sr source,rW options):this((object)source,(string)source.W().JJ(),(string)source.bkk.p(),(string)NewId(),options,false,0L){
}

private GlX(object ownerObject,string ownerName,string detail,string id,rW options,bool flag,long  counter){
owner = ownerObject;
o = id;
f = options;
j = flag;
U = counter;
v = ownerName;
p = detail;
}

public object H(){
object result = owner;
return result;
}

/// <summary>
/// Copies the flag and counter values as they are at this moment.
/// </summary>
public GlX n(){
GlX copy = new GlX(owner,v,p,o,f,j,U);
return copy;
}

private static string  NewId(){
string id = System.Guid.NewGuid().ToString();
return id;
}
}}
