/*
 * Passes the context and a new AUc for "AuthURL" to the inherited A.
 */
using System.Data.SqlClient;
using EvdeFen.Extensions;
using System.Security.Cryptography;

namespace belmelia {
internal class AHO : QYT, Yl {
public void Wf(QQU context) {
A(context, new AUc("AuthURL"));
}
}
}
