/*
 * Holds one field's display and behaviour attributes, with getters mirroring the public fields and
 * a string map for extra metadata. As an IComparer, it orders pinned fields before unpinned ones
 * and otherwise orders by lower-cased name.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ProviderMetadata
{
internal class FieldDescriptor : System.Collections.IComparer
{
public string GetId(){
string result = Id;
return result;
}
/// <summary>
/// Starts as an empty map, so GetMetadata returns a usable map until something replaces it.
/// </summary>
private ElementMap metadata = new ElementMap();
public string Label = "";
public string Description = "";
public string Category = "";
public string Name = "";
public bool IsPinned = false;
public bool IsRequired = false;
public bool IsReadOnly = false;
public bool IsNullable = false;
public bool IsSearchable = false;
/// <summary>
/// A field is treated as "string" unless a caller changes this.
/// </summary>
public string DataType = "string";
public string Format = "";
public bool IsSortable = false;
public string Unit = "";
public string DefaultValue = "";
public string Alias = "";
/// <summary>
/// -1 is the value a descriptor keeps until an order is assigned.
/// </summary>
public int Order = -1;
public string Id = "";
public string Group = "";
public string Tag = "";
public string Precision = "";
public bool IsPinnedValue(){
bool result = IsPinned;
return result;
}
public bool GetIsRequired(){
bool result = IsRequired;
return result;
}
public bool GetIsReadOnly(){
bool result = this.IsReadOnly;
return result;
}
public string GetGroup(){
string result = Group;
return result;
}
public bool GetIsNullable(){
bool result = IsNullable;
return result;
}
public string GetName(){
string result = Name;
return result;
}
public string GetLabel(){
string result = Label;
return result;
}
public void SetLabel(string label){
Label = label;
}
public string GetDescription() {
string result = this.Description;
return result;
}
public void SetDescription(string description) {
this.Description = description;
}
public string GetCategory() {
string result = this.Category;
return result;
}
public void SetCategory(string category) {
Category = category;
}
public string GetDataType() {
string result = this.DataType;
return result;
}
public string GetFormat() {
string result = Format;
return result;
}
public bool GetIsSortable() {
bool result = IsSortable;
return result;
}
public string GetUnit() {
string result = Unit;
return result;
}
public string GetDefaultValue() {
string result = DefaultValue;
return result;
}
public string GetAlias() {
string result = Alias;
return result;
}
public int GetOrder() {
int result = Order;
return result;
}
public bool GetIsSearchable() {
bool result = IsSearchable;
return result;
}
public string GetTag() {
string result = Tag;
return result;
}
public string GetPrecision() {
string result = this.Precision;
return result;
}
public ElementMap GetMetadata() {
ElementMap result = this.metadata;
return result;
}
/// <summary>
/// Recreates the map if it is null, then stores the pair.
/// </summary>
public void SetMetadata(string key,string value){
if (metadata == null) {
metadata = new ElementMap();
}
metadata.V (key, value);
}
/// <summary>
/// Only these four values are set; every other attribute keeps its field default.
/// </summary>
public FieldDescriptor(string name,string category,string label,string description)
{
Name = name;
Description = description;
Label = label;
Category = category;
}
/// <summary>
/// Returns 0 when either argument is null or not a FieldDescriptor, so such items compare equal to
/// everything. A pinned left item against an unpinned right item gives -1, and the reverse gives 1.
/// When both or neither are pinned, the lower-cased names decide through StringHelper.WC.
/// </summary>
public int Compare(object first,object second)
{

int result;

if(!(first == null || second == null || !(first is FieldDescriptor) || !(second is FieldDescriptor))) {
FieldDescriptor left = (FieldDescriptor) first;
FieldDescriptor right = (FieldDescriptor) second;
if (left.IsPinned && !right.IsPinned) {
result = -1;
}
else if (!left.IsPinned && right.IsPinned) {
result = 1;
}
else
{
string leftName = left.GetName().ToLower();
string rightName = right.GetName().ToLower();
result = StringHelper.WC(leftName, rightName);
}

}

else

result = 0;


return result;
}
}
}
