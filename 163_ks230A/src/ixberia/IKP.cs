/*
 * Static helpers that copy every value of one row into another, assemble the layered OF processing
 * chain for a provider, and write one metadata row per IKq column.
 */
namespace ixberia {
  using System;

  internal class IKP {
    public static void G(IRT source, IRT target) {
      target.Pw(null);
      target.PC(source.UJ());
      string[] names = source.UX();
      for (int index = 0; index < names.Length; index++) {
        string name = names[index];
        // Every position of each name is copied, so multi-valued entries keep their order.
        for (int position = 0; position < source.Ph(name); position++) 
          target.BY(name, source.fD(name, position), position);
      }
    }

    public static OF G(Pd provider, WWd mode, OF template) {
      OF result = G(provider, mode, WHj.q, template);
      return result;
    }

    public static OF G(Pd provider, WWd mode, WHj option, OF template) {
      // The chain is GVM inside GVU, then WHP only when mode is WWd.c, then GGN, then Gss when the
      // provider's ProviderWrapper setting is not empty.
      bool wrap = !OG.BU(((PR)provider).hR(WWc.ProviderWrapper, null));
      bool withOption = mode == WWd.c;
      OF core = new GVM(provider, null);
      OF chain = new GVU(provider, core);

      OF optional = withOption ? new WHP(provider, chain, option) : chain;
      OF outer = new GGN(provider, optional);
      OF wrapped = wrap ? new Gss(provider, outer) : outer;
      OF result = wrapped;

      // Only the template's type is used: a new instance is built with (provider, wrapped), so
      // that type needs a public constructor taking those two arguments, or
      // Activator.CreateInstance throws.
      if (template != null) {
        Type type = template.GetType();
        result = (OF)Activator.CreateInstance(type, new Object [] {provider, wrapped});
      }

      // When IKZ.G is set, the result is wrapped in IKZ, whose lookups return its static arrays.
      if (IKZ.G) return new IKZ(provider, result);

      return result;
    }

    public static void a(GqI<IKq> columns, IIG context) {
      using (IYX<IKq> items = columns.a()) {
        while (items.MoveNext()) {
          IKq column = items.get_Current();
          j(column, context);
        }
      }
    }

    public static void j(IKq column, IIG context) {
      W(column, context, column.j());
    }

    public static void W(IKq column, IIG context, string tableName) {
      jU connection = (jU)context.Aq("connection");
      context.VY("TableName", tableName);
      // An empty catalog or schema name falls back to the connection's value.
      context.VY("BaseCatalogName", OG.BU(column.b()) ? connection.BZ() : column.b());
      context.VY("BaseSchemaName", OG.BU(column.E()) ? connection.ws() : column.E());
      context.VY("IsKey", OG.BI(column.L()));
      context.VY("IsReadOnly", OG.BI(column.H()));
      context.VY("IsRequired", OG.BI(column.p()));
      context.VY("IsHidden", OG.BI(column.S()));
      context.VY("ColumnName", column.r());
      context.VY("DataTypeName", column.i());
      context.VY("IsPseudoColumn", OG.BI(column.Q()));
      context.VY("other:internalname", column.F());
      context.VY("other:filterable", OG.BI(column.m()));
      context.VY("other:filtername", column.y());
      context.VY("other:aggregate", column.z());
      context.VY("Description", column.LV());
      context.VY("Values", column.LL());
      context.VY("default", column.LH());
      context.VY("References", column.Lp());
      context.VY("NumericPrecision", column.LQ());
      context.VY("NumericScale", column.LO());

      // A size of -1 or less leaves ColumnSize out, while 0 is still written.
      if (column.LN() > -1) context.VY("ColumnSize", column.LN() + "");

      // Extra per-column properties from Lg() are added under their own keys before Uk emits the
      // row.
      for (IYK keys = column.Lg().E(); keys.Ds();) {
        string key = (string)keys.UZ();
        context.VY(key, (string)column.Lg().c(key));
      }

      context.Uk();
    }
  }
}
