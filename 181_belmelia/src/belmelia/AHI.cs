/*
 * Passes the context and a new AUc for "AccessToken" to the inherited X.
 */
using System.Data.SqlClient;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia{
internal class AHI : QYI, Yl {
public void Wf(QQU context) {
X(context, new AUc("AccessToken"));
}
}
}
