/*
 * Receives raw reply bytes, parses them into BSON documents and projects the cursor batch into
 * rows of column values. Bytes arrive through WriteBuffer into a BsonDocumentWriter, and
 * SelectCursorFromReply picks the last parsed document as the cursor reply. ReadBatches or
 * ReadCursorBatch then checks its ok field, takes firstBatch or else nextBatch, and appends one
 * row per document, or per array element when an array path is given. For array flattening three
 * counter nodes are appended into each element before its columns are read. They serve the index,
 * parent id and id columns, so those can be selected like ordinary fields.
 */
namespace ApiScript.Translation {

	using System;

	internal class QueryCursor : ValueWriterBase, IBsonReaderHandler {

		/// <summary>
		/// Parsed in the static constructor in this order: 0 ok, 1 code, 2 errmsg, 3 cursor.ns, 4
		/// cursor.id, 5 $err. The methods below index into it by these positions.
		/// </summary>
		private static readonly FieldPathNode[] replyFields;

		private static readonly FieldPathNode firstBatchPath;

		private static readonly FieldPathNode nextBatchPath;

		private readonly BsonDocumentWriter documentWriter;

		/// <summary>
		/// Reply document chosen by SelectCursorFromReply; the cursor getters and ReadCursorBatch
		/// need it set first.
		/// </summary>
		private BsonNode cursorNode;

		/// <summary>
		/// Built-in index counter. A new one is created per batch only when specific columns are
		/// projected, and it is reset to 0 for each parent document during array flattening.
		/// </summary>
		private BsonNode indexNode = null;

		/// <summary>
		/// Parent id counter named by ParentIdColumn. It advances once per matched array field that
		/// is not itself an array element, and is not reset here except through SetRecordNode.
		/// </summary>
		private BsonNode recordNode = null;

		/// <summary>
		/// Id counter named by IdColumn. It advances once per emitted array row and keeps counting
		/// across documents and batches unless replaced through SetPageNode.
		/// </summary>
		private BsonNode pageNode = null;

		/// <summary>
		/// The reader variant depends on whether settings carry SslCertBytes; either way the
		/// document writer parses what WriteBuffer passes in. Both generated counters start as
		/// int32 nodes with value 0 unless the options omit generated columns.
		/// </summary>
		public QueryCursor(ConnectionSettings settings) : base(settings, null) {
			BsonReader reader;
			if (settings.SslCertBytes != null) {
				reader = new PayloadCommand(null, settings.SslCertBytes);
			} else {
				reader = new BsonReader((IBsonReaderHandler)null);
			}
			this.documentWriter = new BsonDocumentWriter(this, reader);

			if (!(base.options.OmitGeneratedColumns || recordNode != null)) {
				recordNode = new BsonNode();
				recordNode.Type = 16;
				recordNode.Name = base.options.ParentIdColumn;
				recordNode.Value = 0;
			}
			if (!(base.options.OmitGeneratedColumns || pageNode != null)) {
				pageNode = new BsonNode();
				pageNode.Type = 16;
				pageNode.Name = base.options.IdColumn;
				pageNode.Value = 0;
			}
		}

		public void SetPageNode(BsonNode node) {
			pageNode = node;
		}

		public BsonNode GetPageNode() {
			return pageNode;
		}

		public void SetRecordNode(BsonNode node) {
			recordNode = node;
		}

		public BsonNode GetRecordNode() {
			return recordNode;
		}

		/// <summary>
		/// Reads cursor.id as a 64-bit value; fails if no cursor reply has been selected or the
		/// field is absent.
		/// </summary>
		public long GetCursorId() {
			SharedHelpers.RequireNotNull<BsonNode>(this.cursorNode, "cursor");
			long id = (long)SharedHelpers.RequireNotNull<BsonNode>(DocumentValueReader.FindNode(this.cursorNode, QueryCursor.replyFields[4]), "cursor.id").Value;
			return id;
		}

