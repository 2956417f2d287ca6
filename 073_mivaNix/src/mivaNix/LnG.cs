/*
 * Sets the "entityset" input and collects result rows into ctg. v picks the "entityset" value: it
 * uses the "tablename" input, or else the "table" value of the "_query" object from the
 * "language.service" service. It then clears ctg, passes a new LGq with ctj and this object to
 * b.Xq, and calls Q. ih casts each item it receives to LkJ and appends the row from I() to ctg. gD
 * returns fixed info markup that lists the inputs and outputs.
 */
using System;
using System.Data.Common;
using System.Web;
#region Using Directives
#endregion

using CancelEventArgs = System.ComponentModel.CancelEventArgs;

using TORTETEC;

namespace mivaNix
{
	class LnG :  Lnc,  So,  EX
	{
		public  void  iC (LJu  b)
		{
			// The inherited v runs first, through the base qualifier. The unqualified call on the
			// next line goes to the v declared in this class.
			base.v(b);
			v(b);
		}
		
		public  void  v (LJu  b)
		{
			LwE language=((LwE)cti.lX("language.service"));
			LkY query=language.CM("_query");
			bool noTable=Lck.em(ctj.lz("tablename"));
			
			// When Lck.em returns false for tablename, that value becomes entityset. Otherwise the
			// "table" value of the "_query" object is used, so an explicit table name takes
			// precedence.
			if(!noTable)
			{
				ctj.gh("entityset",ctj.lz("tablename"));
			}
			else
			{
				ctj.gh("entityset",query.lz("table"));
			}
			// ctg is cleared just before b.Xq, so rows appended by ih during this call start from
			// an empty list.
			ctg.Clear();
			
			b.Xq(new LGq(), ctj, this);
			Q();
		}
		
		public  string  gD ()
		{
			LbY info=new LbY();
			info.hM("<rsb:info                     desc='Returns the columns for a specified table.'>");
			info.hM("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
			info.hM("<input name='*'               desc='Various connection string properties, which may change.' />");
			info.hM("<output name='EntityName'                 desc='The underlying entity name.' />");
			info.hM("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
			info.hM("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
			info.hM("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
			info.hM("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
			info.hM("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
			info.hM("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
			info.hM("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
			info.hM("<output name='Description'                desc='The description of the column.' />");
			info.hM("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
			info.hM("</rsb:info>");
			return info.ToString();
		}
		
		public  void  ih (LkY  b)
		{
			LJm row=((LkJ)b).I();
			ctg.Add(row);
		}
	}
}
