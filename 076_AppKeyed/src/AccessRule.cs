/*
 * Named access rule with a target and a member list created on the first AddMember call;
 * TdsServerInstance adds members and, when grants are on, filters rules through HasMember.
 */
namespace App.Keyed
{
  internal class AccessRule
  {

    public string Name;
    public string Target;
    protected ValueList members;

    public void AddMember(string a)
    {
      if (members == null)
      {
        members = new ValueList();
      }
      members.Add(a);
    }

    /// <summary>
    /// Returns false when no member was ever added or a is null; otherwise true at the first
    /// non-null member that TextComparer.T matches.
    /// </summary>
    public bool HasMember(string a)
    {
      if (members == null || a == null)
      {
        return false;
      }

      int b;
      for (b=0; b<members.b(); b++)
      {
        string c = (string) members.b(b);
        if (c != null && (TextComparer.T(a, c)))
        {
          return true;
        }
      }
      return false;
    }

  }

}
