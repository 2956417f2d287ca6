/*
 * Tree root with type code 6 and no item. Its name and value are both empty, and MatchesName
 * accepts only the exact string "root", so null, empty and "*" steps do not select it.
 */
#pragma warning disable CS0626

using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
internal sealed class RootNode:ContainerNode
{
  public override string GetNodeName()
  {
    string result="";
    return result;
  }

  public override string GetNodeValue()
  {
    string result="";
    return result;
  }

  public override int GetNodeType()
  {
    int result=6;
    return result;
  }

  public override EdiLoop GetSourceItem()
  {
    EdiLoop result=null;
    return result;
  }

  public override bool MatchesName(string name)
  {
    bool result="root".Equals(name);
    return result;
  }
}
}