		public string GetCursorNamespace() {
			SharedHelpers.RequireNotNull<BsonNode>(this.cursorNode, "cursor");
			string ns = (string)SharedHelpers.RequireNotNull<BsonNode>(DocumentValueReader.FindNode(this.cursorNode, QueryCursor.replyFields[3]), "cursor.ns").Value;
			return ns;
		}

		/// <summary>
		/// Unlike CheckReply in the command client, a missing ok here is an error. On a failed ok,
		/// code must be present and the message comes from errmsg, then $err, then an empty string.
		/// </summary>
		private void CheckCursorOk(BsonNode reply) {
			BsonNode okNode = SharedHelpers.RequireNotNull<BsonNode>(DocumentValueReader.FindNode(reply, QueryCursor.replyFields[0]), "cursor.ok");
			try {
				SharedHelpers.RequireOneOf<object>(okNode.Value, "cursor.ok", new object[] {
					1,
					1d
				});
			} catch (ArgumentException) {
				object code = SharedHelpers.RequireNotNull<object>(DocumentValueReader.FindNode(reply, QueryCursor.replyFields[1]).Value, "cursor.code");
				BsonNode messageNode = DocumentValueReader.FindNode(reply, QueryCursor.replyFields[2]);
				if (messageNode == null) {
					messageNode = DocumentValueReader.FindNode(reply, QueryCursor.replyFields[5]);
				}
				string message = messageNode != null ? (string)messageNode.Value : "";
				throw ErrorMessages.CreateException(null, "Error code: [{0}] - \"{1}\".", new object[] {
					code,
					message
				});
			}
		}

		/// <summary>
		/// All incoming reply bytes go to the document writer, which accumulates parsed documents
		/// for SelectCursorFromReply.
		/// </summary>
		public override void WriteBuffer(byte[] data, int offset, int count) {
			this.documentWriter.WriteBytes(data, offset, count);
		}

		public void VisitNamespace(string value) {
		}

		/// <summary>
		/// Only a null name selects anything: the most recently parsed document becomes the cursor
		/// reply, for example the one at position 2 when three documents have been parsed.
		/// </summary>
		public void SelectCursorFromReply(string name) {
			if (name == null) {
				int count = this.documentWriter.GetDocument().Size();
				this.cursorNode = this.documentWriter.GetDocument().ItemAt(count - 1);
			}
		}

		public void ReadBatches(FieldPathNode[] columns, IMessageBuffer rows) {
			this.ReadCursorBatch(null, null, columns, rows);
		}

		/// <summary>
		/// parentColumns and arrayPath matter only when arrayPath is non-null; ReadBatches passes
		/// null for both, so each batch document becomes one row.
		/// </summary>
		public void ReadCursorBatch(FieldPathNode[] parentColumns, FieldPathNode arrayPath, FieldPathNode[] columns, IMessageBuffer rows) {
			this.CheckCursorOk(this.cursorNode);
			BsonNode batch = DocumentValueReader.FindNode(this.cursorNode, QueryCursor.firstBatchPath);
			if (batch == null) {
				batch = DocumentValueReader.FindNode(this.cursorNode, QueryCursor.nextBatchPath);
			}
			SharedHelpers.RequireNotNull<BsonNode>(batch, "cursor.nextBatch");
			// No index counter is created when columns are absent or the first column is $ROOT.
			bool rootOnly = columns == null || columns.Length <= 0 || "$ROOT".Equals(columns[0].name);
			if (!rootOnly) {
				indexNode = new BsonNode();
				indexNode.Type = 16;
				indexNode.Name = base.options.BuiltInIndexColumn;
				indexNode.Value = 0;
			}

			for (int i = 0; i < batch.ChildCount(); i++) {
				BsonNode document = batch.GetChildAt(i);
				if (arrayPath == null) {
					this.ProjectRow(document, i, rows, columns);
				} else {
					SharedHelpers.RequireNotNull<FieldPathNode>(arrayPath, "arrayPath");
					// Restarting the index for every parent document makes indexes count 1, 2, ...
					// within each document.
					if (indexNode != null) {
						indexNode.Value = 0;
					}
					this.ProjectNestedRows(document, i, rows, arrayPath, parentColumns, columns);
				}
			}
		}

