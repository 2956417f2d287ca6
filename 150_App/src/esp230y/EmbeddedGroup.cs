/*
 * Routes nodes for a group: HO passes nested EmbeddedGroup nodes to Add and every other node to
 * the base class, while cn returns ez's result.
 */
using System.Security;
using System.Data.Odbc;

namespace esp230y {
  internal class EmbeddedGroup : foG {
    public EmbeddedGroup() : base(true, "", null, null, null){
    }
    public override int cn(foR reader, fRW writer){
      int result = ez(reader, writer);
      return result;
    }

    /// <summary>
    /// Returns zero for any node, including null.
    /// </summary>
    protected override int Hn(fPZ node){
      int result = 0;
      return result;
    }
    public override  void HO(fPZ node){
      if(node is EmbeddedGroup){
        this.Add(node);
      } else {
        base.HO(node);
      }
    }
  }
}
