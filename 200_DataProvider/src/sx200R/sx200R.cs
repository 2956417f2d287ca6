using System;

namespace sx200R {
internal sealed class ByteArrayOutputStream	{

private byte[] buffer; // grows dynamically

private int count; // write index.

private int resetSize = - 1;

// ctor
internal ByteArrayOutputStream()	{
buffer = new byte[256];
resetSize = - 1;

}

internal void Reset() {
	count = 0;

	bool keepBuffer = resetSize == - 1 || buffer.Length == resetSize;
	if (!keepBuffer) {
		buffer = new byte[resetSize];
	}

}

internal ByteArrayOutputStream Write(byte[] data) {
return Write(data, 0, data .Length);
}

internal ByteArrayOutputStream Write(byte[] data, int start, int end) {

if (data != null)  {
	int length = end - start;
	EnsureCapacity(length);
	FIZ.N(data, start, buffer, count, length);
	count += length;
}

return this;
}//Append bytes

internal ByteArrayOutputStream WriteInt(int value) {
return this.Write(Fhy.Y(value)) ;
}

private bool forceCollect = false;



private string encodingName = Fhy.N().WebName;

private void EnsureCapacity(int extra) {

int required = count + extra;

if (buffer.Length < required) {
	byte[] grown = new byte[required + (int)((uint)required >> 2)];
	FIZ.N(buffer, 0, grown, 0, count);
	buffer = grown;

	if (forceCollect) {
		System.GC.Collect();
	}

}

}//requireInternalCapacity

internal byte[] ToArray() {
byte[] result = new byte[count];
FIZ.N(buffer, 0, result, 0, count);
return result;
}

internal int Size() {
return count;
}

public string GetString() {
return Fhy.a(buffer, 0, count);
}


}//ByteArrayOutputStream
}
namespace sx200R {
using System;

internal sealed class XmlAttribute : FhT {

// Namespace attribute
internal string localName; // attribute name without namespace
internal string qualifiedName; // attribute name with namespace
internal string prefix; // prefix
internal string value; // attribute value
//========================================

public XmlAttribute(string localName, string qualifiedName, string prefix, string value){

this.localName = localName;
this.qualifiedName = qualifiedName;
this.prefix = prefix;
this.value = value;
}

public XmlAttribute() {
	localName = "";
	qualifiedName = "";
	prefix = "";
	value = "";
}

public string GetLocalName() {
string oo = localName; return oo;
}

public string GetPrefix() {
string oo = prefix; return oo;
}

public string GetValue() {
string oo = value; return oo;
}



public bool MatchesName(string name) {

bool oo;
if (name.IndexOf(':') > 0) {
	oo = name.Equals(prefix + ":" + localName) ;
} else {
	oo = name.Equals(localName) ;
}
return oo;

}

public override bool Equals(object obj) {

XmlAttribute other;
bool oo;
if (obj is string) {

	oo = MatchesName((string) obj);

} else if (obj is XmlAttribute) {

	other = (XmlAttribute)obj;
	oo = qualifiedName.Equals(other.qualifiedName) && localName.Equals(other.localName) ;

} else {

	// Be safe.
	oo = base.Equals(obj) ;
}

return oo;
}//equals

public override int GetHashCode() {

int oo = (qualifiedName == null ? 0 : qualifiedName.GetHashCode()) * 31 + (localName == null ? 0 : localName.GetHashCode());

return oo;
}

public override string ToString() {

Fvy buffer = new Fvy();


if (prefix.Length > 0) {
	buffer.Co(prefix + ":");
}


char quote = (value.IndexOf('\"') >= 0) ? '\'' : '\"';

buffer.Co(localName + "=" + quote + value + quote);
string oo = buffer.ToString();

return oo;

}// toString()

public override object Clone() {
object oo = this.MemberwiseClone();
return oo;
}

}//XmlAttribute
}
namespace sx200R {
using System;


internal sealed class XmlElement : FhT {

// ============ Basic structure of a document

private	XmlElement parent = null; // root node has null parent
private XmlElement previousSibling = null; // null if this is the first node
private	XmlElement nextSibling = null; // null if this is the last node
private XmlElement firstChild = null; // null if the current node has no child node
private XmlElement lastChild = null; // null if the current node has no child node

// namespace declarations of this element
internal FvF namespaces;
// attributes of this element
internal FvF attributes;

internal FvF childList = null; // list of child nodes. For use by getElementsByTagName() method
internal int nodeNumber;
internal int nodeLength;

internal int valuePosition;
internal int valueLength;

// Tree node order.
internal int treeOrder;

private int childCount = 0; // number of child nodes of the current node

private bool ownsName;
private FCu name;

// nodes listed as removed; these are not added again
internal FvF removedNodes = new FvF();
//========================================

internal Fvy text = new Fvy(16);  // text value of the node



public bool IsChild(XmlElement node) {
	XmlElement child = firstChild;
	while (child != null) {
		if (node == child) {
			return true;
		}
		child = child.nextSibling;
	}
	return false;
}//isChild

internal object userData = null;
internal FCJ packageInfo = null;

public XmlElement() {
namespaces = new FvF();
attributes = new FvF();
name = new FCu();
ownsName = true;
}

public XmlElement(XmlElement parent, string nameF, string nameL, string nameQ, string nameU, FvF attributes, FvF namespaces, int nodeNumber, int valuePosition, FCJ packageInfo, int treeOrder) {

this.parent = parent;
name = new FCu(nameQ, nameU, nameF, nameL);

ownsName = true;

this.attributes = attributes;
this.namespaces = namespaces;

this.nodeNumber = nodeNumber;

// Element value position.
this.valuePosition = valuePosition;

// Package info
this.packageInfo = packageInfo;

// Tree node order.
this.treeOrder = treeOrder;

}//constructor


// Uses the given name object instead of creating a new one
internal XmlElement(XmlElement parent, FCu name, FvF attributes, FvF namespaces, int nodeNumber, int valuePosition, FCJ packageInfo, int treeOrder) {

this.parent = parent;
this.name = name;
ownsName = false;

this.attributes = attributes;
this.namespaces = namespaces;

this.nodeNumber = nodeNumber;
this.valuePosition = valuePosition;

this.treeOrder = treeOrder;

// Package info
this.packageInfo = packageInfo;

}//constructor

public string GetName() {
string oo = name.k;
return oo;
}

public string GetLocalName() {
string oo = name.F;
return oo;
}

public string GetPrefix() {
string oo = name.Q;
return oo;
}

public string GetNamespaceUri() {
string oo = name.B;
return oo;
}

public string GetPath() {

string parentPath = "";
if (parent != null) {
	parentPath = parent.GetPath();
}

string oo = parentPath + "/" + GetName();
return oo;
}

public XmlElement GetParent() {
XmlElement oo = parent;
return oo;
}

public void SetParent(XmlElement node) {
parent = node;
}

public int GetChildCount() {
int oo = childCount;
return oo;
}//nChilds()

public FvF GetChildNodes() {

if (childList == null) {

	childList = new FvF(childCount);

	XmlElement child = firstChild;
	while (child != null) {
		childList.Add(child);
		child = child.nextSibling;
	}

}
// the list is rebuilt after each change of the tree
	FvF oo = childList;
	return oo;

}//childNodes()

public string ResolveNamespaceUri(string prefix) {

int index = 0;
while (index < namespaces.X()) {

	XmlNamespace ns = (XmlNamespace)namespaces.L(index);
	// prefix can be absent
	if (ns.GetPrefix().Equals(prefix) || ns.GetUri().Equals(prefix)) {
		string oo = ns.GetUri();
		return oo;
	}
	index++;
}

// Go up the tree (single step) and ask the parent
string ret = parent != null ? parent.ResolveNamespaceUri(prefix) : "";
string oo2 = ret;
return oo2;

}//getNSuri


public XmlElement SelectPath(Fvd path, bool matchSelf) {

XmlElement found = null;

string step = path.a();

int pos, end;
string condition, uri, attrName, attrValue;

char quote;
string offsetText;

if (step.Equals(".")) {

	// do nothing
	found = this;

} else if (step.Equals("..")) {

	found = parent;

} else {

pos = 0;
end = 0;
condition = "";

// check node[postion] and node[@attribute]
if ((pos = step.IndexOf('[')) > - 1) {

	// exclude ']'
	end = step.IndexOf(']', pos);
	// exclude '['
	condition = Fvh.P(step, pos + 1, end).Trim();

	step = Fvh.P(step, 0, pos).Trim();
}

// check abbrevated prefix
if ((pos = step.IndexOf(':')) != - 1) {

	uri = ResolveNamespaceUri(Fvh.P(step, 0, pos).Trim());
	if (uri.Length == 0) {
		// we can't resolve the namespace prefix so we return null
		return null;
	}
	if (!(uri.EndsWith("/"))) {
		uri += "/";
	}
	step = uri + Fvh.L(step, pos + 1).Trim();
}

if ((step.Length > 0) && matchSelf && !MatchesName(step)) {
	return null;
}

// Attributes are not searched for index positions (w3c standard)
if (condition.Length > 0 && firstChild != null) {
	if (IsNumber(condition)) {

	int index = ParseNumber(condition);
	if (index < 1 || index > childCount) {
		// we assume that index is out of bounds)
		return null;
	}

	if (!matchSelf) {

		found = firstChild;
		while (found != null) {
			if (found.MatchesName(step)) {
				index--;
			}

			if (index == 0) {
				break;
			}

			found = found.nextSibling;
		}
	} else {

		if (index != 1) {
			return null;
		}//index must be 1 for empty xpath

	}//else

	} else if (condition.StartsWith("@")) {

		attrName = "";
		attrValue = "";

		if ((pos = condition.IndexOf('=', 1)) > 1) {
			attrName = Fvh.P(condition, 1, pos).Trim();

			// Rip the quotes away
			pos++;
			end = condition.Length - 1;

			quote = condition[end];
			if (quote == '\"' || quote == '\'') {
				while (pos < end && condition[pos] == quote) {
					pos++;
				}
			}
			quote = condition[end];
			if (quote == '\"' || quote == '\'') {
				while (end >= pos && condition[end] == quote) {
					end--;
				}
			}

			attrValue = Fvh.P(condition, pos, end + 1).Trim();
		} else {
			attrName = Fvh.L(condition, 1).Trim();
		}

		if (!matchSelf) {
			found = firstChild;
			while (found != null) {
				if (found.MatchesName(step) && found.HasAttribute(attrName, attrValue)) {
					break;
				}
				found = found.nextSibling;
			}

		} else {

			if (!HasAttribute(attrName, attrValue)) {
				return null;
			}

		}

	} else if (condition.StartsWith("last()")) {

		int offset = 0;
		// we have an offset
		if ((pos = condition.IndexOf('-')) > - 1) {
			offsetText = Fvh.L(condition, pos + 1).Trim();
			if (IsNumber(offsetText)) {
				offset = ParseNumber(offsetText);
			} else {
				// we assume that index is out of bounds)
				return null;
			}
		}

		found = lastChild;

		while (found != null) {

			if (found.MatchesName(step)) {
				if (offset == 0) {
					break;
				}
				offset--;
			}

			found = found.previousSibling;
		}

	} else {
		// ignore
		return null;
	}
}
else {
	if (!matchSelf) {

		found = firstChild;
		while (found != null) {
			if (found.MatchesName(step)) {
				break;
			}
			found = found.nextSibling;
		}

	}//if(!matchSelf)
}//else

}//end parse

XmlElement oo;
if (matchSelf) {
	found = this;
}
if (path.F() && found != null) {
	oo = found.SelectPath(path, false);
} else {
	oo = found;
}

return oo;

}//parseQPath


public bool MatchesName(string qName) {
bool oo;

// an empty name or '*' matches every element
if (qName.Length == 0 || qName.Equals("*")) {
	oo = true;
} else {
	oo = name.h(qName);
}

return oo;
}

private static bool IsNumber(string text) {
int index = 0;
while (index < text.Length) {
	if (! (char.IsDigit(text[index]))) {
		bool oo = false;
		return oo;
	}
	index++;
}

return true;

}//isNumber

private static int ParseNumber(string text) {

int number = 0;
int index = 0;
while (index < text.Length) {
	// ("0" - '0')==0 .. ("9" - '0')== 9
	number = (number * 10) + (text[index] - '0');
	index++;
}

int oo = number;
return oo;

}//NumberForString

public bool HasAttribute(string attrName, string attrValue) {

string prefix = "";
XmlAttribute attribute;
int index;
int colon = attrName.IndexOf(':');

if (colon > - 1) {
	prefix = Fvh.P(attrName, 0, colon);
	attrName = Fvh.L(attrName, colon + 1);
}

index = 0;
while (index < attributes.X()) {

	attribute = (XmlAttribute) attributes.O(index);
	index++;

	if (((prefix.Length > 0) && (!(attribute.GetPrefix().Equals(prefix))))) {
		// no match (wrong NS prefix)
		continue;
	}
//otherwise ignore the NS prefix since it wasn't specified


	if (attribute.GetLocalName().Equals(attrName) && attribute.GetValue().Equals(attrValue))
	{
		bool oo = true;
		return oo;
	}


}
bool oo5 = false;
return oo5;

}//hasAttribute()

public void AppendChild(XmlElement node) {
node.parent = this;
InsertAfter(lastChild, node);
}

private void InsertAfter(XmlElement previous, XmlElement node) {
if (removedNodes.IndexOf(node) != - 1) {
	// the node is listed as removed
	return;
}
// otherwise, just append the node

childCount++;

if (firstChild != null && (lastChild != null) && (previous != null)) {

	// >=1 childs append in middle
	XmlElement following = previous.nextSibling;
	previous.nextSibling = node;
	node.previousSibling = previous;

	node.nextSibling = following;

	// last node ?
	if (following == null) {
		lastChild = node;
	}

	// Clear array
	childList = null;
	}
else {
	// no childs or no node to insert after
	InsertFirst(node);
	}

}//insertAfter

private void InsertFirst(XmlElement node) {

XmlElement first = firstChild;
if (first == null) {

	firstChild = lastChild = node;
	node.nextSibling = null;
	node.previousSibling = null;

	} else {

	node.nextSibling = firstChild;
	firstChild.previousSibling = node;
	firstChild = node;

	}

// clear array
childList = null;
}//insertFirst


public void RemoveChild(XmlElement node) {

if ((object) node.parent != (object) this) {
	return;
}

if (!IsChild(node)) {
	// node is not child
	removedNodes.Add(node);
}
else {
	// node is a child
	childCount--;

	// updateTreeStructure
	XmlElement previous = node.previousSibling;
	XmlElement following = node.nextSibling;

	if (previous != null) {
	previous.nextSibling = following;
	}
	else {

	// first node
	firstChild = following;

	}

	if (following != null) {

	following.previousSibling = previous;

	}
	else {

	// last node
	lastChild = previous;
	}

	// Clear array
	childList = null;


	}//else

}//removeChilds

public XmlElement GetChild(int index) {
XmlElement child = firstChild;
while (index-- > 0 && child != null) {
	child = child.nextSibling;
}
XmlElement oo = child;

return oo;
}

public string GetText() {
string nn = text.ToString();
return nn;
}

public override object Clone() {
object oo = this.MemberwiseClone();
return oo;
}



}//XmlElement
}

