/*
 * Holds three public string fields and adds each XCW passed to he to the private ccd collection.
 */
using System;
using System.Management;
using System.Security.Principal;
namespace rno150J {
  internal class XRp : Dp {
    public XRp() {
    }
    public String T = "";
    public String h = "";
    public String A = "";
    private XAZ ccd = new XAZ();

    public void he(XCW a) {
      ccd.Add(a);
    }
  }
}
