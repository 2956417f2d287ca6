/*
 * Routes a table-listing request based on connection settings. When neither Views nor Tables is
 * given and TableMode equals the change-data-capture key, it hands a TableViewBuilder to the
 * context. Other modes run SapTableListing and then QueryTableReader on the same context. When
 * either list is given, only SapTableListing runs.
 */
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
	class TableRequestRouter : SapMetadataBase,  IKeyProvider2 {
		
		public string GetKeyText() {
			string ct = "";
			return ct;
		}
		
		public void ApplyKey(RequestContext context) {
			// The connection comes from the context entry named "connection"; the cast throws if
			// that entry holds another type.
			Connection connection = (Connection)context.Bn("connection");
			
			if (StringUtil2.CZ(connection.GetSettingString("Views")) && StringUtil2.CZ(connection.GetSettingString("Tables"))) {
				string tableMode = connection.GetSettingString("TableMode");
				if (StringUtil2.uQ(tableMode, SapMetadataBase.ChangeDataCaptureKey)) {
					context.rB(new TableViewBuilder(), context.eh());
				} else {
					new SapTableListing().Initialize(context);
					new QueryTableReader().Initialize(context);
				}
			} else {
				new SapTableListing().Initialize(context);
			}
		}
        
	} // TableRequestRouter
} // QueryRewriting
