/*
 * Supplies a fixed markup description of a table-listing operation, and hands the connection input
 * from the request object to yq.c.
 */
using System;
using System.Data.Odbc;
namespace dko150E{
internal class soP:Gv,GC
{ 
public string jY()
{
// The markup marks connection as required, and gives tableorview a default of ALL.
string sa="<rsb:info desc='Gets the tables available in the provider.'><input name='connection' desc='The connection string to connect to the data source. This syntax of the connection string is same as the SQL syntax.' req='true' source='provider_conn'/><input name='tableorview' desc='The types (tables or views) that should be listed.' def='ALL' values='ALL, TABLES, VIEWS'/><output name='*:*' desc='The table listing.'/></rsb:info>";
return (sa);
}
public void EP(stk r)
{
yq.c(this,r,r.Lo("connection"));
}
}
}