		/// <summary>
		/// Builds one row of columns.Length slots from document, with each column path writing its
		/// value into the row through DocumentValueReader.
		/// </summary>
		public virtual void ProjectRow(BsonNode document, int position, IMessageBuffer rows, FieldPathNode[] columns) {
			object[] row = new object[columns.Length];
			for (int i = 0; i < columns.Length; i++) {
				DocumentValueReader.WriteValueToArray(row, document, columns[i], base.options.StrictMode, base.options.SerializeDateTimeAsUnixTs, base.options.DocumentMapper);
			}

			rows.Append(row);
		}

		/// <summary>
		/// values holds the parent column values first and leaves the remaining slots for element
		/// columns, and every emitted row starts as a copy of it. Each top-level field of document
		/// is tried against the first segment of arrayPath.
		/// </summary>
		public void ProjectNestedRows(BsonNode document, int position, IMessageBuffer rows, FieldPathNode arrayPath, FieldPathNode[] parentColumns, FieldPathNode[] columns) {
			object[] values = new object[parentColumns.Length + columns.Length];
			for (int i = 0; i < parentColumns.Length; i++) {
				DocumentValueReader.WriteValueToArray(values, document, parentColumns[i], base.options.StrictMode, base.options.SerializeDateTimeAsUnixTs, base.options.DocumentMapper);
			}

			for (int i = 0; i < document.ChildCount(); i++) {
				BsonNode child = document.GetChildAt(i);
				this.ProjectArrayElements(child, position, rows, arrayPath.children.ItemAt(0), columns, values);
			}
		}

