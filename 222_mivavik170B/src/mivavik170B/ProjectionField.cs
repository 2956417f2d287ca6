/*
 * Describes one projected field by name and type code, which defaults to 16, and finds a field by
 * case-sensitive name, returning null when absent.
 */
using System;
using EvdeFen.Sql;

namespace mivavik170B
{
  internal sealed class ProjectionField  
  {
    public string Name;
    public int Type = 16;
    public static ProjectionField Find(wgD<ProjectionField> fields, string name)
    {
      for (int index = 0; index < fields.C(); index++)
      {
        ProjectionField field = fields.fe(index);
        if (field.Name.Equals(name))
        {
          return field;
        }
      }
      return null;
    }
  }
}
