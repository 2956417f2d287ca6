/*
 * Implements a check keyword as an if variant that accepts attr, item, action and value and always
 * uses the hasvalue operator. With attr the inherited j decides; with value the evaluated text
 * alone decides, and emitted code uses RSBCheckKeyWord with the value attribute appended.
 */
using System;
using oto5mod;
using ot8t3n;
using oau19le;

namespace oto220r
{
  internal sealed class WRJ : WRA
  {

    private string checkName = null;

    private WPR valueAttribute = null;

    internal static WXL X = new WXL("check", "rsb:check", "api:check", "arc:check", new string[0]);


    public WRJ(WPJ source)
    {
      crj = source;
      checkName = X.r(source);
      r = null;

      Wdt attributes = crj.ctr.d();
      bool check;
      while (attributes.ng())
      {
        WRV attribute = (WRV)attributes.nn();
        string attributeName = attribute.A();
        string attributeValue = attribute.G();

        check = (Wdm.I(attributeName, "attr"));
        if (check)
        {
          n = new WPR(attributeValue, crj);
        }
        else
        {
          check = (Wdm.I(attributeName, "item"));
          if (check)
          {
            x = new WPR(attributeValue, crj);
          }
          else
          {
            check = (Wdm.I(attributeName, "action"));
            if (check)
            {
              e = attributeValue;
            }
            else
            {
              check = (Wdm.I(attributeName, "value"));
              if (check)
              {
                valueAttribute = new WPR(attributeValue, crj);
              }
              else
              {
                throw new WHq(checkName, "Unknown attribute " + attributeName + ".", crj);
              }
            }
          }
        }
      }



      // Set after the loop and not configurable, since no operator attribute is accepted.
      U = "hasvalue";



      check = (n != null || valueAttribute != null);
      if (!check)
      {
        throw new WHq(checkName,
          "Attribute 'attr' or 'value' must be specified for " + checkName + ".", crj);
      }

      // Exactly one of attr and value must be present; item may accompany either.
      check = (valueAttribute == null || n == null);
      if (!check)
      {
        throw new WHq(checkName,
          "If 'value' is specified 'attr' may not be specfied in " + checkName
          + ".",
          crj);
      }
    }


    protected internal override bool aU(WKR context)
    {
      bool result = u(this, context);
      return result;
    }

    // Evaluates whether the children of the given keyword should run.
    public static bool u(WRJ keyword, WKR context)
    {
      /* Returns whether to execute child actions.*/
      string value;
      bool result;
      // Without value, the inherited j decides from attr and item.
      bool useAttribute = (keyword.valueAttribute == null);
      if (useAttribute)
      {
        result = WRA.j(keyword, context);
      }
      else
      {
        value = keyword.valueAttribute.j(context);
        // True unless the text is null, empty or "false" in any case. Example: "False" gives
        // false, "0" gives true.
        result = (value != null && !(value.Equals("")) && !(Wdm.I(value, "false")));
      }
      return result;
    }

    public override string on()
    {
      string result = this.checkName;
      return result;
    }

    protected internal override void aB(WCm writer)
    {
      writer.y("if (RSBCheckKeyWord.Exec(");
      // Same arguments as the base, with valueAttribute added last.
      writer.N("RSBCheckKeyWord", new object[] { on(), x, n, U, M, cri, e, valueAttribute }).y(", ");
      writer.b().y(")) {").v().f();
    }
  }
}
