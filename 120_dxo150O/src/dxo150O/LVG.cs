/*
 * Root connector node. It must have no parent, copies recognised descriptive attributes into E
 * under fixed keys, and collects child LVC scripts into D, passing its own language c to each.
 * Running it directly always throws.
 */
using System;
using System.Web;

namespace dxo150O;

internal sealed class LVG : LVC, Lxs, LVV
{
  private Lkm element;
  public LGA E = new LGA();

  public LVG(Lkm node)
  {
    this.element = node;
    if (this.element.w() != null)
      throw new LVE("rsb:connector", "rsb:connector should be the root CXMLElement.", this.element);
    int index = 0;
    LGU attributes = this.element.cbb.b();
    while (attributes.He())
    {
      Lkk attr = (Lkk) attributes.HX();
      string name = attr.O();
      string value = attr.g();
      // lang, copy, trade, key and desc match by prefix, so e.g. desc and description both store
      // under "description"; any unrecognised name throws.
      if (LNG.b(name, "version"))
        this.E.g("version", value);
      else if (name.StartsWith("lang"))
        this.c = value;
      else if (name.Equals("company"))
        this.E.g("company", value);
      else if (name.StartsWith("copy"))
        this.E.g("copyright", value);
      else if (name.StartsWith("trade"))
        this.E.g("trademark", value);
      else if (name.Equals("title"))
        this.E.g("title", value);
      else if (name.StartsWith("key"))
        this.E.g("keywords", value);
      else if (name.StartsWith("desc"))
        this.E.g("description", value);
      else if (name.Equals("url"))
        this.E.g("url", value);
      else
        throw new LVE("rsb:connector", "Unknown attribute \"" + name + "\".", this.element);
      ++index;
    }
  }

  public override void Hl(LOW context)
  {
    throw new CodedException("rsb:script_connector", "MelmeTro connectors cannot be executed by themselves, execute the operation inside.");
  }

  public override void He(Lkm child)
  {
    if (!(child.u is LVC))
      return;
    LVC script = (LVC) child.u;
    this.D.N(script);
    // A null c leaves each child's own language untouched.
    if (this.c == null)
      return;
    script.c = this.c;
  }
}
