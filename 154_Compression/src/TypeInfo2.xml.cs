/*
 * Builds the TypeInfo catalog table, whose nineteen columns DefineColumns declares. Rows come from
 * two paths. GetTypeInfo looks one type code up in TypeRegistry, or walks a fixed list of codes
 * when given 0, and reports the outcome as text. AddTypeRows turns the descriptors from
 * AttributeMapper.f into rows. Both paths cap the reported column size with the constructor's
 * keywords and append values positionally through AddRow, so their order must match DefineColumns.
 */
using System.Text;

namespace Compression
{
  internal sealed class TypeInfoTable : MetadataTable
  {
    /// <summary>
    /// Supplies the size cap, keywords.G(), that both row builders apply.
    /// </summary>
    private DriverKeywords keywords;
    public override string GetTableName()
    {
      string str = "TypeInfo";
      return str;
    }
    public TypeInfoTable(DriverKeywords keywords)
    {
      this.keywords = keywords;
    }
    public override void DefineColumns()
    {
      this.AddColumn(1, "TYPE_NAME", imc.N, "TYPE_NAME");
      this.AddColumn(2, "DATA_TYPE", imc.M, "DATA_TYPE");
      this.AddColumn(3, "COLUMN_SIZE", imc.A, "COLUMN_SIZE");
      this.AddColumn(4, "LITERAL_PREFIX", imc.N, "LITERAL_PREFIX");
      this.AddColumn(5, "LITERAL_SUFFIX", imc.N, "LITERAL_SUFFIX");
      this.AddColumn(6, "CREATE_PARAMS", imc.N, "CREATE_PARAMS");
      this.AddColumn(7, "NULLABLE", imc.M, "NULLABLE");
      this.AddColumn(8, "CASE_SENSITIVE", imc.M, "CASE_SENSITIVE");
      this.AddColumn(9, "SEARCHABLE", imc.M, "SEARCHABLE");
      this.AddColumn(10, "UNSIGNED_ATTRIBUTE", imc.M, "UNSIGNED_ATTRIBUTE");
      this.AddColumn(11, "FIXED_PREC_SCALE", imc.M, "FIXED_PREC_SCALE");
      this.AddColumn(12, "AUTO_UNIQUE_VALUE", imc.M, "AUTO_UNIQUE_VALUE");
      this.AddColumn(13, "LOCAL_TYPE_NAME", imc.N, "LOCAL_TYPE_NAME");
      this.AddColumn(14, "MINIMUM_SCALE", imc.M, "MINIMUM_SCALE");
      this.AddColumn(15, "MAXIMUM_SCALE", imc.M, "MAXIMUM_SCALE");
      this.AddColumn(16, "SQL_DATA_TYPE", imc.M, "SQL_DATA_TYPE");
      this.AddColumn(17, "SQL_DATETIME_SUB", imc.M, "SQL_DATETIME_SUB");
      this.AddColumn(18, "NUM_PREC_RADIX", imc.A, "NUM_PREC_RADIX");
      this.AddColumn(19, "INTERVAL_PRECISION", imc.M, "INTERVAL_PRECISION");
      this.EnsureRows();
    }
    /// <summary>
    /// Returns a message, not the row: "The type 'N' is added." or "The type 'N' is not
    /// supported.". With 0, the messages of every listed code are concatenated without a separator.
    /// </summary>
    public string GetTypeInfo(int dataType)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Zero stands for all: 26 codes are tried in this order, and the supported ones add rows in
      // the same order.
      if (0 == dataType)
      {
        stringBuilder.Append(this.GetTypeInfo(1));
        stringBuilder.Append(this.GetTypeInfo(12));
        stringBuilder.Append(this.GetTypeInfo(-1));
        stringBuilder.Append(this.GetTypeInfo(-8));
        stringBuilder.Append(this.GetTypeInfo(-9));
        stringBuilder.Append(this.GetTypeInfo(-10));
        stringBuilder.Append(this.GetTypeInfo(5));
        stringBuilder.Append(this.GetTypeInfo(-6));
        stringBuilder.Append(this.GetTypeInfo(4));
        stringBuilder.Append(this.GetTypeInfo(-5));
        stringBuilder.Append(this.GetTypeInfo(7));
        stringBuilder.Append(this.GetTypeInfo(6));
        stringBuilder.Append(this.GetTypeInfo(3));
        stringBuilder.Append(this.GetTypeInfo(8));
        stringBuilder.Append(this.GetTypeInfo(-7));
        stringBuilder.Append(this.GetTypeInfo(-2));
        stringBuilder.Append(this.GetTypeInfo(-3));
        stringBuilder.Append(this.GetTypeInfo(-4));
        stringBuilder.Append(this.GetTypeInfo(2));
        stringBuilder.Append(this.GetTypeInfo(-11));
        stringBuilder.Append(this.GetTypeInfo(91));
        stringBuilder.Append(this.GetTypeInfo(92));
        stringBuilder.Append(this.GetTypeInfo(93));
        stringBuilder.Append(this.GetTypeInfo(9));
        stringBuilder.Append(this.GetTypeInfo(10));
        stringBuilder.Append(this.GetTypeInfo(11));
      }
      else
      {
        // Code that is missing from TypeRegistry, or that has no entry behind its lookup, adds no
        // row.
        TypeLookup<ExtendedType> lookup = TypeRegistry.c((ExtendedType) dataType);
        if (lookup != null && lookup.Q() != null)
        {
          BatchPartList row = new BatchPartList();
          row.Add((object) lookup.Q().b);
          row.Add((object) lookup.Q().F);
          // When keywords.G() is positive and below the registry size, it replaces that size. For
          // example, a cap of 8000 and a size of 2147483647 report 8000, while a cap of 0 or less
          // leaves the size untouched.
          if (this.keywords.G() <= 0 || lookup.Q().e <= this.keywords.G())
            row.Add((object) lookup.Q().e);
          else
            row.Add((object) this.keywords.G());
          row.Add((object) lookup.Q().j);
          row.Add((object) lookup.Q().h);
          row.Add((object) lookup.Q().A);
          row.Add((object) lookup.Q().x);
          row.Add((object) lookup.Q().V);
          row.Add((object) lookup.Q().S);
          // These nullable entry fields report 0 when empty, so their columns never receive null.
          row.Add(lookup.Q().W.HasValue ? (object) lookup.Q().W.Value : (object) 0);
          row.Add((object) lookup.Q().l);
          row.Add(lookup.Q().t.HasValue ? (object) lookup.Q().t.Value : (object) 0);
          row.Add((object) lookup.Q().y);
          row.Add(lookup.Q().m.HasValue ? (object) lookup.Q().m.Value : (object) 0);
          row.Add(lookup.Q().J.HasValue ? (object) lookup.Q().J.Value : (object) 0);
          row.Add((object) lookup.Q().d);
          row.Add(lookup.Q().n.HasValue ? (object) lookup.Q().n.Value : (object) 0);
          row.Add(lookup.Q().mou.HasValue ? (object) lookup.Q().mou.Value : (object) 0);
          row.Add(lookup.Q().mov.HasValue ? (object) lookup.Q().mov.Value : (object) 0);
          this.AddRow(row);
          stringBuilder.Append(string.Format("The type '{0}' is added.", (object) dataType));
        }
        else
          stringBuilder.Append(string.Format("The type '{0}' is not supported.", (object) dataType));
      }
      return stringBuilder.ToString();
    }
    /// <summary>
    /// Reports no outcome, unlike GetTypeInfo, and an empty descriptor array adds no rows. The
    /// descriptors are built with the driverKeywords argument, but the size cap reads
    /// this.keywords.
    /// </summary>
    public void AddTypeRows(int dataType, PPV[] values, int version, DriverKeywords driverKeywords)
    {
      ColumnInfo4[] types = AttributeMapper.f(values, dataType, version, driverKeywords);
      foreach (ColumnInfo4 type in types)
      {
        BatchPartList row = new BatchPartList();
        int columnSize = type.f();
        // Applies the same cap rule as GetTypeInfo: a positive keywords.G() below the descriptor's
        // size replaces it.
        bool flag = this.keywords.G() <= 0 || type.f() <= this.keywords.G();
        if (!flag)
          columnSize = this.keywords.G();
        short searchable = type.y();
        // Descriptors whose G() is -1 or -10 report SEARCHABLE as 3, whatever y() returns.
        if (type.G() == -1 || type.G() == -10)
          searchable = (short) 3;
        // Values follow DefineColumns order. Vr() and Vc() land in SQL_DATETIME_SUB and
        // NUM_PREC_RADIX, the same descriptor methods ColumnsTable.BuildColumnRow uses for those
        // columns.
        row.Add((object) type.e());
        row.Add((object) type.G());
        row.Add((object) columnSize);
        row.Add((object) type.X());
        row.Add((object) type.T());
        row.Add((object) type.r());
        row.Add((object) type.c());
        row.Add((object) type.o());
        row.Add((object) searchable);
        row.Add((object) type.D());
        row.Add((object) type.z());
        row.Add((object) type.Ve());
        row.Add((object) type.VG());
        row.Add((object) type.Vf());
        row.Add((object) type.VX());
        row.Add((object) type.VT());
        row.Add((object) type.Vr());
        row.Add((object) type.Vc());
        row.Add((object) type.Vo());
        this.AddRow(row);
      }
    }
  }
}