namespace sx200R {
using System;

internal sealed class XmlNamespace : FhT {

private string uri;
private string prefix;


//Predefined namespaces
internal static byte[] predefinedNamespaces;

//======================

public XmlNamespace() : this("","") {
}

public XmlNamespace(string uri, string prefix) {
	this.uri = uri;

	this.prefix = prefix;
}

public string GetUri() {
string oo = uri;
return oo;
}

public string GetPrefix() {
string oo = prefix;
return oo;
}

public override bool Equals(object obj) {
string text;
bool oo;

if (obj is string) {
		text = (string)obj;
		// local name
		if (text .IndexOf(':') > 0) {
			oo = (prefix + ":" + text).Equals(prefix + ":" + uri) ;
		} else {
			oo = text.Equals(uri) ;
		}

} else {
	// Be safe.
	oo = base.Equals(obj) ;
}

return oo;
}




public override int GetHashCode() {

int oo = base.GetHashCode();

return oo;
}

public override string ToString() {
Fvy buffer = new Fvy();
buffer.Co("");




if (!(prefix.Equals("xmlns"))) {

	buffer.Co(":" + prefix);
}

// Meaning there was no prefix
buffer.Co("=\"" + uri + "\"");

string oo = buffer.ToString();
return oo;
}

public override object Clone() {
object oo = this.MemberwiseClone();
return oo;
}


}//XmlNamespace
}
