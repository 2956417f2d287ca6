/*
 * Tag record filled by pFE while parsing: T stores the name, K the description, and v the pkC
 * external docs.
 */
namespace fn200a
{
internal class pFy
{
private   string name = null;
private   string description = null;
private   pkC externalDocs = null;
private   WjL<string, object> extensions = new WjL<string, object>();
        public void T(string value)
{
name = value;
}
public void K(string value)
{
this.description = value;
}
public void v(pkC value)
{
externalDocs = value;
}
        public pFy()
        {
        }
}
}
