/*
 * Adds only constructors to ReaderBase; the source defaults to null.
 */
namespace TwitterConnector
{
internal class ResultReader : ReaderBase
{
public ResultReader() : this(null)
{
}
public ResultReader(ReaderSource source) : base(source)
{
}
}
}
