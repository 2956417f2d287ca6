/*
 * Builds a schema document for one table and delivers it to a named file, to a FileStream supplied
 * in the request, or as the filedata output, in that order of preference, then reports success.
 * GenerateSchema records the CreateSchema calls on the connection. It sets
 * _ignore_generateschemafiles to true while the table and its columns are read, then sets it back
 * to false. It also folds each rsdattr: input, with the prefix cut off, into the attributes given
 * to the schema writer.
 */
using System;
using CosmosDb.Metadata;
namespace CosmosDb.Metadata {
 internal class FileStreamHandler : IAuthStep {
 private KOB fileStream;
 public void ProcessFileRequest(RequestContext context) {
 string schema = GenerateSchema(context);
 fileStream = (KOB) context.rN("stream:FileStream");
 if (!ConnectionStringUtil.cI(context.rS("FileName"))) {
 zs.y(context , schema , context.rS("FileName"), 2, false);
}
 else if (fileStream != null) {
 try {
 fileStream.vF(ConnectionStringUtil.PH(schema));
}
 catch (System.Exception) {
 throw new ConnectorException("500", "Unable to write to FileStream");
}
}

 else {
 context.XJ("filedata", ConnectionStringUtil.FB(schema));
}
 context.XJ("result", "success");
 context.ey();
}
 private string GenerateSchema(RequestContext context) {
 ConnectionHandle connection = (ConnectionHandle) context.rN("connection");
 connection.R(AR.bgt, "CreateSchema");
 if (!ConnectionStringUtil.cI(context.rS("FileName"))) {
 connection.R(AR.bgu, "CreateSchema");
}
 string tableName = context.rS("TableName");
 // A failure while setting the flag is caught here, so the table and column lookup still runs.
 System.Exception lastError = null;
 try {
 connection.ht("_ignore_generateschemafiles", "true");
}
 catch (System.Exception ex) {
lastError = ex;
}
 TableInfo table = ConnectionHelper.W(context , tableName, true);
 ColumnInfo[] tableColumns = ConnectionHelper.E(connection , tableName);
 try {
 connection.ht("_ignore_generateschemafiles", "false");
}
 catch (System.Exception ex) {
 lastError = ex;
}
 ConnectionProperties attributes = context.et();
 string[] attributeNames = context.eF().rr("rsdattr:*");
 for (int index = 0; index < attributeNames.Length; index++) {
 string attributeName = attributeNames[index];
 attributes.UN(PathHelper.u(attributeName , "rsdattr:".Length), context.rS(attributeName));
}
return ConnectionHelper.R(table , tableColumns, attributes , "cosmosdbadoMultiThreadSelect" , "cosmosdbadoMultiThreadCUD", "cosmosdbadoMultiThreadCUD", "cosmosdbadoMultiThreadCUD", null, false);
}
 public string GetDefaultValue() {
 return null;
}
}
}
