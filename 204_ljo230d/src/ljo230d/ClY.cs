/*
 * Lists index columns for the catalog, schema and table named in the statement. CX sets four flags
 * on a Kz options object, asks the provider for index entries, and copies each entry into a
 * 10-column row indexed by the static fields. A failed lookup yields an empty table unless N
 * reports that the exception must propagate.
 */
using System;
using System.Data.Common;

namespace ljo230d {
internal sealed  class ClY  : CFB
{ 
	public static readonly int N         = 0; 
	public static readonly int C     = 1; 
	public static readonly int u      = 2; 
   public static readonly int I       = 3; 
   public static readonly int m      = 4; 
	public static readonly int S     = 5; 
   public static readonly int Y  = 6; 
   public static readonly int F        = 7; 
   public static readonly int l  = 8; 
   public static readonly int v = 9; 
 
 
   public ClY()   : base("sys_indexes") {}

   public override void kh() {
      cct = 10;
      ccu = new Clt[0];
      O = new uNu[this.cct + this.ccu.Length];
      O[ClY.N] = this.o(ClY.N, "CatalogName", 255); 
      O[ClY.C] = this.o(ClY.C, "SchemaName", 255);
      O[ClY.u] = this.o(ClY.u,"TableName",512); 
      O[ClY.I] = this.o(ClY.I,"IndexName",255); 
      O[ClY.m] = this.o(ClY.m,"ColumnName",255); 
      O[ClY.S] = this.V(ClY.S,"IsUnique"); 
      O[ClY.Y] = this.V(ClY.Y,"IsPrimary"); 
      O[ClY.F] = this.a(ClY.F,"Type"); 
      O[ClY.l] = this.o(ClY.l,"SortOrder",255); 
      O[ClY.v] = this.a(ClY.v,"Ordinal_Position"); 
 
      base.kh();
   }
 
	public override Car<ICF> CX(PG connection, CoN statement, uCN arguments) {
      oC provider = (oC)((CFx)connection).qp(); 
      string catalog = c(statement,"CatalogName",arguments); 
      string schema = c(statement,"SchemaName",arguments); 
      string tableName = c(statement,"TableName",arguments);

      // Each flag on Kz is set explicitly, so none of the values used by provider.d depends on the
      // Kz constructor.
      Kz options = new Kz();
      options.K = false;
      options.x = false;
      options.Q = true;
      options.h = true;
      uNa[] indexes = null;
      try {
         indexes = provider.d(catalog, schema, tableName, options);
      } catch (System.Exception ex) {
         if (N(connection, ex))
            throw;
      }

      if (indexes == null)
         return new Car<ICF>();

      Car<ICF> result = new Car<ICF>();
      for (int i = 0; i < indexes.Length; i++) {
         uNa row = indexes[i];
         IIv values = new IIv(this.O.Length);
         values.P(this.O.Length);

         // String values are passed as objects, while the flags, Type and Ordinal_Position below
         // are turned into text by concatenating string.Empty.
         values.e(ClY.N,(object)row.V());
         values.e(ClY.C,(object)row.K());
         values.e(ClY.u,(object)row.B());
         values.e(ClY.I,(object)row.a());
         values.e(ClY.m,(object)row.r());
         values.e(ClY.S,row.i()+ string.Empty);
         values.e(ClY.Y,row.Y()+ string.Empty);
         values.e(ClY.F,row.F()+ string.Empty);
         values.e(ClY.l,(object)row.w());
         values.e(ClY.v,row.x()+ string.Empty);

         ICF record = new ICl(new uzx(string.Empty, new ICS(false, this.p, values, null)), true);
         result.Add(record);
      }

      return result;
	}
	}

}
