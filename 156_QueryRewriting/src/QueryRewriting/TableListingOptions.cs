/*
 * Declares an internal class whose only member is an empty public constructor, so it carries no
 * data or behavior.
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
	internal class TableListingOptions {
		public TableListingOptions() {
		}
	}
} // QueryRewriting
