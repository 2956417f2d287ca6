/*
 * Checks comparisons in a statement's conditions against column definitions from one or two
 * schemas. It throws a not-implemented error for operators the column's type code does not allow.
 * Only cT(lTX) does any work; the table, statement and column visits accept everything.
 */
using cx6k;
using dgF023;
using dC56;
using AHA;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace dgp200P
{
  internal sealed class urN : lNT
  {
    private readonly Xd mainSchema;

    private readonly Xd joinSchema;

    /// <summary>
    /// The single-schema form passes a new, empty Xd as the join schema.
    /// </summary>
    public urN(Xd mainSchema)
      : this(mainSchema, new Xd())
    {
    }

    public urN(Xd mainSchema, Xd joinSchema)
    {
      this.mainSchema = mainSchema;
      this.joinSchema = joinSchema;
    }

    public void cT(lId table)
    {
    }

    public void cT(lNM statement)
    {
    }

    public void cT(lTE column)
    {
    }

    public void cT(lTX expression)
    {
      bool condition = expression is lTo;
      if (!condition)
      {
      }
      else
      {
        lTo comparison = (lTo)expression;
        condition = comparison.i() is lrh;
        if (condition)
        {
          lTE column = (lTE)comparison.i();
          laK definition = null;
          // The join schema is consulted only when the column has a Yb() value and the join
          // schema's a() is non-zero. The definition is looked up by comparison.t(), not by the
          // column object.
          condition = column.Yb() != null && this.joinSchema.a() != 0;
          if (!condition)
          {
            definition = this.mainSchema.t(comparison.t());
          }
          else
          {
            definition = this.joinSchema.t(comparison.t());
          }
          int dataType;
          // The other:datasourcedatatype property, when present, overrides IY() as the source of
          // the type code.
          condition = definition.Ub("other:datasourcedatatype") != null;
          if (!condition)
          {
            dataType = uuG.M(definition.IY());
          }
          else
          {
            dataType = uuG.M(definition.Ub("other:datasourcedatatype"));
          }
          // Like is accepted only for type code 2, and range operators (>, >=, <, <=) only for the
          // seven codes listed below. Equality and other operators pass without a type check.
          condition = comparison.L() != lhz.Like || dataType == 2;
          if (!condition)
          {
            throw uNS.u(null, "This feature has not yet been implemented.", new object[0]);
          }
          condition = comparison.L() == lhz.GreaterThan || comparison.L() == lhz.GreaterThanOrEqual || comparison.L() == lhz.LessThan || comparison.L() == lhz.LessThanOrEqual;
          if (condition)
          {
            switch (dataType)
            {
            case 7:
            case 16:
            case 1:
            case 18:
            case 19:
            case 9:
            case 2:
              break;
            default:
              throw uNS.u(null, "This feature has not yet been implemented.", new object[0]);
            }
          }
        }
      }
    }
  }
}
