/*
 * Leaf node wrapping one EdiLoop, with type code 1. Its name is the loop's display name and its
 * value is the loop's name, so MatchesName checks a step against both. It keeps PathNode's empty
 * child handling, so AddChild on it does nothing.
 */
#pragma warning disable CS0626

using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
/// <summary>
/// End node. Represents a particular destination segment
/// </summary>
internal sealed class ElementNode:PathNode
{
  private EdiLoop loop;
  public ElementNode(EdiLoop loop)
  {
    this.loop=loop;
  }
  public override string GetNodeName()
  {
    string result=loop.GetDisplayName();
    return result;
  }

  public override string GetNodeValue()
  {
    string result=loop.GetName();
    return result;
  }

  public override int GetNodeType()
  {
    int result=1;
    return result;
  }

  public override EdiLoop GetSourceItem()
  {
    EdiLoop result=loop;
    return result;
  }

  public override EdiLoop GetItem()
  {
    EdiLoop result=loop;
    return result;
  }
}
}
