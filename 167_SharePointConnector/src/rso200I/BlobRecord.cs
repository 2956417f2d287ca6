/*
 * Lays out a record of three optional byte arrays through an Rkh instance and returns the result
 * of its Y call. The fixed order is HeaderId, Header length and bytes, BodyId, Body length and
 * bytes, then Trailer length and bytes.
 */
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Windows.Forms;
namespace rso200I {
internal sealed class BlobRecord {
  public byte[] Header;
  public byte[] Body;
  public byte[] Trailer;
  public byte[] Serialize() {
    Rkh h=new Rkh();
    h.Gf(HeaderId);
    // A null array counts as length 0 and its bytes step is skipped, so null and empty give the
    // same output.
    int m=(Header==null) ? 0 : Header.Length;
    h.Gf(m);
    if(m>0) {
      h.t(Header);
      }
    h.Gf(BodyId);
    m=(Body==null) ? 0 : Body.Length;
    h.Gf(m);
    if(m>0) {
      h.t(Body);
      }
    // Trailer has no id before its length.
    m=(Trailer==null) ? 0 : Trailer.Length;
    h.Gf(m);
    if(m>0) {
      h.t(Trailer);
      }
    return h.Y();    }
  public int HeaderId=0;
  public int BodyId=0;
  }
  }
