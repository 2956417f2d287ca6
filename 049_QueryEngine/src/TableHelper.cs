/*
 * Runs table operations through a provider: an existence check by column metadata lookup, DROP
 * TABLE, a delete built from an AlterTableStatement2, and SELECT *, plus conversion of column
 * metadata into a ColumnDefinition2. The SQL-issuing methods build text with a FormulaPrinter,
 * open a handle with provider.Pj and execute it with provider.yj. Drop and delete release both the
 * connection and the handle, while select releases only the handle and returns the connection.
 * GetBuilder keeps one printer in SharedBuilder for drop and select, and DeleteRecords creates its
 * own.
 */
using System;
using System.Security.Cryptography;

using aqH = System.Data.OleDb.OleDbConnection;
using Udj = System.Data.OleDb.OleDbCommand;
using Vzh = System.Data.OleDb.OleDbDataReader;
using hLs = System.Data.OleDb.OleDbDataAdapter;
using System.Xml.XPath;
using System.Web;

using MiU = System.Data.Common.DbDataReader;

namespace QueryEngine
{
	internal class TableHelper
	{
		private static FormulaPrinter GetBuilder()
		{
			// The printer is created on first use, and later calls return that same instance.
			if(SharedBuilder==null)
				SharedBuilder=FormulaPrinter.C();

			return SharedBuilder;
		}

		public static bool TableExists(BaseProvider provider,QueryField table)
		{
			try
			{
				// A non-empty metadata result means the table exists; a null or empty result, or
				// any exception, gives false.
				ColumnMetadata[] r=provider.TQ(table.GetSchemaName(),table.GetTableName(),table.GetColumnName());

				return r!=null && r.Length>0;
			}
			catch(Exception)
			{
				return false;
			}
		}

		public static void DropTable(BaseProvider provider,QueryField table)
		{
			DropTableIfExists(provider,table,true);
		}

		public static void DropTableIfExists(BaseProvider provider,QueryField table,bool ifExist)
		{
			// DropTable passes true, so it skips missing tables; passing false issues the DROP
			// without checking.
			if(ifExist && !TableExists(provider,table))
				return;

			ConnectionHandle handle=null;DbConnection2 connection=null;
			try
			{
				string sql="DROP TABLE "+GetBuilder().MR(table);
				handle=provider.Pj(new SessionContext(SqlText.g(sql),1));
				connection=provider.yj(handle,null,2);
			}
			finally
			{
				// Close errors are swallowed so that a failing close neither hides an earlier
				// exception nor skips the handle release.
				if(connection!=null) {try{connection.HH();}catch(Exception){;}}
				if(handle!=null) {try{handle.KU();}catch(Exception){;}}
			}
		}


		public static void DeleteRecords(BaseProvider provider,QueryField table,QueryField column)
		{
			FormulaPrinter g=FormulaPrinter.C();

			AlterTableStatement2 s=new AlterTableStatement2((SqlDialect2)null);
			s.xr(table);
			s.R(new ColumnCondition(column.GetColumnName()));

			ConnectionHandle handle=null;DbConnection2 connection=null;
			try
			{
				string sql=g.MW(s);

				handle=provider.Pj(new SessionContext(SqlText.g(sql),1));
				connection=provider.yj(handle,null,0);
			}
			finally
			{
				if(connection!=null) {try{connection.HH();}catch(Exception){;}}
				if(handle!=null) {try{handle.KU();}catch(Exception){;}}
			}
		}

		public static DbConnection2 SelectRecords(AdapterOptions options,BaseProvider provider,QueryField tn,string wc,DataValueCollection ep)
		{
			string sql="SELECT * FROM "+GetBuilder().MR(tn);

			// A null or empty clause gives an unfiltered SELECT, and wc is appended as raw SQL
			// text.
			if(wc!=null && !wc.Equals(""))
				sql+=" WHERE "+wc;

			ConnectionHandle handle=provider.Pj(new SessionContext(SqlText.g(sql),1));
			DbConnection2 connection=null;
			try
			{
				connection=provider.yj(handle,ep,2);
			}
			finally
			{
				// Only the handle is released here, so the caller owns the returned connection and
				// must close it.
				handle.KU();
			}

			return connection;
		}

		public static ColumnDefinition2 ReadColumnInfo(ColumnMetadata c)
		{
			ColumnDefinition2 o=new ColumnDefinition2();

			int ct=c.GetPrecision();

			// The display name stands in when the table name is null.
			o.u=c.GetTableName()==null  ?  c.GetDisplayName()  :  c.GetTableName();
			o.fey=DataTypeMapper.n(ct);
			o.fez=c.IsUnique();
			o.G=c.IsHidden();
			o.T=false;

			// The type code picks the size source: for example, 2 uses the field size, 5 or 6 use
			// the store index, and any other code uses the max length.
			switch(ct)
			{
				case 2:
				case 7:
				case 8:
				case 10:
				case 11:
				case 12:
				case 15:
				o.o=c.GetFieldSize()+"";break;

				case 5:
				case 6:
				o.o=c.GetStoreIndex()+"";break;

				default:
				o.o=c.GetMaxLength()+"";
				break;
			}

			int i=c.GetStoreIndex();

			// With store index 255, a numeric ProviderType facet of 9 or 17 turns it into 4. An
			// empty, non-numeric or other facet leaves 255.
			if(i==255)
			{
				string ptt=c.GetFacetValue("ProviderType");

				if(!StringUtil.yv(ptt))
				{
					int x;

					if(int.TryParse(ptt,out x))
					{
						switch(x)
						{
							case 9:
							case 17:
							i=4;
							break;
						}
					}
				}
			}

			o.i=i+"";

			return o;
		}

		/// <summary>
		/// This field is public, so callers may assign it, and GetBuilder replaces it only while it
		/// is null.
		/// </summary>
		public static FormulaPrinter SharedBuilder=null;
	}
}
