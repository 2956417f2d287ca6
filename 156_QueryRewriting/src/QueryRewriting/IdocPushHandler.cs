/*
 * Pushes an IDoc file named in the request. It loads the connection settings, reads the IDocFile
 * value and throws a wrapped error record if the path fails its checks. Otherwise it logs a
 * disk-IO trace event and hands a new SapIDocPushCommand, with the request context, to the
 * execution host.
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
	class IdocPushHandler : SapMetadataBase, IKeyProvider2, IReportVisitor {

		/// <summary>
		/// Returns null, while the other key providers in this namespace return an empty string.
		/// </summary>
		public string GetKeyText() {
			string ct = null;
			return ct;
		}

		/// <summary>
		/// Initialize runs first so the connection settings are loaded before the file path is read
		/// and the trace event is reported.
		/// </summary>
		public void ApplyKey(RequestContext context) {
			// Load up the connection configuration settings
			Initialize(context);
			// Get the idoc location
			string file = RequestContext.Br("IDocFile");
			
			// Test the file Location first
			if (StringUtil2.CZ(file) || !StringUtil2.D(file)) {
				EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder builder = new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder();
				// Both {0} placeholders are filled from the single argument, so the path appears
				// twice in the message.
				var message = "The IDoc file [{0}] does not exist or the driver does not have access to the specified path [{0}].";
				object[] args = new object[1];
				args[0] = file;
				throw ExceptionConverter.WrapRecord(builder.WithMessageFormat(message, args).BuildRecord());
			}
			
			Connection.ReportEvent(TraceFlags.DiskIo, "PushIDoc");
			((IExecutionHost)context).rB(new SapIDocPushCommand(), RequestContext);
		}
			
		
		public void Visit(ResultRow row) {
		}
	} // IdocPushHandler
} // QueryRewriting
