/*
 * Per-field settings for SapWorkspaceQuery: the field name, a type code kept in Length, and an
 * echo flag.
 */
namespace QueryRewriting
{
  internal sealed class ParameterMeta
  {
    public int Length = 16;
    public string FieldName = "";
    public bool ReflectValue = false;
  }
}
