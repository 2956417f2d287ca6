/*
 * Exception raised for a cancelled query; its ToString gives only a fixed message.
 */
using System;
namespace QueryRewriting {
class QueryCancelledException : Exception {
public override string ToString() {
string message = "Query cancelled";
return message;
}
public QueryCancelledException() {
}
}
}