		private void ProjectArrayElements(BsonNode node, int position, IMessageBuffer rows, FieldPathNode path, FieldPathNode[] columns, object[] parentValues) {
			// A node qualifies when its name equals the current path segment or when it is an
			// element of an array (BSON type 4 parent), whose names are positional.
			bool matches = path.name.Equals(node.Name) || node.Parent != null && node.Parent.Type == 4;
			if (!matches) {
				return;
			}

			// At the last segment the node is either one embedded document (type 3), giving one
			// row, or an array whose elements each give a row. Example: items:[{a:1},{a:2}] in the
			// second parent document yields two rows. They have index 1 and 2, parent id 2, and
			// ids continuing from the previous document's last id.
			if (path.isLeaf) {
				BsonNode element = node;
				if (!(this.recordNode == null || node.Parent != null && node.Parent.Type == 4)) {
					this.recordNode.Value = (int)this.recordNode.Value + 1;
				}

				if (element.Type == 3) {
					object[] row = new object[parentValues.Length];
					BufferUtility.Copy(parentValues, 0, row, 0, parentValues.Length);
					// Counters are incremented and attached as children before the columns are
					// read, so a column naming a generated field gets this row's value. The same
					// node objects are reattached to each element.
					if (this.indexNode != null) {
						this.indexNode.Value = (int)this.indexNode.Value + 1;
						element.AddChild(this.indexNode);
					}

					if (this.recordNode != null) {
						element.AddChild(this.recordNode);
					}

					if (this.pageNode != null) {
						this.pageNode.Value = (int)this.pageNode.Value + 1;
						element.AddChild(this.pageNode);
					}

					for (int i = 0; i < columns.Length; i++) {
						DocumentValueReader.WriteValueToArray(row, element, columns[i], base.options.StrictMode, base.options.SerializeDateTimeAsUnixTs, base.options.DocumentMapper);
					}

					rows.Append(row);
				} else {
					for (int i = 0; i < element.ChildCount(); i++) {
						BsonNode child = element.GetChildAt(i);
						// Nested arrays recurse with the same path segment, so their elements
						// flatten into further rows.
						if (child.Type == 4) {
							this.ProjectArrayElements(child, i, rows, path, columns, parentValues);
						} else {
							object[] row = new object[parentValues.Length];
							BufferUtility.Copy(parentValues, 0, row, 0, parentValues.Length);
							if (this.indexNode != null) {
								this.indexNode.Value = (int)this.indexNode.Value + 1;
								child.AddChild(this.indexNode);
							}

							if (this.recordNode != null) {
								child.AddChild(this.recordNode);
							}

							if (this.pageNode != null) {
								this.pageNode.Value = (int)this.pageNode.Value + 1;
								child.AddChild(this.pageNode);
							}

							if (child.Type == 3) {
								for (int t = 0; t < columns.Length; t++) {
									DocumentValueReader.WriteValueToArray(row, child, columns[t], base.options.StrictMode, base.options.SerializeDateTimeAsUnixTs, base.options.DocumentMapper);
								}
							} else {
								// A scalar element has no fields, so each column's first path
								// segment is compared with the generated column names. Every other
								// column receives the element value itself.
								for (int t = 0; t < columns.Length; t++) {
									FieldPathNode column = columns[t];
									FieldPathNode target = column.children.ItemAt(0);
									if (target.name.Equals(base.options.BuiltInIndexColumn)) {
										row[column.index] = this.indexNode.Value;
									} else if (target.name.Equals(base.options.ParentIdColumn)) {
										row[column.index] = this.recordNode.Value;
									} else if (target.name.Equals(base.options.IdColumn)) {
										row[column.index] = this.pageNode.Value;
									} else {
										row[column.index] = child.Value;
									}
								}
							}

							rows.Append(row);
						}
					}
				}
			} else {
				// Intermediate segment: the walk descends into a document's fields, or into the
				// fields of each item of an array, with the next path segment; other node types
				// end it.
				FieldPathNode next = path.children.ItemAt(0);
				if (node.Type == 3) {
					for (int i = 0; i < node.ChildCount(); i++) {
						this.ProjectArrayElements(node.GetChildAt(i), position, rows, next, columns, parentValues);
					}
				} else if (node.Type == 4) {
					for (int i = 0; i < node.ChildCount(); i++) {
						BsonNode item = node.GetChildAt(i);
						for (int t = 0; t < item.ChildCount(); t++) {
							this.ProjectArrayElements(item.GetChildAt(t), position, rows, next, columns, parentValues);
						}
					}
				}
			}
		}

		public void VisitNamedInt(int index, string name) {
		}

		public void VisitNamedString(string name, int type) {
		}

		public void VisitLong(long value) {
		}

		public void VisitInt(int value) {
		}

		public void VisitDecimal(decimal? value) {
		}

		public void VisitDouble(double? value) {
		}

		public void VisitBool(bool value) {
		}

		/// <summary>
		/// The firstBatch and nextBatch paths come from CollectionSchemaBase; in replyFields each
		/// path is also used as its own name.
		/// </summary>
		static QueryCursor() {
			QueryCursor.firstBatchPath = FieldPathNode.ParsePaths(CollectionSchemaBase.FirstBatchPath, CollectionSchemaBase.FirstBatchPath);
			QueryCursor.nextBatchPath = FieldPathNode.ParsePaths(CollectionSchemaBase.NextBatchPath, CollectionSchemaBase.NextBatchPath);
			string[] paths = new string[] {
				"ok",
				"code",
				"errmsg",
				"cursor.ns",
				"cursor.id",
				"$err"
			};
			string[] names = new string[] {
				"ok",
				"code",
				"errmsg",
				"cursor.ns",
				"cursor.id",
				"$err"
			};
			QueryCursor.replyFields = FieldPathNode.ParseNodeArray(paths, names);
		}
	}
}
