/*
 * Holds two XRS values, an XDz, two strings and three flags in public fields. csm links to another
 * WtY.
 */
using System.Security.Cryptography;
using rfo200D;
using EvdeFen.Sdk;

namespace rfo200D{
   internal class WtY {
      public XRS E;
      public XRS p;
      public XDz S;
      public string v;
      public string J;
      public bool T=false;
      public bool d=false;
      public bool r=false;
      public WtY csm;
   }
}
