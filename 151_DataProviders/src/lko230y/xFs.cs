/*
 * Encodes SQL for an xFn connection as a pO subclass. It drops the catalog from table names unless
 * needCatalog is set and maps column types to Databricks names. For xFJ and xFx operations it
 * encodes the column list itself, saving and restoring azt and azs around the work.
 */
using System;
namespace lko230y {
	internal class xFs : pO {	// encode SQL
		
		internal xFn R;
		private xFT tableMapper = null;
		private bool keepCharTypes;
		private bool needCatalog;
		
		public xFs(xFn connection, bool needCatalog) {
			this.R = connection;
			this.keepCharTypes = false;
			this.needCatalog = needCatalog;
		}
		
		public void U(xFT tableMapper) {
			this.tableMapper = tableMapper;
			// U must be given a non-null mapper; its F() decides whether CHAR and VARCHAR stay as
			// they are.
			keepCharTypes = tableMapper.F();
		}
		
		protected override bool Os(FcE obj) {
			if (obj is xFJ || obj is xFx) {
				bool handled = false;
				// The current azt and azs are pushed onto azu as an FVV and restored from it
				// afterwards, so the outer operation sees them unchanged.
				azu.R(new FVV(azt, azs));
				azt = obj;
				e(obj);
				xFJ operation = (xFJ)obj;
				FcD<FcZ> columns = operation.F();
				FcD<FcZ> encodedColumns = this.OE<FcZ>(columns);
				operation.S(encodedColumns);
				handled = true;
				FVV backup = azu.B();
				azs = backup.C;
				azt = backup.Y;
				return handled;
			}
			return base.Os(obj);
		}
		
		protected override FDU OE(FDU obj) {
			if (obj.d() != null)
				obj = new FDU(this.needCatalog ? obj.d() : null, obj.U(), obj.m(), obj.G(), obj.X(), obj.e(), obj.A(), obj.h(), obj.QQ());
			return base.OE(obj);
		}
		
		protected override FcZ OE(FcZ obj) {
			FcZ bo = null;
			string type = aE.Fi(obj.J);
			bool parameter_is_decimal_type = false;
			// For example, VARCHAR with keepCharTypes false becomes STRING and its F is cleared;
			// with keepCharTypes true it keeps both its type and F through
			// parameter_is_decimal_type.
			if (type.Equals("BIT"))
				obj.J = "BOOLEAN";
			else if (type.Equals("TIME") || type.Equals("DATETIME"))
				obj.J = "TIMESTAMP";
			else if (type.Equals("CHAR") || type.Equals("VARCHAR")) {
				if (keepCharTypes)
					parameter_is_decimal_type = true;
				else
					obj.J = "STRING";
			} else if (type.Equals("NVARCHAR") || type.Equals("TEXT")
				|| type.Equals("LONGTEXT") || type.Equals("UUID"))
				obj.J = "STRING";
			else if (type.Equals("VARBINARY") || type.Equals("LONGVARBINARY") 
				|| type.Equals("BLOB"))
				obj.J = "BINARY";
			// F survives only for DECIMAL, NUMERIC and DEC, or for CHAR and VARCHAR kept through
			// keepCharTypes.
			if (!(type.Equals("DECIMAL") || type.Equals("NUMERIC") 
				|| type.Equals("DEC") || parameter_is_decimal_type))
				obj.F = "";
			bo = base.OE(obj);
			return bo;
		}
		
	}
}
