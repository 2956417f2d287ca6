/*
 * Holds a QueryPage in the state store. Release calls oC on the page's query and then clears both
 * references; a second call does nothing.
 */
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal sealed class PageHolder : IWritableStream {
    
public QueryPage Page = null;
public PageHolder(QueryPage page) {
Page = page;
}
public void Release() {
bool skip = Page == null;
if (!skip) {
skip = Page.Query == null;
if (!skip) {
Page.Query.oC();
Page.Query = null;
}
Page = null;
}
}

}

}
