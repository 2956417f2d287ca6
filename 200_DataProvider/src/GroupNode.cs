/*
 * Container node for a loop, named "FG" with the loop's name as its value, so MatchesName checks a
 * step against both. It returns the loop as both its source item and its item, with type code 4.
 */
#pragma warning disable CS0626

using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
internal sealed class GroupNode:ContainerNode
{
  private EdiLoop loop;
  public GroupNode(EdiLoop loop)
  {
    this.loop=loop;
  }

  public override string GetNodeName()
  {
    string result="FG";
    return result;
  }

  public override string GetNodeValue()
  {
    string result=loop.GetName();
    return result;
  }

  public override int GetNodeType()
  {
    int result=4;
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
