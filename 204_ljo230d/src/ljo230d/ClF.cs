/*
 * Builds the 19-column table of connection properties for the platform named in the statement,
 * listing entries from CN.K(platform) with their current values from the connection's provider. kh
 * lays out one column slot per static index, and CX writes each row through values.e with the same
 * indices, so every value lands in its own column. When IsSessionProperty evaluates true, only
 * entries flagged at field 13 are returned, and most of their columns hold fixed text. Otherwise
 * every entry is a candidate and must pass a hidden-name check, value masking and an optional
 * Visible filter. A null from CN.K yields an empty table in both branches.
 */
using System;
using System.Data.Common;

namespace ljo230d {
internal sealed  class ClF  : CFB
{ 
	/// <summary>
	/// Column positions: each value is both the slot in O that kh assigns and the index that
	/// values.e writes in CX, so renumbering a field means changing both places and cct.
	/// </summary>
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
   public static readonly int P  = 10;
   public static readonly int J = 11; 
   public static readonly int G   = 12; 
   public static readonly int r       = 13; 
	public static readonly int a    = 14; 
   public static readonly int D = 15; 
   public static readonly int E = 16; 
   public static readonly int Q   = 17; 
   public static readonly int t = 18; 
 
   public ClF()   : base("sys_connection_props") {}
 
   public override void kh() {
      // cct must match the number of index fields (0 to 18), and ccu is empty, so O has exactly 19
      // slots; an index of 19 or more would throw when assigned.
      cct = 19;
      ccu = new Clt[0];
      O = new uNu[this.cct + this.ccu.Length];
      O[ClF.N] = this.o(ClF.N,"Name",255); 
      O[ClF.C] = this.o(ClF.C,"ShortDescription",2000); 
      O[ClF.u] = this.o(ClF.u,"Type",255); 
      O[ClF.I] = this.o(ClF.I,"Values",2000); 
      O[ClF.m] = this.o(ClF.m,"Default",2000); 
      O[ClF.S] = this.o(ClF.S,"Category",255); 
      O[ClF.Y] = this.V(ClF.Y,"Required"); 
      O[ClF.F] = this.o(ClF.F,"Value",2000); 
      O[ClF.l] = this.o(ClF.l,"IsSessionProperty",255); 
      O[ClF.v] = this.o(ClF.v,"Sensitivity",255); 
      O[ClF.P] = this.o(ClF.P, "PropertyName", 255);
      O[ClF.J] = this.c(ClF.J, "Ordinal");
      O[ClF.G] = this.c(ClF.G, "CatOrdinal");
      O[ClF.r] = this.o(ClF.r, "Hierarchy", 255);
      O[ClF.a] = this.V(ClF.a, "Visible");
      O[ClF.D] = this.o(ClF.D, "ETC", 2000);
      O[ClF.E] = this.s(ClF.E, "platform", 20); 
	   O[ClF.Q] = this.o(ClF.Q,"alias",2000); 
      O[ClF.t] = this.V(ClF.t,"usercredential"); 
 
      // Called only after every slot of O has been filled.
      base.kh();
   }
 
