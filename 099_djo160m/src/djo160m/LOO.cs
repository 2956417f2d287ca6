/*
 * Holds one namespace URI and prefix, read back by v() and y(). Compared with a string, it is
 * equal only when the string equals the URI. Other objects fall back to base equality.
 */
namespace djo160m{internal sealed class LOO:LCD{private string uri="";private string
prefix="";public LOO():this("",""){}public LOO(string namespaceUri,string namespacePrefix){uri=namespaceUri;prefix=namespacePrefix;}public string
v(){string result=uri;return result;}public string y(){string result=prefix;return result;}public override
bool Equals(object other){bool result;if(other is string){string text=(string)other;if(text.IndexOf(':')>0)result=
(prefix+":"+text).Equals(prefix+":"+uri);else result=text.Equals(uri);}else result=base.Equals(other);return result;}public
override int GetHashCode(){int result=base.GetHashCode();return result;}public override string
ToString(){LNC builder=new LNC();builder.NY("");if(!prefix.Equals("xmlns")){builder.NY(":"+prefix);}builder.NY("=\""+uri+"\"");
// A prefix of xmlns prints only ="uri", and another prefix p prints :p="uri".
string result=builder.ToString();return result;}public override object Clone(){object result=MemberwiseClone();
return result;}}}
