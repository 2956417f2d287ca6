/*
 * Keeps a trace string from the last SetOption call. On Flush it passes the string to a new
 * ConnectionStringBuilder through Wl and then clears it, so only the latest call before a flush is
 * passed.
 */
using System; using QueryRewriting;
namespace QueryRewriting {
internal class TraceRecorder : IOptionSetter
{
private string trace;

public void SetOption(string name, int value, string detail, bool enabled)
{
TextBuilder builder = new TextBuilder();
bool disabled = !enabled;
// Both branches pass an empty string, so enabled does not change the text.
if (!disabled)
{
builder.Md("");
}
else
{
builder.Md("");
}
TextBuilder withName = builder.Md(name);
TextBuilder withSeparator = withName.Md(":");
TextBuilder withValue = withSeparator.Md((object)value);
TextBuilder withQuery = withValue.Md("?");
withQuery.Md(detail);
this.trace = builder.ToString();
}

public void Flush()
{
bool isEmpty = StringUtil2.CZ(this.trace);
if (!isEmpty)
{
ConnectionStringBuilder builder = new ConnectionStringBuilder();
try
{
builder.Wl(this.trace);
}
catch (WrappedResolverException ex)
{
DisposableGuard.Rethrow(ex);
}
this.trace = null;
}
}
}}
