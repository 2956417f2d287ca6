/*
 * Extracts the inner text of every node an XPath selects from an XML string and joins the texts
 * with a separator. The separator is "," unless a third argument for which jj.Yd is false replaces
 * it. The values go into one IFZ nested inside another before jj.G joins them, and load or XPath
 * errors are rethrown with the XPath appended.
 */
using System;
using System.Xml;

namespace ue240u {
internal class Nvv:Clr {
public Nvv(): base("XML_EXTRACT",16,2,3) {
}
public override Object Sh(CNH context,Object[] args) {
n(args);
String xml,xpath,separator,separatorArg;
IFZ values;
XmlDocument document;
XmlNode root;
XmlNodeList nodes;
IFZ rows;
String text;
Object result;
bool cond= !X(args[0]);
if (!cond) {
result=null;
}
else {
xml=Clr.K.SM(args[0],null);
xpath=Clr.K.SM(args[1],null);
separator=",";
cond=args.Length<wE();
if (!cond) {
separatorArg=Clr.K.SM(args[2],null);
cond=jj.Yd(separatorArg);
if (!cond) {
separator=separatorArg;
}
}
values=new IFZ();
cond=jj.Yd(xpath);
if (!cond) {
try {
document=new XmlDocument();
using (System.IO.StringReader stringReader=new System.IO.StringReader(xml)) {
using (XmlTextReader reader=new XmlTextReader(stringReader)) {
// A null resolver keeps the reader from fetching external entities or DTDs, and with namespaces
// off, prefixed names load without declarations.
reader.Namespaces=false;
reader.XmlResolver=null;
document.Load(reader);
}
}
document.XmlResolver=null;
root=document.DocumentElement;
nodes=root.SelectNodes(xpath);
foreach (XmlNode node in nodes) {
values.Add(node.InnerText);
}
} catch (Exception ex) {
throw Nro.X("Function",Nro.e("{0}  For xpath = {1}.",jj.If(ex),xpath));
}
}
rows=new IFZ();
rows.Add((object)values);
text=jj.G(rows,separator,false,false);
result=text;
}
return result;
}
}
}
