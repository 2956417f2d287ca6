/*
 * Keeps a Dv set through qC and returned by lv. Wh and WS return new one-element TABLE and VIEW
 * arrays, which subclasses may override.
 */
using System.Data.OleDb;
namespace ljo230d {
 internal class Cao:Cax, CmP {
  private Dv provider;
  public void qC(Dv connection) {
   provider=connection;
  }
  public Dv lv() {
   Dv connection;
   connection=provider;
   return connection;
  }
  public virtual string[] Wh() {
   string[] types;
   types=new string[1]{"TABLE"};
   return types;
  }
  public virtual string[] WS() {
   string[] types;
   types=new string[1]{"VIEW"};
   return types;
  }
 }
}
