/*
 * Models one node of a parsed schema, which can be a segment, a group or an element definition. It
 * holds the node's names, occurrence limits, field sizing, repeat count and an optional ordered
 * list of child nodes. The accessors are plain; the naming methods choose which of the three names
 * to show, with a different preference for display, labels and text.
 */
using System;
using System.ComponentModel;
using Exception = System.Exception;
namespace Archiving{
	internal sealed class SchemaElement2:ClaimBase{
private string name;

private string referencedName;
private string sourceName;
private string typeCode;
private ObjectList childElements;

private string pathName;
private int minOccurs=1;

/// <summary>
/// -1 when the schema gave "unbounded", as set by SchemaFileParser; both limits default to exactly
/// one occurrence.
/// </summary>
private int maxOccurs=1;

private int lowerBound=0;

private int digitCount=1;

private int repeatCount=1;
public string GetName(){
string v=this.name;
return v;
}

public void SetName(string j){
this.name=j;
}

public string GetReferencedName(){
string v=this.referencedName;
return v;
}

public void SetReferencedName(string j){
this.referencedName=j;
}

public string GetSourceName(){
string v=this.sourceName;
return v;
}

public void SetSourceName(string j){
this.sourceName=j;
}

public int GetMinOccurs(){
int v=this.minOccurs;
return v;
}

public void SetMinOccurs(int j){
this.minOccurs=j;
}

public int GetMaxOccurs(){
int v=this.maxOccurs;
return v;
}

public void SetMaxOccurs(int j){
this.maxOccurs=j;
}

public int GetLowerBound(){
int v=this.lowerBound;
return v;
}

public void SetLowerBound(int j){
this.lowerBound=j;
}

public int GetDigitCount(){
int v=this.digitCount;
return v;
}

public void SetDigitCount(int j){
this.digitCount=j;
}

public string GetTypeCode(){
string v=this.typeCode;
return v;
}

public void SetTypeCode(string j){
this.typeCode=j;
}

public int GetRepeatCount(){
int v=this.repeatCount;
return v;
}

public void SetRepeatCount(int j){
this.repeatCount=j;
}

/// <summary>
/// Returns null until the first child is added; HasChildren covers both the null case and the empty
/// case.
/// </summary>
public ObjectList GetChildElements(){
ObjectList v=this.childElements;
return v;
}

public string GetPathName(){
string v=this.pathName;
return v;
}

public void SetPathName(string j){
this.pathName=j;
}
public void AddChildElement(SchemaElement2 i44){
if(childElements == null){
this.childElements=new ObjectList();
}

childElements.Add(i44);
}

public bool HasChildren(){
bool v=(this.childElements != null &&this.childElements.Count>0);
return v;
}

public string GetDisplayName(){
string v;
// A node with children takes its display name from its first child, recursively, so a group whose
// first segment is named "ST" displays as "ST".
if(HasChildren()){
v=((SchemaElement2)childElements[0]).GetDisplayName();
}else if(GetName() != null){
v=GetName();
}else{
v=GetReferencedName();
}
return v;
}

public string GetLabel(){
string v;
// Labels prefer the source name, then the referenced name, then the own name; ToString instead
// prefers the referenced name and tests with ByteConverter.wM rather than for null.
if(GetSourceName() != null){
v=GetSourceName();
}else if(GetReferencedName() != null){
v=GetReferencedName();
}else{
v=GetName();
}
return v;
}

public override string ToString(){
string v;
if(!(ByteConverter.wM(GetReferencedName()))){
v=GetReferencedName();
}else if(!(ByteConverter.wM(GetName()))){
v=GetName();
}else{
v= base.ToString();
}
return v;
}
	}
	

}
