/*
 * Registers two named settings profiles built from the driver defaults and picks one per
 * connection. to builds "standard" and "unnest", each a fresh ApplyDefaults copy with the rewrite
 * list (key 76) replaced and key 0 set to false. The unnest profile also sets key 132 to false and
 * key 135 to "Disable". ti picks unnest first, then standard unless UseLegacySQL is true, and
 * "legacy" otherwise.
 */
using dbo230h;

namespace dbo230h {
  internal sealed class connectionSettings : SGb {
    public override void to() {
      SZi standard = new SZi();
      DriverConfiguration.ApplyDefaults(standard);
      standard.E((SZD)76, (object)new string[]{
        "OperationExpression",
        "FixUniqueAlias",
        "AnonymousAlias",
        "ReplaceByAliasInGroupBy",
        "ReplaceByAliasInOrderBy",
        "EmptyGroupBy",
        "FunctionSubstitute",
        "ExpandAsterisk",
        "FormulaAlias",
        "ResolveTableAlias",
        "WrapSubExpr"});
      standard.E((SZD)0, false);

      SZi unnest = new SZi();
      DriverConfiguration.ApplyDefaults(unnest);
      unnest.E((SZD)132, (object)false);
      unnest.E((SZD)135, "Disable");
      unnest.E((SZD)76, (object)new string[]{
        "OperationExpression",
        "FixUniqueAlias",
        "AnonymousAlias",
        "ReplaceByAliasInGroupBy",
        "ReplaceByAliasInOrderBy",
        "EmptyGroupBy",
        "FunctionSubstitute",
        "ExpandAsterisk",
        "FormulaAlias",
        "ResolveTableAlias",
        "WrapSubExpr"});
      unnest.E((SZD)0, false);

      s("standard", standard);

      s("unnest", unnest);
    }

    protected internal override string ti() {
      // Unnest takes precedence: UnnestArrays=data with UseLegacySQL=true still gives "unnest".
      if (DriverConfiguration.IsUnnestArrays(nS())) {
        return "unnest";
      }

      bool useLegacy = aa.PR(nS().fD("UseLegacySQL"), false);
      if (!useLegacy) {
        return "standard";
      }
      return "legacy";
    }



  }
 
}
