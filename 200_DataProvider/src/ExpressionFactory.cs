/*
 * Builds result formulas for the cache projection. Constant wrappers produce no formula. Calls
 * named in CacheQueryStatement.JsonFunctionNames get their arguments built recursively:
 * JSON_EXTRACT, JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX become ParsedTextFormula, while the
 * other listed names become FunctionFormula. Any other call gets a DummyExpression.
 */
using System.Diagnostics.CodeAnalysis;

using DataProvider;

namespace DataProvider
{
  internal sealed class ExpressionFactory : FormulaBuilder
  {
    protected internal override IResultFactory CreateColumn(ConstantWrapper a)
    {
      IResultFactory c = null;
      return c;
    }

    protected internal override IResultFactory CreateColumn(FunctionCall a)
    {
      string c = a.GetName();
      ItemList2<Expression> d = a.GetArguments();
      for (int f = 0; f < CacheQueryStatement.JsonFunctionNames.Length; f++)
      {
        if (StringUtil.EqualsIgnoreCase(CacheQueryStatement.JsonFunctionNames[f], c))
        {
          RecordList2<IResultFactory> z = new RecordList2<IResultFactory>(d.GetCount());
          for (int aa = 0; aa < d.GetCount(); aa++)
          {
            z.Add(BuildFormula(d.GetAt(aa)));
          }
          // Among the listed names, JSON_AVG, XML_EXTRACT and EXPR reach FunctionFormula, which is
          // given the list's spelling of the name.
          if (!StringUtil.EqualsIgnoreCase("JSON_EXTRACT", c) && !StringUtil.EqualsIgnoreCase("JSON_COUNT", c) && !StringUtil.EqualsIgnoreCase("JSON_SUM", c) && !StringUtil.EqualsIgnoreCase("JSON_MIN", c) && !StringUtil.EqualsIgnoreCase("JSON_MAX", c))
          {
            return new FunctionFormula(a, CacheQueryStatement.JsonFunctionNames[f], z);
          }
          return new ParsedTextFormula(a, c, z);
        }
      }
      // Unlisted functions get a placeholder whose table is a distinct function named Dummy.
      return new DummyExpression();
    }

    internal sealed class DummyExpression : FunctionFormula
    {
      public DummyExpression() : base(null, null, null)
      {
      }

      public override IDataNode GetTable(EngineContextBase a)
      {
        return new DistinctFunction("Dummy", 0, 0, 0);
      }
    }
  }
}
