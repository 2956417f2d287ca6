/*
 * Lists the connection's properties as rows of the sys_connection_props table, with one row for
 * each entry the platform's provider yields. BuildColumns fills 18 columns whose positions are the
 * index constants, and GetRows fills each row by those same constants, so the two must stay
 * aligned. GetRows reads "platform" and "IsSessionProperty" from the clause. The platform, with
 * "ado" as the second argument to cP, selects the provider. The session flag switches between a
 * short list of session entries with fixed text and the provider's full metadata, with masking and
 * a Visible filter.
 */
using System;

namespace GoogleDrive.Metadata
{
  sealed class ConnectionPropsTable : uuP
  {
    /// <summary>
    /// Column positions shared by BuildColumns and GetRows; they run from 0 to 17 without gaps,
    /// matching the 18 slots allocated in BuildColumns.
    /// </summary>
    public static readonly int NameIndex = 0;
    public static readonly int DescriptionIndex = 1;
    public static readonly int TypeIndex = 2;
    public static readonly int ValuesIndex = 3;
    public static readonly int DefaultIndex = 4;
    public static readonly int CategoryIndex = 5;
    public static readonly int RequiredIndex = 6;
    public static readonly int ValueIndex = 7;
    public static readonly int IsSessionIndex = 8;
    public static readonly int SensitivityIndex = 9;
    public static readonly int PropertyNameIndex = 10;
    public static readonly int OrdinalIndex = 11;
    public static readonly int CatOrdinalIndex = 12;
    public static readonly int HierarchyIndex = 13;
    public static readonly int VisibleIndex = 14;
    public static readonly int EtcIndex = 15;
    public static readonly int PlatformIndex = 16;
    public static readonly int AliasIndex = 17;
    public ConnectionPropsTable() : base("sys_connection_props")
    {
    }
    public override void BuildColumns()
    {
      // dzo is sized dzp plus k.Length, and with k empty that is exactly 18 slots, one for each
      // index constant; adding a column means raising dzp and adding a constant.
      dzp = 18;
      k = new ujL[0];
      dzo = new ColumnInfo[dzp + k.Length];
      dzo[NameIndex] = o(NameIndex, "Name", 255);
      dzo[DescriptionIndex] = o(DescriptionIndex, "ShortDescription", 2000);
      dzo[TypeIndex] = o(TypeIndex, "Type", 255);
      dzo[ValuesIndex] = o(ValuesIndex, "Values", 2000);
      dzo[DefaultIndex] = o(DefaultIndex, "Default", 2000);
      dzo[CategoryIndex] = o(CategoryIndex, "Category", 255);
      dzo[RequiredIndex] = rP(RequiredIndex, "Required");
      dzo[ValueIndex] = o(ValueIndex, "Value", 255);
      dzo[IsSessionIndex] = o(IsSessionIndex, "IsSessionProperty", 255);
      dzo[SensitivityIndex] = o(SensitivityIndex, "Sensitivity", 255);
      dzo[PropertyNameIndex] = o(PropertyNameIndex, "PropertyName", 255);
      dzo[OrdinalIndex] = rJ(OrdinalIndex, "Ordinal");
      dzo[CatOrdinalIndex] = rJ(CatOrdinalIndex, "CatOrdinal");
      dzo[HierarchyIndex] = o(HierarchyIndex, "Hierarchy", 255);
      dzo[VisibleIndex] = rP(VisibleIndex, "Visible");
      dzo[EtcIndex] = o(EtcIndex, "ETC", 2000);
      dzo[PlatformIndex] = W(PlatformIndex, "platform", 20);
      dzo[AliasIndex] = o(AliasIndex, "alias", 2000);
      // The base call comes after every slot of dzo has been assigned.
      base.BuildColumns();
    }
    public override ChangeList<ChangeRow> GetRows(DatabaseConnection connection, ISqlClause clause, ExecutionOptions options)
    {
      // The connection is unwrapped through uuY and Xc and cast to FileConnection; the cast throws
      // InvalidCastException if the unwrapped object is of another type.
      FileConnection fileConnection = (FileConnection)((uuY)connection).Xc();
      ChangeList<ChangeRow> rows = new ChangeList<ChangeRow>();
      ChangeRow row;
      string platform = ConnectionStringUtil.cP(x(clause, "platform", options), "ado");
      bool sessionOnly = ConnectionStringUtil.cG(x(clause, "IsSessionProperty", options), false);
      // Session branch: only provider entries whose g(13) value passes cG are listed, and each
      // gets fixed descriptive text instead of the provider's own metadata.
      if (sessionOnly)
      {
        ProviderWrapper provider = ConnectionSettings.GetProvider(platform);
        // With no provider for the platform, an empty list is returned rather than an error.
        if (provider == null)
        {
          return new ChangeList<ChangeRow>();
        }
        while (provider.A())
        {
          if (!ConnectionStringUtil.cG(provider.g(13), false))
          {
            continue;
          }
          string propertyName = provider.g(0);
          // The value is read from the connection by property name and is never masked in this
          // branch.
          string value = fileConnection.By(propertyName);
          jXu values = new jXu(dzo.Length);
          values.D(dzo.Length);
          values.V(NameIndex, propertyName);
          values.V(DescriptionIndex, "This is a session property, used to save information about this connection.");
          values.V(TypeIndex, "String");
          values.V(ValuesIndex, "");
          values.V(DefaultIndex, "");
          values.V(CategoryIndex, "");
          values.V(RequiredIndex, "false");
          values.V(ValueIndex, value);
          values.V(IsSessionIndex, "true");
          values.V(SensitivityIndex, null);
          values.V(PropertyNameIndex, propertyName);
          values.V(OrdinalIndex, null);
          values.V(CatOrdinalIndex, null);
          values.V(HierarchyIndex, null);
          values.V(VisibleIndex, "false");
          values.V(EtcIndex, null);
          values.V(AliasIndex, "");
          row = new jYC(new jMI("", new jRt(false, t, values, (jXu)null)), true);
          rows.Add(row);
        }
      }
      else
      {
        string[] visibleFilter = H(clause, "Visible", options);
        ProviderWrapper provider = ConnectionSettings.GetProvider(platform);
        if (provider == null)
        {
          return new ChangeList<ChangeRow>();
        }
        // Names in alwaysIncluded bypass both the kJ skip and the Visible filter; only the
        // apiserver platform gets such a list, so RTK is kept there even when it would otherwise
        // be dropped.
        string[] alwaysIncluded = null;
        if (ConnectionStringUtil.cz("apiserver", platform))
        {
          alwaysIncluded = new string[] { "RTK" };
        }
        while (provider.A())
        {
          string propertyName = provider.g(0);
          bool isSession = ConnectionStringUtil.cG(provider.g(13), false);
          // Properties for which kJ is true are skipped unless their name is in alwaysIncluded.
          if (fileConnection.kJ(propertyName))
          {
            if (alwaysIncluded == null || ConnectionStringUtil.Mc(alwaysIncluded, propertyName) == -1)
            {
              continue;
            }
          }
          string value;
          // The real value is shown for session properties, and for other properties only when
          // both kX and ky are false; otherwise the fixed mask string replaces it. For example, a
          // non-session property with kX true yields "*****".
          if (isSession || (!fileConnection.kX(propertyName) && !fileConnection.ky(propertyName)))
          {
            value = fileConnection.By(propertyName);
          }
          else
          {
            value = "*****";
          }
          // When the clause carries a Visible filter, the entry is kept only if the filter
          // contains the "true" or "false" text matching provider.N(), again except for
          // alwaysIncluded names. For example, filter {"true"} with N() false drops the row.
          if (visibleFilter != null)
          {
            if (ConnectionStringUtil.Mc(visibleFilter, (provider.N() ? "true" : "false")) == -1)
            {
              if (alwaysIncluded == null || ConnectionStringUtil.Mc(alwaysIncluded, propertyName) == -1)
              {
                continue;
              }
            }
          }
          jXu values = new jXu(dzo.Length);
          values.D(dzo.Length);
          // Provider positions differ from table positions: Name comes from g(1), while g(0) is
          // the key used as PropertyName and for value lookup.
          values.V(NameIndex, provider.g(1));
          values.V(DescriptionIndex, provider.g(5));
          values.V(TypeIndex, provider.g(2));
          values.V(ValuesIndex, provider.g(4));
          values.V(DefaultIndex, provider.g(3));
          values.V(CategoryIndex, provider.g(7));
          values.V(RequiredIndex, provider.g(6));
          values.V(ValueIndex, value);
          values.V(IsSessionIndex, provider.g(13));
          values.V(SensitivityIndex, provider.g(9));
          values.V(PropertyNameIndex, propertyName);
          string ordinal = provider.g(10);
          // Ordinal and CatOrdinal are stored as null when BU holds for the raw text, instead of
          // the raw text itself.
          values.V(OrdinalIndex, (ConnectionStringUtil.BU(ordinal) ? null : ordinal));
          string catOrdinal = provider.g(11);
          values.V(CatOrdinalIndex, (ConnectionStringUtil.BU(catOrdinal) ? null : catOrdinal));
          values.V(HierarchyIndex, provider.g(12));
          values.V(VisibleIndex, provider.g(8));
          values.V(EtcIndex, provider.g(14));
          values.V(AliasIndex, provider.g(15));
          row = new jYC(new jMI("", new jRt(false, t, values, (jXu)null)), true);
          rows.Add(row);
        }
      }
      return rows;
    }
  }
}
