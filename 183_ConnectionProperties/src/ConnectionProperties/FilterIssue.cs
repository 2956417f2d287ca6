/*
 * Pairs a filter value with the kind of issue found for it.
 */
namespace ConnectionProperties
{
    internal class FilterIssue
  {

    public object Value;
    public IssueKind Kind;

    public FilterIssue(object b, IssueKind c)
    {
      Value = b;
      Kind = c;
    }
  }
}