	public override Car<ICF> CX(PG connection, CoN statement, uCN arguments) {
      oC provider = (oC)((CFx)connection).qp(); 

      ICF record = null;
      Car<ICF> table = new Car<ICF>();
      // The platform chosen here selects which property list CN.K returns, in both branches below.
      string platform = vE.pm(c(statement, "platform", arguments), "ado");
      bool sessionOnly = vE.pl(c(statement,"IsSessionProperty",arguments),false);

      // This branch ignores the Visible argument and hidden names, and builds every column from
      // constants except Name, Value and PropertyName.
      if (sessionOnly) {
         zP properties = CN.K(platform);
         if (properties == null)
            return new Car<ICF>();
         
         while (properties.P()) {

            // An entry is skipped unless vE.pl, given false as its fallback, evaluates its field
            // 13 as true, so only session properties are listed.
            if (!vE.pl(properties.P(13), false))
               continue;

            string propertyName = properties.P(0);
            // The provider value is used as-is here; the masking applied in the other branch does
            // not run for session properties.
            string propertyValue = provider.ER(propertyName);
            IIv values = new IIv(this.O.Length);
            values.P(this.O.Length);
            values.e(ClF.N, propertyName);
            values.e(ClF.C, "This is a session property, used to save information about this connection.");
            values.e(ClF.u, "String");
            values.e(ClF.I, string.Empty);
            values.e(ClF.m, string.Empty);
            values.e(ClF.S, string.Empty);
            values.e(ClF.Y, "false");
            values.e(ClF.F, propertyValue);
            values.e(ClF.l, "true");
            values.e(ClF.v, (object)null);
            values.e(ClF.P, propertyName);
            values.e(ClF.J, (object)null);
            values.e(ClF.G, (object)null);
            values.e(ClF.r, (object)null);
            values.e(ClF.a, "false");
            values.e(ClF.D, (object)null);
            values.e(ClF.Q, string.Empty);
            values.e(ClF.t, "false");
            
            record = new ICl(new uzx(string.Empty, new ICS(false, this.p, values, null)), true);
            table.Add(record);
         
         }
      }
      else {
         // A null result means no Visible filtering is applied below.
         String[] visible = r(statement, "Visible", arguments);
         zP properties = CN.K(platform);
         if (properties == null)
            return new Car<ICF>();
         String[] allowed = null;
         // When vE.pb matches "apiserver" against the platform, RTK becomes the only name that may
         // bypass the hidden-name and Visible filters.
         if (vE.pb("apiserver", platform)) {
            allowed = new string[] { "RTK" };
         }

         while (properties.P()) {
            string name = properties.P(0);
            bool isSession = vE.pl(properties.P(13), false);
            // A name for which provider.Km holds is dropped unless vE.pj finds it in allowed; when
            // allowed is null, every such name is dropped.
            if (provider.Km(name)) {
               if (allowed == null || vE.pj(allowed, name) == -1)
                  continue;
            }

            string value = null;

            // A non-session property for which KW or Kd holds shows the fixed mask instead of its
            // value, while a session property always shows the provider value.
            if (!isSession && (provider.KW(name) || provider.Kd(name))) {
               value = "*****";
            }
            else {
               value = provider.ER(name);
            }

            if (visible != null)
            {
               // Example: with visible = {"true"}, an entry whose K() is false gives "false",
               // vE.pj returns -1, and the row is skipped unless its name is RTK under apiserver.
               if (vE.pj(visible, properties.K() ? "true" : "false") == -1)
               {
                  if (allowed == null || vE.pj(allowed, name) == -1)
                     continue;
               }
            }

            IIv values = new IIv(this.O.Length);
            values.P(this.O.Length);
            // Fields are not read in order: Values comes from field 4, Default from field 3,
            // Visible from field 8 and usercredential from field 18.
            values.e(ClF.N, properties.P(1));
            values.e(ClF.C, properties.P(5));
            values.e(ClF.u, properties.P(2));
            values.e(ClF.I, properties.P(4));
            values.e(ClF.m, properties.P(3));
            values.e(ClF.S, properties.P(7));
            values.e(ClF.Y, properties.P(6));
            values.e(ClF.F, value);
            values.e(ClF.l, properties.P(13));
            values.e(ClF.v, properties.P(9));
            values.e(ClF.P, name);
            string ordinal = properties.P(10);
            // When vE.qq holds for the raw ordinal string, null is stored instead of the string;
            // CatOrdinal below follows the same rule.
            values.e(ClF.J, vE.qq(ordinal) ? null : ordinal);
            string categoryOrdinal = properties.P(11);
            values.e(ClF.G, vE.qq(categoryOrdinal) ? null : categoryOrdinal);
            values.e(ClF.r, properties.P(12));
            values.e(ClF.a, properties.P(8));
            values.e(ClF.D, properties.P(14));
            values.e(ClF.Q, properties.P(15));
            values.e(ClF.t, properties.P(18));

            record = new ICl(new uzx(string.Empty, new ICS(false, this.p, values, null)), true);
            table.Add(record);
         }
      }

      return table;
	}
	}

}
