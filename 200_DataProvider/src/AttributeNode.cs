/*
 * Container node standing for a named attribute. Its value is always empty, and it holds no loop
 * of its own: its item is read through its first child.
 */
#pragma warning disable CS0626

using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
internal sealed class AttributeNode:ContainerNode
{
  public string AttributeName="";
  public AttributeNode(string attributeName)
  {
    this.AttributeName=attributeName;
  }
  public override string GetNodeName()
  {
    string result=AttributeName;
    return result;
  }

  public override string GetNodeValue()
  {
    string result="";
    return result;
  }

  public override int GetNodeType()
  {
    int result=2;
    return result;
  }

  public override EdiLoop GetItem()
  {
    // The first child must be an ElementNode or null, because any other node type here makes the
    // cast throw.
    ElementNode element=(ElementNode)GetFirstChild();
    EdiLoop result=(element==null)?null:element.GetSourceItem();
    return result;
  }
}
}
