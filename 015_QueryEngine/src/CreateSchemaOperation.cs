using System;
using QueryEngine;
using QueryEngine.yro;

namespace QueryEngine
{
	/// <summary>
	/// stored procedure CreateSchema
	/// </summary>
	internal class CreateSchemaOperation : IStatementBuilder
	{
		/// <summary>
		/// Returns the info block that declares this operation's inputs and output; TableName and
		/// FileName are the only required inputs.
		/// </summary>
		public string GetStatement()
		{
			string stproc =   
				"<rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n" +
				"  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n" +
				"  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>\r\n" +
				"  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n" +
				"  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n" +
				"  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n" +
				"  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n" +
				"  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n" +
                "  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n" +

				"  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>\r\n" +
				"</rsb:info>";
			return stproc;
		}

		/// <summary>
		/// Order matters: the schema text is built fully before anything is written, so a failure
		/// while building leaves no file behind.
		/// </summary>
		public virtual void SetStatement(IDocumentNode ipot)
		{
			// Get the schema string.

			string text = BuildSchemaText(ipot);

			// Write to the file.

			StringHelper.W(ipot, text, ipot.hI("FileName"), false);

			// OUTPUT the result.

			ipot.Nl("result", "success");

		    // finish process

		    ipot.hh();
		}

		/// <summary>
		/// get schema string from a specified table.
		/// </summary>
		/// <returns>schema string</returns>
		private string BuildSchemaText(IDocumentNode ipot)
		{
			IConnectionContext ipum = (IConnectionContext)ipot.hb("connection");

			// get details of the table

			string tableName = ipot.hI("TableName");

			// Any exception from toggling the ignore flag is caught and stored here, so a failure
			// to set it never stops schema generation.
			System.Exception e;
			try
			{
				// Sets the flag only around the metadata and column lookups below; it is set back
				// to "false" once they return.
				ipum.SetDefault("_ignore_generateschemafiles","true");
            }
			catch(System.Exception ex)
			{
				e = ex;
			}


			MetadataRecord db;
			ColumnDefinition[] ss;
			try
			{
				db = ConnectionHelper.d(ipot, tableName, true);

				// When FileName is given, the table name inside the schema becomes the file's name
				// instead of TableName.
				db = this.ApplyFileName(db, ipot.hI("FileName"));

				ss = ConnectionHelper.t(ipum, tableName);
			}
			finally
			{
				try
				{
					// Resets the flag set above, also when either lookup before this throws.
					ipum.SetDefault("_ignore_generateschemafiles","false");
				}
				catch(System.Exception ex)
				{
					e = ex;
				}
			}


			IEntry dpa = ipot.hQ();

			// attributes

			string[] attn = ipot.hP().hh("rsdattr:*");
			// Copies each input named "rsdattr:xxx" into the schema attributes as "xxx", with the
			// prefix cut off.
			for(int i = 0; i < attn.Length; i++)
			{
				string fn = attn[i];
				dpa.sh(TextUtil.M(fn, "rsdattr:".Length), ipot.hI(fn));
			}

			// Names are simplified only when both the SimplifyNames input and the UseSimpleNames
			// connection setting allow it; each defaults to true when unset.
			bool simplifynames = StringHelper.mg(ipot.hI("SimplifyNames"),true);
			if (simplifynames)
			{
				simplifynames = StringHelper.mg(ipum.ResolveConnection("UseSimpleNames"),true);
			}

			string returnstring = ConnectionHelper.P(
				db,
				ss,
				dpa,
                ipot.hI("GetOp"),
                ipot.hI("PostOp"),
				ipot.hI("MergeOp"),
				ipot.hI("DeleteOp"),
                ipot.hI("GetDeletedOp"),
				simplifynames);

			return returnstring;
		}

		/// <summary>
		/// When the file name is specified, the TABLE name is a file name.
		/// Set the fileName as a TABLE name.
		/// </summary>
		/// <param name="dto">Database Object</param> 
		/// <param name="fileName">file name is specified in stored procedure.</param> 
		/// <returns>schema object</returns> 
		public MetadataRecord ApplyFileName(MetadataRecord dto, string fileName)
		{
			// No file name given: the record is returned unchanged.
			if (StringHelper.Ev(fileName))
			{
				return dto;
			}

			// If the name can't be derived from the path, the original record is kept instead of
			// failing the operation.
			try
			{
				// Get the file name from a path.
				string tablename = StringHelper.EF(fileName);

				// Rebuilds the record with every field copied from the input except the table
				// name.
				return MetadataRecord.q(dto,
					dto.W(),
					dto.F(),
					tablename,
					dto.j(),
					dto.t(),
					dto.o(),
					dto.B());
			}
			catch(System.Exception)
			{
				return dto;
			}
		}
	}
}
