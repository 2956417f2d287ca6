/*
 * Chooses how to read a requested table from its type. It builds the table info from the context
 * and reads its other:saptabletype value, which SapTableListing sets to "SAPTable" for every row
 * it lists. A TablePageReader handles that case, and any other value goes to SapWorkspaceQuery.
 */
using System;
using System.Security.Cryptography;
using System.Data.Common;
using EvdeFen.Diagnostics;
using EvdeFen.ILMerge;
using EvdeFen.Sql;
using EvdeFen.Sql.ExceptionGrouping;
using EvdeFen.Sql.InfoSchema;
using EvdeFen.MDL;
using EvdeFen.Sql.ResultSet;
using EvdeFen.Sql.Texts;
using EvdeFen.Sql.Translation;
using EvdeFen.Sql.Extensions;
using EvdeFen.Unsupported.Framework;
using EvdeFen.Unsupported.Framework.Parser;
using SMD = EvdeFen.Sql.Texts.SystemMessageDictionary;

namespace QueryRewriting {
	class TableTypeDispatcher : SapMetadataBase, IKeyProvider2 {
		
		public string GetKeyText() {
			string ct = "";
			return ct;
		}

		public void ApplyKey(RequestContext context) {
			TableInfo table = this.BuildQueryTable(context);
			
			string tableClass = table.vs("other:saptabletype");
			
			// string.Equals is ordinal and case-sensitive, so a value such as "sapTable" would
			// take the view path.
			if (StringUtil2.CZ(tableClass) || tableClass.Equals("SAPTable")) {
				// Performing for a TABLE
				
				new TablePageReader().ApplyKey(context);
			} else {
				// Performing for a VIEW
				new SapWorkspaceQuery().RunWorkspaceQuery(context);
			}
			
		}
        
	} // TableTypeDispatcher
} // QueryRewriting
