#pragma warning disable CS0626

using System.Data.Common;
using System.Data.SqlClient;
using System.Management;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider{
internal sealed class NodeFactory2:BaseComponent
{
  public PathNode CreateEmptyNode(int type)
  {
    PathNode result=CreateNodeOfKind(type,null,"");
    return result;
  }
  public PathNode CreateNamedNode(int type,string name)
  {
    PathNode result=CreateNodeOfKind(type,null,name);
    return result;
  }
  public PathNode CreateItemNode(int type,EdiLoop node)
  {
    PathNode result=CreateNodeOfKind(type,node,"");
    return result;
  }
  /// <summary>
  /// Create a node object
  /// </summary>
  /// <param name="type"> type of node to create - same as the numeric constants used in node classes</param>
  /// <param name="node"> node record object for all types that are represented by a node record </param>
  public PathNode CreateNodeOfKind(int type,EdiLoop node,string name)
  {
    PathNode result;
    if(type==0)
    {
      result=new ContainerNode();
    }
    else if(type==1)
    {
      result=new ElementNode(node);
    }
    else if(type==6)
    {
      result=new RootNode();
    }
    else if(type==3)
    {
      result=new IdentityNode(node);
    }
    else if(type==4)
    {
      result=new GroupNode(node);
    }
    else if(type==5)
    {
      result=new TextNode(node);
    }
    else if(type==2)
    {
      result=new AttributeNode(name);
    }
    else
    {
      throw new ArchiveException(1099,"Invalid EDINode type.");
    }
    return result;
  }
}
}
