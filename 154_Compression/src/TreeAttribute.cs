/*
 * Holds one XML attribute as four strings: name, namespace URI, prefix and value. Equality follows
 * two rules. Compared with a string, it matches by qualified name. Compared with another
 * TreeAttribute, it matches by namespace URI plus name. GetHashCode follows the second rule.
 * ToString renders prefix:name=value, choosing a quote that does not occur in the value.
 */
using System;
namespace Compression {
internal sealed class TreeAttribute
: AmqpEndpoint
{
internal string name;
internal string namespaceUri;
internal string prefix;
internal string value;
/// <summary>
/// <para>Constructor.</para>
/// </summary>
public TreeAttribute(string attributeName, string attributeNamespaceUri, string attributePrefix, string attributeValue) : base() {
name = attributeName;
namespaceUri = attributeNamespaceUri;
prefix = attributePrefix;
value = attributeValue;
}
/// <summary>
/// <para>Constructor.</para>
/// </summary>
public TreeAttribute() : base() {
// Empty strings rather than nulls, so Matches, Equals and ToString can call members on every
// field.
name = "";
namespaceUri = "";
prefix = "";
value = "";
}
/// <summary>
/// <para>Gets the name of attribute.</para>
/// </summary>
public string GetName() {
string result=name;
return result;
}
/// <summary>
/// <para>Gets the namespace URI of attribute.</para>
/// </summary>
public string GetNamespaceUri() {
string result=namespaceUri;
return result;
}
/// <summary>
/// <para>Sets the namespace URI of attribute.</para>
/// </summary>
public void SetNamespaceUri(string uri) {
namespaceUri = uri;
}
/// <summary>
/// <para>Gets the prefix of attribute.</para>
/// </summary>
public string GetPrefix() {
string result=prefix;
return result;
}
/// <summary>
/// <para>Gets the value of attribute.</para>
/// </summary>
public string GetValue() {
string result=value;
return result;
}
/// <summary>
/// <para>Determines if the given name matches the attribute name.</para>
/// </summary>
public bool Matches(string qualifiedName) {
bool result;
// A colon after the first character means the caller gave a prefixed name. For example, "x:id"
// matches only prefix "x" with name "id". A plain "id" is compared with the name alone, whatever
// the prefix is.
bool flag=qualifiedName.IndexOf(":", System.StringComparison.Ordinal) <= 0;
if(!flag){
result = qualifiedName.Equals(prefix + ":" + name);
}else{
result = qualifiedName.Equals(name);
}
return result;
}
public override bool Equals(object other) {
TreeAttribute attribute;
bool result;
// A string argument is checked first and handled by Matches, so Equals("id") can be true.
bool flag=!(other is string);
if(!flag){
result = Matches((string)other);
}else{
flag=!(other is TreeAttribute);
if(!flag){
attribute = (TreeAttribute)other;
// Prefix and value are ignored, so two attributes differing only in those are equal.
result = namespaceUri.Equals(attribute.namespaceUri) && name.Equals(attribute.name);
}else{
result = base.Equals(other);
}
}
return result;
}
public override int GetHashCode() {
// Uses the same two fields as the TreeAttribute branch of Equals, treating null as 0, so equal
// attributes hash alike.
int result=(namespaceUri == null ? 0 : namespaceUri.GetHashCode()) * 31 + (name == null ? 0 : name.GetHashCode());
return result;
}
/// <summary>
/// <para>Converts the attribute to a string.</para>
/// </summary>
public override string ToString() {
ModeListBuilder builder=new ModeListBuilder();
char quote;
string result;
bool flag=prefix.Length <= 0;
if(!flag){
builder.qpR(prefix + ":");
}
// For example, a value of say "hi" contains a double quote, so the output becomes name='say "hi"'.
// Otherwise double quotes are used.
quote = value.IndexOf("\"", System.StringComparison.Ordinal) >= 0 ? '\'' : '"';
object[] parts=new object[5];
parts[0] = name;
parts[1] = "=";
parts[2] = quote;
parts[3] = value;
parts[4] = quote;
builder.qpR(string.Concat(parts));
result = builder.j();
return result;
}
public override object Clone() {
// A shallow copy, but all fields are immutable strings, so the copy and the original change
// independently.
object result=MemberwiseClone();
return result;
}
}
}
