/*
 * Maps numeric codes to fixed English messages and wraps them in exceptions from
 * SqlExceptionFactory, both factory methods using ErrorCode.XE_STATEMENTFAILURE and an empty
 * argument array.
 */
namespace QueryRewriting {
internal  class ErrorMessages2 {
public static System.Exception CreateException(System.Int32 code) {
System.Exception exception = SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.XE_STATEMENTFAILURE, ErrorMessages2.GetErrorMessage(code), new System.Object[0]);
return exception;
}
public static System.Exception CreateExceptionWithDetail(System.Int32 code, System.String detail) {
// The detail follows a colon right after the message: code 201 with detail "x" gives "Cannot
// execute a command on a closed connection.:x".
System.Exception exception = SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.XE_STATEMENTFAILURE, ErrorMessages2.GetErrorMessage(code) + ":" + detail, new System.Object[0]);
return exception;
}
public static System.String GetErrorMessage(System.Int32 code) {
// Known codes are 101, 200, 201, 240, 300 to 302, 401 to 409 and 450. Any other code yields an
// empty string, so CreateExceptionWithDetail(999, "d") carries just ":d".
System.String result = code == 240 ? "You must specify a connection object before executing the command." : (code == 200 ? "The connection is already open." : (code == 201 ? "Cannot execute a command on a closed connection." : (code == 101 ? "The command could not be executed within the specified timeout." : (code == 300 ? "Cannot read a closed data reader." : (code == 301 ? "Cannot access values on result set without calling Read() at least once." : (code == 302 ? "Cannot read past the last record in the result set." : (code == 450 ? "The specified command cannot be executed when offline." : (code == 401 ? "Unable to resolve the function name." : (code == 402 ? "Cannot execute the command. SQL join is not supported." : (code == 403 ? "SQL Server requires OrderBy clause to be set when Limit is used." : (code == 404 ? "The cache database selected does not support for renaming a table." : (code == 405 ? "The primary key must be specified to make changes." : (code == 406 ? "The auto-increment field must be a primary key." : (code == 407 ? "The table can only have one auto-increment field." : (code == 408 ? "The auto-increment field must be an integer." : (code == 409 ? "The table can only have one primary key when there is a auto-increment field." : ""))))))))))))))));
return result;
}
}
}
