/*
 * Two sealed exception types that add no members, passing a numeric code, a message and an
 * optional inner exception to the CodedException constructors.
 */
namespace App.Records
{
internal sealed class ProtocolException : CodedException
{
internal ProtocolException(int code, string message) : base(code, message)
{
}
/// <summary>
/// The wrapped exception comes first here, in the same order as the base constructor.
/// </summary>
internal ProtocolException(System.Exception innerException, int code, string message) : base(innerException, code, message)
{
}
}
internal sealed class StorageException : CodedException
{
internal StorageException(int code, string message) : base(code, message)
{
}
internal StorageException(System.Exception innerException, int code, string message) : base(innerException, code, message)
{
}
}
}
