/*
 * Records query processing as a nested XML trace. Each call routed through WriteOperation starts
 * an op entry and pushes a TraceOperation, and CompleteResult ends the current one and returns to
 * its parent, so the two must pair up. The XmlTraceWriter is created on the first operation,
 * writing into traceFile when one is set, and the tracing root is opened then. Once the outermost
 * operation completes, readingResult marks later operations as reading result until a new writer
 * resets it. Writer access happens under SyncRoot, a static lock shared by all instances.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace QueryRewriting {
	internal class QueryTraceWriter : IQueryTracer {
		private XmlTraceWriter writer;
		private TraceOperation operation;
		private int operationCount;
		
		/// <summary>
		/// Only an operation with this id gets its result set written on completion; ids come from
		/// operationCount and start at 1.
		/// </summary>
		private readonly int resultOperationId;
		private readonly String traceFile;
		private bool readingResult;
		
		private static readonly Object SyncRoot = new object();

        /// <summary>
        /// Tags the operation with the instance number and the new-query flag as extra attributes.
        /// </summary>
        public void WriteNewQuery(CacheRequest request, String data, bool newQuery, int instance) {


            WriteOperation(request, null, data, new String[] { "instance", "new_query" }, 
                new String[] { StringUtil2.CS(instance) , StringUtil2.CD(newQuery) });
        }

        public void WriteStatement(CacheRequest request, String data) {

            WriteOperation(request, null, data);
        }

        public void WriteSlice(CacheRequest request, String data, int index) {

            WriteOperation(request, null, data, new String[] { "slice" }, new String[] { StringUtil2.CS(index) });
        }

		public void WriteBlock(QueryNode query, String data) {
			
			WriteOperation(null, query, data);
		}
		
		public void WriteText(String data) {
			
			WriteOperation(null, null, data);
		}
		
		/// <summary>
		/// Does nothing when no operation is open. On success it writes the result set only for the
		/// result operation. On an error it writes an exception entry with its type and details
		/// when xq yields a non-empty value. In both cases it then ends the op entry and moves to
		/// the parent operation.
		/// </summary>
		public void CompleteResult(Exception error, IItemCollection result) {
			
			lock (SyncRoot) {
				if (operation == null)
					return;

                if (result != null && error == null) {
					
					int id = operation.GetId();
					
					if (id == resultOperationId)
						WriteResultSet(result);

                } else if (error != null) {

					String type = StringUtil2.xq(error);

					if (!StringUtil2.CZ(type)) {

						writer.F("exception", "");
						writer.c("type", "", error.ToString());

						writer.II(type);

						writer.CD();
					}
				}
				
				writer.CD();
				
				// Reaching the top clears operation, so the following operations are tagged
				// reading result.
				operation = operation.ReturnToParent();

                if (operation == null)
					readingResult = true;
			}
		}
		
		public void WriteKindMessage(String data, LogLevel type) {
			
			WriteMessage(data, type, -1);
		}

        public void WriteSliceMessage(int index, String data) {

            WriteMessage(data, LogLevel.slice, index);
        }

        /// <summary>
        /// Without chains, GetCertificates is listed once under Unsupported_Elements; with chains,
        /// one Unsupported_Elements entry carrying a rank attribute is written per key. When both
        /// are null, only the Evaluation_Result entry is written and ended before returning.
        /// </summary>
        public void WriteEvaluation(IKeyStoreSource source, ContextKey level) {
            
            lock (SyncRoot) {
                
                writer.F("Evaluation_Result", "");
                
                writer.N("Pushing_Level", "", level.ToString());
                
                String tag = "Unsupported_Elements";
                
				PropertyDictionary<ContextKey, ResultList<Object>> map = source.GetChains();
				
				if (map == null) {
					
					ResultList<Object> unsupported = source.GetCertificates();

                    if (unsupported == null) {
                        writer.CD();
                        return;
                    }

                    writer.F(tag, "");
                    WriteUnsupported(unsupported);
                    writer.CD();

                } else {
					
					Cursor keys = map.G();
					
					while (keys.xi()) {
						
						ContextKey key = (ContextKey)keys.xC();
						
						writer.F(tag, "");
						
						writer.c("rank", "", key.ToString());
						
						WriteUnsupported(map.Y(key));
						
						writer.CD();
					}
				}
					
				writer.CD();
            }
        }

        /// <summary>
        /// Returns without taking the lock when the list is null or l() is 0. The finally blocks
        /// end each Parameter entry and the Parameters entry even when formatting a value throws.
        /// </summary>
        public void WriteParameters(CacheRequest request) {
			
			BindParameterList list = request.GetWorkspaceState();
			
			if (list == null || list.l() == 0)
				return;

            lock (SyncRoot) {
                
                try {
                    writer.F("Parameters", "");

                    using (ListEnumerator<BindParameter> parameters = list.c()) {
                        while (parameters.MoveNext()) {
                            BindParameter parameter = parameters.Current;

                            writer.F("Parameter", "");

                            try {
                                writer.N("Name", "", parameter.GetName());
                                writer.N("Value", "", parameter.FormatInvariant());
                            } finally {
                                writer.CD();
                            }
                        }
                    }
                } finally {
                    writer.CD();
                }
            }
        }

        public void ResetResultFlag() {
            readingResult = false;
        }
		
		/// <summary>
		/// Returns an empty string when there is no writer. With a trace file, the text is read
		/// back from disk, and any read error is swallowed, leaving the empty string.
		/// </summary>
		public String GetTraceText() {
			
			String dump = "";

            lock (SyncRoot) {
                if (writer == null)
                    return dump;
				
				writer.CD();
				
				if (!StringUtil2.CZ(traceFile)) {
					try {
						dump = StringUtil2.W(traceFile);
					} catch (Exception) {
					}
				} else {
					dump = writer.m();
				}
			}
			
			return dump;
		}
		
		/// <summary>
		/// After this, the next operation builds a new writer, reopens the tracing root and resets
		/// readingResult.
		/// </summary>
		public void CloseWriter() {

			lock (SyncRoot) {
				writer.Dispose();
				writer = null;
			}
		}
		
		/// <summary>
		/// The file stream is opened with FileShare.ReadWrite, which lets GetTraceText read the
		/// file while the writer still holds it.
		/// </summary>
		private void CreateWriter() {
			writer = new XmlTraceWriter();
			writer.MO("IncludeXMLDeclaration=false");

			if (!StringUtil2.CZ(traceFile)) {
				StringUtil2.Cx(traceFile);

				writer.MO("CloseStream=true");
				writer.IU(new TraceFileStream(traceFile, true, FileShare.ReadWrite));
			}
		}
		
		/// <summary>
		/// Pre-increments operationCount, so the first operation gets id 1 and ids keep rising
		/// across nested and sibling operations for the instance's life.
		/// </summary>
		private void StartOperation(QueryNode query, String data) {
			
			if (operation == null) {  
				
				operation = new TraceOperation(query, data, operationCount = operationCount + 1);
			
			} else {
				
				operation = operation.StartChild(query, data, operationCount = operationCount + 1);
			}
		}
		
		/// <summary>
		/// A missing link in options, command text or query yields null instead of throwing.
		/// </summary>
		private static QueryNode GetQuery(CacheRequest request) {
			
			ConnectionSource source = request.GetWorkspaceOptions();
			
			ICommandText command = source == null ? null : source.q();
			
			QueryNode query = command == null ? null : command.c();
			
			return query;
		}
		
		/// <summary>
		/// Uses operationCount, which StartOperation has just set to this operation's id.
		/// </summary>
		private void WriteOperationAttributes(String data) {

			writer.c("id", "", StringUtil2.CS(operationCount));
			writer.c("desc", "", data);

			writer.c("api_context", "", readingResult ? "reading result" : "query execution");
		}
		
		private void WriteOperation(CacheRequest request, QueryNode query, String data) {
			
			WriteOperation(request, query, data, new String[0], new String[0]);
		}
		
        /// <summary>
        /// names and values are paired by index, so values needs at least as many entries as names.
        /// A query is looked up from the request only when none was passed.
        /// </summary>
        private void WriteOperation(CacheRequest request, QueryNode query, String data, String[] names, String[] values) {

			if (query == null && request != null) {
				query = GetQuery(request);
			}
			
			lock (SyncRoot) {
				if (writer == null) {
					CreateWriter();
					ResetResultFlag();
					
					writer.F("tracing", "");
				}

                StartOperation(query, data);
                
                writer.F("op", "");

                WriteOperationAttributes(data);

                for (int i = 0; i < names.Length; i++) {
                    writer.c(names[i], "", values[i]);
                }
                    
                if (query != null) {
					writer.N("query", "", query.ToString());
				}
            }
		}
		
		/// <summary>
		/// Messages are dropped while no writer exists, so they never start a trace. Slice messages
		/// get their own entry with an ordinal; info and result share the info tag, action and
		/// warning have their own tags, and other levels write nothing.
		/// </summary>
		private void WriteMessage(String data, LogLevel type, int index) {
			
			if (StringUtil2.CZ(data))
				return;
			
			lock (SyncRoot) {
				if (writer == null) {
					return;
				}

                if (type.Equals(LogLevel.slice)) {
                    writer.F("slice", "");
                    writer.c("ordinal", "", StringUtil2.CS(index));
                    writer.II(data);
                    writer.CD();
                    return;
                }

                String tag = null;

                if (type.Equals(LogLevel.info) || type.Equals(LogLevel.result)) {
                    tag = "info";
                } else if (type.Equals(LogLevel.action)) {
                    tag = "action";
                } else if (type.Equals(LogLevel.warning)) {
                    tag = "warning";
                }

				if (tag != null) {
					writer.N(tag, "", data);
				}
			}
		}
		
		private void WriteSchema(ColumnInfo2[] columns) {

            try {
                writer.F("Schema", "");

                for (int i = 0; i < columns.Length; i++) {
                    ColumnInfo2 column = columns[i];

                    writer.F("Column", "");

                    try {
                        writer.N("TableName", "", column.Y());
                        writer.N("TableAlias", "", column.GetTypeName());
                        writer.N("ColumnName", "", column.J());
                        writer.N("ColumnAlias", "", column.GetDisplayName());
                    } finally {
                        writer.CD();
                    }
                }
            } finally {
                writer.CD();
            }
		}
		
		/// <summary>
		/// Any exception while writing the schema is wrapped with code 393217, and the finally
		/// block still ends the ResultSet entry.
		/// </summary>
		private void WriteResultSet(IItemCollection result) {
			
			ColumnInfo2[] columns = result.GetAllItems();

            try {
                writer.F("ResultSet", "");
                WriteSchema(columns);
            } catch (Exception error) {
				throw ExceptionConverter.WrapWithRecord(error, new EvdeFen.Sql.ErrorRecord(393217, "[Tracing info] Getting result set while tracing has been interrupted by exception."));
			} finally {
                writer.CD();
            }
        }
		
		/// <summary>
		/// Each distinct item is written once, by HashSet equality. The two validator markers are
		/// matched with == on object, which is reference equality, and items of unlisted kinds are
		/// skipped.
		/// </summary>
		private void WriteUnsupported(ResultList<Object> unsupported) {
			
			Printer printer = Printer.b();
			
			HashSet<Object> set = new HashSet<Object>();
			
			using (RowEnumerator<Object> items = unsupported.c()) {
				while (items.MoveNext()) {
					Object item = items.Current;
					
					if (set.Contains(item))
						continue;
					
					set.Add(item);
					
					String sql = null;
					
					if (item is Expression) {
						
						sql = printer.CO((Expression)item);
						
					} else if (item is SelectQuery) {
						
						sql = printer.Cl((SelectQuery)item);
						
					} else if (item == SqlQueryValidator.FormulaErrorKey) {
						
						sql = "WHERE (partial only)";
						
					} else if (item == SqlQueryValidator.SecondaryLock) {
						
						sql = "GROUP BY (partial)";
					
					} else if (item is TableSource) {
						
						sql = printer.CO(((TableSource)item).N());
					}

	                if (sql == null)
						continue;

	                writer.F("element", "");
	                writer.N("SQL_Clause", "", sql);
					
					writer.N("Object", "", item.ToString());
					
					writer.CD();
				}
			}
		}
	}
}
