/*
 * Holds the state of one paged load: the first-row flag, the rows counted before a resume, and the
 * request seeded from page zero.
 */
using System.Windows.Forms;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace CosmosDb.Metadata {
  internal sealed class LoadState {
    
public bool IsInitial = true;
public int RowsBefore = 0;
public ConnectionProperties SharedRequest = null;

}

}
