/*
 * Turns BigQuery read-stream values into rows of text cells. Those cells are written into
 * BufferPage objects, which are exchanged with a BigQueryStreamReader through TakePage and
 * EnqueuePage. AvroRowReader receives Begin/End/SetMetadataValue callbacks through a
 * ReaderAdapter. It tracks its position with a state number and a fieldIndex into per-field lookup
 * arrays, builds a SchemaNode2 tree for each top-level record, and flattens that tree into rows
 * when the record ends. ArrowJsonConverter walks FieldEntry values recursively instead: it writes
 * each scalar into a cell and serializes repeated structures as JSON. Both classes read the lookup
 * arrays set through their setters, and both ignore further input once Fail has set finished.
 */
using System;
namespace BigQueryConnector {
	internal sealed class AvroRowReader: IStreamOptions, IOperationWriter {
		private int rowLimit;
		private int batchSize;
        private BigQueryStreamReader streamReader;
		private ReaderAdapter adapter;
		private BufferPage page;
		private bool finished;
		/// <summary>
		/// Indexed by fieldIndex; the value at an index is the distance to jump to get past that
		/// field's subfields when the field is an array or a null value.
		/// </summary>
		private int[] skipOffsets;
		/// <summary>
		/// Indexed by fieldIndex; code 7 selects interval handling and code 8 selects range
		/// handling, and every code is passed on to JsonRowBuilder.FormatValue.
		/// </summary>
		private int[] typeCodes;
		private ArrowSchemaRoot rootSchema;
		/// <summary>
		/// Parser state: 0 before a record, 1 inside a top-level record, 2 inside a named field, 3
		/// inside an internal wrapper, 4 inside an array, 5 inside a record that is an array
		/// element.
		/// </summary>
		private int state;
		private IntStack stateStack;
		private int fieldIndex;
		private IntStack indexStack;
		private SchemaNode2 node;
		/// <summary>
		/// Nesting counters for interval and range values; while either is above zero, scalar
		/// callbacks only collect parts, and one cell is written when the counter drops back to
		/// zero.
		/// </summary>
		private int intervalDepth;
		private string intervalName;
		private long intervalMonths;
		private long intervalDays;
		private long intervalMicros;
		private int rangeDepth;
		private string rangeName;
		private string rangeStart;
		private string rangeEnd;

        public AvroRowReader(BigQueryStreamReader reader, AvroSchema schema) {
			streamReader=reader;
			adapter=new ReaderAdapter(this);
			adapter.E(schema);
			// -1 means no row limit; EndValue tests for exactly this value.
			rowLimit=-1;
			state=0;
			finished=false;
			stateStack=new IntStack();
			indexStack=new IntStack();
		}

		/// <summary>
		/// Setting finished makes every callback return at once; Fail(null) is also the normal stop
		/// once the row limit is reached.
		/// </summary>
		private void Fail(Exception error) {
			finished=true;
			streamReader.FinishWithError(error);
		}

		public void SetRowLimit(int limit) {
			rowLimit=limit;
		}

		public void SetBatchSize(int size) {
			batchSize=size;
		}

		public void SetEmitHeader(bool value) {}

		public void SetSkipOffsets(int[] offsets) {
			skipOffsets=offsets;
		}

		public void SetTypeCodes(int[] codes) {
			typeCodes=codes;
		}

		public void SetRootSchema(ArrowSchemaRoot schema) {
			rootSchema=schema;
		}

		/// <summary>
		/// Hands a partly filled page back to the reader, so rows written since the last full page
		/// are not lost.
		/// </summary>
		public void ReleaseBuffer() {
			if (page!=null&&page.di()>0) {
				streamReader.EnqueuePage(page);
			}
		}

		private void PushState(int newState) {
			stateStack.O(state);
			state=newState;
		}

		private void PopState() {
			state=stateStack.N();
		}

		public void OnSchemaBound(AvroSchema schema) {}

		/// <summary>
		/// Names starting with "__" mark structural wrappers, and only the current state decides
		/// what such a wrapper opens; any other name is a real field, read at
		/// typeCodes[fieldIndex].
		/// </summary>
		public void BeginValue(string name, AvroSchema schema, FieldDefinition field, ReadOptions options) {
			bool isInternal;

			if (finished) {
				return;
			}
			name=StringHelpers.BP(name, ((FieldMetadata)(object)schema).P);
			isInternal=JsonRowBuilder.IsInternalName(name);
			if (isInternal) {
				switch (state) {
					case 0:
						// Start of a top-level record: a fresh tree is built, and field numbering
						// restarts at 1.
						node=SchemaNode2.CreateRoot();
						PushState(1);
						fieldIndex=1;
						break;
					case 2:
						PushState(3);
						break;
					case 4:
						node=node.CreateChild();
						PushState(5);
						// An array element that is a record numbers its fields from the array's
						// recorded index plus one, so each element reuses the same schema indexes.
						fieldIndex=indexStack.b()+1;
						indexStack.O(fieldIndex);
						break;
					default:
						throw new Exception("This is a bug, in unexpected Avro parser state "+state);
				}
			} else {
				if ((typeCodes[fieldIndex])==7) {
					// Only the outermost wrapper keeps the name; inside an array (state 4) the
					// value is unnamed, because elements become anonymous child nodes.
					if (intervalDepth==0) {
						intervalName=state==4?null:name;
					}
					intervalDepth++;
				} else if ((typeCodes[fieldIndex])==8) {
					if (rangeDepth==0) {
						rangeName=state==4?null:name;
					}
					rangeDepth++;
				} else {
					// Ordinary fields add their name to the node path so nested attributes are
					// stored under it; EndValue state 2 removes it again.
					PushState(2);
					node.PushPath(name);
					fieldIndex++;
				}
			}
		}

		public void EndValue() {
			string text;
			BigQueryException error;
			ItemList<RowValues> rows;
			int row, column;
			bool limitReached;

			if (finished) {
				return;
			}
			// Interval and range wrappers return before the state switch, because BeginValue did
			// not call PushState for them.
			if (intervalDepth>0) {
				intervalDepth--;
				if (intervalDepth==0) {
					if (state==4) {
						node=node.CreateChild();
					}
					// The three parts collected by SetMetadataValue are joined into one text
					// value, stored under intervalName, and the field index moves past the
					// interval.
					text=BigQueryValueConverter.FormatInterval(intervalMonths, intervalDays, intervalMicros);
					node.SetAttribute(intervalName, text);
					fieldIndex++;
					if (state==4) {
						node=node.CloseNode();
						// Inside an array, fieldIndex is reset after each element so the next
						// element reads the same schema index.
						fieldIndex=indexStack.b();
					}
				}
				return;
			}
			if (rangeDepth>0) {
				rangeDepth--;
				if (rangeDepth==0) {
					if (state==4) {
						node=node.CreateChild();
					}
					// Produces a half-open range; for example, with start "1.500000" and end
					// "3.000000" the text is "[1.500000, 3.000000)".
					text="["+rangeStart+", "+rangeEnd+")";
					node.SetAttribute(rangeName, text);
					fieldIndex++;
					if (state==4) {
						node=node.CloseNode();
						fieldIndex=indexStack.b();
					}
				}
				return;
			}
			switch (state) {
				case 3:
					PopState();
					break;
				case 2:
					node.PopPath();
					PopState();
					break;
				case 5:
					node=node.CloseNode();
					fieldIndex=indexStack.N();
					PopState();
					break;
				// End of a top-level record: the tree is closed and flattened into rows, and those
				// rows are copied into pages.
				case 1:
					if (page==null) {
						try {
							page=streamReader.TakePage();
						} catch (BigQueryException ex) {
							error=ex;
							// If no page can be obtained, the reader is finished and the record's
							// rows are never built.
							Fail(error);
							break;
						}
					}
					node.CloseNode();
					try {
						rows=new ItemList<RowValues>();
						// FillRows receives rowLimit, so the number of rows produced may be capped
						// there.
						node.FillRows(rows, rootSchema, 0, rowLimit);
						for (row=0; row<rows.oo(); row++) {
							// When the current page reports dM(), it is enqueued and replaced
							// before the next row is started.
							if (page.dM()) {
								streamReader.EnqueuePage(page);
								page=streamReader.TakePage();
							}
							page.dH();
							for (column=0; column<rows.dC(row).A(); column++) {
								page.an(column, (string)rows.dC(row).m(column));
							}
						}
					} catch (BigQueryException ex) {
						error=ex;
						Fail(error);
					}
					// The limit is checked before the page is enqueued, because the page is then
					// released and page is set to null.
					limitReached=rowLimit!=-1&&(page.di()>=rowLimit);
					if (page.dM()) {
						try {
							if (rowLimit>0) {
								// Only positive limits are reduced; -1 stays as "unlimited".
								rowLimit-=page.di();
							}
							streamReader.EnqueuePage(page);
						} catch (BigQueryException ex) {
							error=ex;
							Fail(error);
						}
						page=null;
					}
					if (limitReached) {
						Fail(null);
					}
					PopState();
					break;
				default:
					throw new Exception("This is a bug, unexpected Avro parser state "+state);
			}
		}

		public void BeginArray(string name, AvroSchema schema, FieldDefinition field, ReadOptions options) {
			if (finished) {
				return;
			}
			// Records where the array starts so that EndArray can skip past all of its subfields.
			indexStack.O(fieldIndex);
			node.EnterField(name);
			PushState(4);
		}

		public void EndArray() {
			int start;

			if (finished) {
				return;
			}
			// Arrays are only expected in state 4, the state BeginArray pushed.
			int currentState = this.state;
			switch (currentState) {
				case 4:
					node.ClearCurrentField();
					start=indexStack.N();
					// Jumps past the array's schema entries; for example, an array at index 4 with
					// skipOffsets[4]=3 resumes at index 7.
					fieldIndex=start+(skipOffsets[start]);
					PopState();
					break;
				default:
					throw new Exception("This is a bug, unexpected Avro parser state "+this.state);
			}
		}

		public void BeginGroup(string name, AvroSchema schema, FieldDefinition field, ReadOptions options) {}

		public void EndGroup() {}

		/// <summary>
		/// Receives every scalar value. Interval and range parts are stored for EndValue to
		/// combine; other values are formatted, then attached to the current node.
		/// </summary>
		public void SetMetadataValue(string name, AvroSchema schema, FieldDefinition field, object value, ReadOptions options) {
			string text;

			if (finished) {
				return;
			}
			if (intervalDepth>0) {
				if (name.Equals("months")) {
					intervalMonths=(long)value;
				} else if (name.Equals("days")) {
					intervalDays=(long)value;
				} else if (name.Equals("microseconds")) {
					intervalMicros=(long)value;
				}
				return;
			}
			if (rangeDepth>0) {
				if ((schema.Kind)==AvroTypeKind.Int) {
					if (name.Equals("start")) {
						// A day count is shifted by EpochOffsetDays, scaled by TicksPerDay and
						// formatted as yyyy-MM-dd.
						rangeStart=DateTimeValue.t(((long)value+BigQueryValueConverter.EpochOffsetDays)*BigQueryValueConverter.TicksPerDay, false).Rq("yyyy-MM-dd");
					} else if (name.Equals("end")) {
						rangeEnd=DateTimeValue.t(((long)value+BigQueryValueConverter.EpochOffsetDays)*BigQueryValueConverter.TicksPerDay, false).Rq("yyyy-MM-dd");
					}
				} else if ((schema.Kind)==AvroTypeKind.Long) {
					if (name.Equals("start")) {
						// Divides by 1000000.0 and keeps six decimals with the invariant culture;
						// for example, 1500000 becomes "1.500000".
						rangeStart=String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F6}", (long)value/1000000.0);
					} else if (name.Equals("end")) {
						rangeEnd=String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F6}", (long)value/1000000.0);
					}
				} else if (name.Equals("start")) {
					rangeStart=(string)value;
				} else if (name.Equals("end")) {
					rangeEnd=(string)value;
				}
				return;
			}
			// A scalar array element gets its own child node, which is closed right after the
			// unnamed attribute is set.
			if (state==4) {
				node=node.CreateChild();
			}
			text=JsonRowBuilder.FormatValue(typeCodes[fieldIndex], schema, value);
			// FormatValue returns null for a null value; the field is then skipped by its
			// skipOffsets entry and no attribute is written.
			if (text!=null) {
				node.SetAttribute(state==4?null:name, text);
				fieldIndex++;
			} else {
				fieldIndex+=skipOffsets[fieldIndex];
			}
			if (state==4) {
				node=node.CloseNode();
				fieldIndex=indexStack.b();
			}
		}
    }

	/// <summary>
	/// Writes Arrow-style values straight into page cells, with columnIndex choosing the cell and
	/// fieldIndex stepping through the per-field arrays.
	/// </summary>
	internal sealed class ArrowJsonConverter: IStreamOptions {
		private int rowLimit;
		private int batchSize;
		private bool emitHeader;
        private int[] skipSteps;
		private int[] nullCounts;
		private bool[] repeatedFlags;
		private int[] typeIds;
		private BigQueryStreamReader streamReader;
		private SchemaTable schemaTable;
		private BufferPage page;
		private JsonWriter jsonWriter;
		private int rowCount;
		private bool finished;
		private TextBuilder escapeBuffer;
		private int fieldIndex;
		private int columnIndex;
		/// <summary>
		/// Maps column positions to page columns; it stays null if any requested name is missing,
		/// and then cells are written by position.
		/// </summary>
		private int[] fieldMap;
		private bool suppressNulls;

        internal ArrowJsonConverter(BigQueryStreamReader reader, SchemaTable schema) {
			streamReader=reader;
			schemaTable=schema;
			rowLimit=-1;
			rowCount=0;
			emitHeader=true;
			finished=false;
			jsonWriter=new JsonWriter();
			batchSize=10000;
			escapeBuffer=new TextBuilder();
		}

		private void Fail(Exception error) {
			finished=true;
			streamReader.FinishWithError(error);
		}

		public void SetRowLimit(int limit) {
			rowLimit=limit;
		}

		public void SetBatchSize(int size) {
			batchSize=size;
		}

		public void SetEmitHeader(bool value) {
			emitHeader=value;
		}

		public void SetSkipSteps(int[] steps) {
			skipSteps=steps;
		}

		public void SetNullCounts(int[] counts) {
			nullCounts=counts;
		}

		public void SetRepeatedFlags(bool[] flags) {
			repeatedFlags=flags;
		}

		public void SetTypeIds(int[] ids) {
			typeIds=ids;
		}

		/// <summary>
		/// Looks up each name in columns; if any name is absent (-1), the whole map is dropped and
		/// positional writing is used. An empty names array leaves the map unchanged.
		/// </summary>
		public void BuildFieldMap(string[] columns, string[] names) {
			int i, index;
			if (names.Length==0) {
				return;
			}
			fieldMap=new int[names.Length];
			for (i=0; i<names.Length; i++) {
				index=StringHelpers.Bw(columns, names[i]);
				if (index==-1) {
					fieldMap=null;
					break;
				}
				fieldMap[i]=StringHelpers.Bw(columns, names[i]);
			}
		}

		public void SetSuppressNulls(bool value) {
			suppressNulls=value;
		}

		/// <summary>
		/// On failure the converter is finished through Fail instead of throwing, so later
		/// callbacks stop.
		/// </summary>
		private void WriteCell(int row, string value) {
			try {
				if (fieldMap!=null) {
					page.PT(row, fieldMap[columnIndex], value);
				} else {
					page.PT(row, columnIndex, value);
				}
			} catch (BigQueryException ex) {
				Fail(ex);
			}
		}

		public void ReleaseBuffer() {
			if (page!=null&&page.di()>0) {
				streamReader.EnqueuePage(page);
			}
		}

		private void WriteValue(FieldEntry field, object value, int row) {
			int count, n;
			object[] parts;
			int savedColumn;
			string json;
			ItemList<object> items;
			object item;

			// A null value, or type code 1, writes nullCounts[fieldIndex] empty cells and skips
			// skipSteps[fieldIndex] entries; for example, counts 2 and 3 give two null cells and
			// move fieldIndex forward by 3.
			if (value==null||((field.ReadTypeCode())==1)) {
				count=nullCounts[fieldIndex];
				fieldIndex+=(skipSteps[fieldIndex]);
				for (n=0; n<count; n++) {
					WriteCell(row, null);
				}
				return;
			}
			switch (field.ReadTypeCode()) {
				case 2:
					WriteCell(row, ""+value);
					fieldIndex++;
					break;
				case 3:
					WriteCell(row, ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture));
					fieldIndex++;
					break;
				case 7:
					WriteCell(row, ((DecimalValue)value).J(28).ToString(System.Globalization.CultureInfo.InvariantCulture));
					fieldIndex++;
					break;
				case 4:
					WriteCell(row, StringHelpers.bz((byte[])value));
					fieldIndex++;
					break;
				case 5:
					WriteCell(row, (string)value);
					fieldIndex++;
					break;
				case 6:
					if ((bool)value) {
						WriteCell(row, "true");
					} else {
						WriteCell(row, "false");
					}
					fieldIndex++;
					break;
				case 8:
					WriteCell(row, FormatDayNumber((int)value));
					fieldIndex++;
					break;
				case 9:
					WriteCell(row, FormatTruncated((int)value));
					fieldIndex++;
					break;
				case 10:
					// Type code 10 is formatted as a timestamp string when typeIds marks it 4, and
					// as a raw tick count otherwise.
					if ((typeIds[fieldIndex])==4) {
						WriteCell(row, FormatTimestamp((int)value));
					} else {
						WriteCell(row, FormatLongValue((int)value));
					}
					fieldIndex++;
					break;
				case 11:
					parts=(object[])value;
					WriteCell(row, BigQueryValueConverter.FormatInterval((long)parts[0], (long)parts[1], (long)parts[2]/1000L));
					fieldIndex++;
					break;
				case 12:
					count=nullCounts[fieldIndex];
					// A code-12 field not flagged repeated is written as count null cells across
					// neighbouring columns, and columnIndex is restored afterwards.
					if (!repeatedFlags[fieldIndex]) {
						fieldIndex+=(skipSteps[fieldIndex]);
						savedColumn=columnIndex;
						for (n=0; n<count; n++) {
							WriteCell(row, null);
							columnIndex++;
						}
						columnIndex=savedColumn;
					} else {
						jsonWriter.Reset();
						WriteJson(field, false, value);
						json=jsonWriter.ToJsonString();
						// An empty JSON array is stored as a null cell.
						if (json.Equals("[]")) {
							WriteCell(row, null);
						} else {
							WriteCell(row, json);
						}
						fieldIndex++;
					}
					break;
				case 13:
					fieldIndex++;
					items=(ItemList<object>)value;
					n=0;
					using (ItemEnumerator<object> enumerator=items.N()) {
						while (enumerator.MoveNext()) {
							item=enumerator.Current;
							// Each struct child is written recursively using the child FieldEntry
							// at the same position.
							WriteValue(field.ReadVectorOffset(n), item, row);
							n++;
						}
					}
					break;
				default:
					throw new BigQueryException("BigQuery", "Arrow type "+field.ReadTypeCode()+" is not supported");
			}
		}

		/// <summary>
		/// Serializes a value as JSON: named decides whether a property name is emitted, array
		/// elements all use child 0, and struct members use child n.
		/// </summary>
		private void WriteJson(FieldEntry field, bool named, object value) {
			string name;
			DateTimeValue date=null;
			string text;
			object[] parts;
			string interval;
			ItemList<object> items;
			object item;
			FieldEntry child;
			int n;

			switch (field.ReadTypeCode()) {
				case 1:
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, "null");
					break;
				case 2:
				case 7:
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, value==null?"null":""+value);
					break;
				case 3:
					name=named?(field.ReadName()):null;
					if (value!=null) {
						jsonWriter.WriteProperty(name, ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture));
					} else {
						jsonWriter.WriteProperty(name, "null");
					}
					break;
				case 4:
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, value==null?"null":"\""+StringHelpers.bz((byte[])value)+"\"");
					break;
				case 5:
					name=named?field.ReadName():null;
					if (value!=null) {
						escapeBuffer.m(0);
						StringHelpers.Di((string)value, true, escapeBuffer);
					}
					jsonWriter.WriteProperty(name, value==null?"null":escapeBuffer.ToString());
					break;
				case 6:
					if (value==null) {
						text="null";
					} else if ((bool)value) {
						text="true";
					} else {
						text="false";
					}
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, text);
					break;
				case 8:
					date=DateTimeValue.J((int)value*86400, false);
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, "\""+date.Rq("yyyy-MM-dd")+"\"");
					break;
				case 9:
					date=DateTimeValue.J((long)value/BigQueryValueConverter.OneMillion, false);
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, "\""+date.Rq("")+"\"");
					break;
				case 10:
					date=DateTimeValue.J((long)value/BigQueryValueConverter.OneMillion, false);
					name=named?field.ReadName():null;
					jsonWriter.WriteProperty(name, "\""+date.ToString()+"\"");
					break;
				case 11:
					parts=(object[])value;
					name=named?field.ReadName():null;
					interval=BigQueryValueConverter.FormatInterval((long)parts[0], (long)parts[1], (long)parts[2]/1000L);
					jsonWriter.WriteProperty(name, "\""+interval+"\"");
					break;
				case 12:
					if (named) {
						jsonWriter.WriteProperty(field.ReadName(), null);
					}
					jsonWriter.BeginArray();
					items=(ItemList<object>)value;
					using (ItemEnumerator<object> enumerator=items.N()) {
						while (enumerator.MoveNext()) {
							item=enumerator.Current;
							child=field.ReadVectorOffset(0);
							WriteJson(child, false, item);
						}
					}
					jsonWriter.EndArray();
					break;
				case 13:
					if (named) {
						jsonWriter.WriteProperty(field.ReadName(), null);
					}
					jsonWriter.BeginObject();
					items=(ItemList<object>)value;
					n=0;
					using (ItemEnumerator<object> enumerator=items.N()) {
						while (enumerator.MoveNext()) {
							item=enumerator.Current;
							child=field.ReadVectorOffset(n);
							WriteJson(child, true, item);
							n++;
						}
					}
					jsonWriter.EndObject();
					break;
				default:
					throw new BigQueryException("BigQuery", "Arrow type "+field.ReadTypeCode()+" is not supported");
			}
		}

		public static string FormatTimestamp(long value) {
			// Shifts by EpochOffsetMicros, scales to ticks and formats the result as a date.
			long ticks=(value+BigQueryValueConverter.EpochOffsetMicros)*BigQueryValueConverter.TicksPerMicrosecond;
			DateTimeValue date=new DateTimeValue(ticks, false, true);
			string text=date.Rq("");
			return text;
		}

		public static string FormatLongValue(long value) {
			long ticks=(value+BigQueryValueConverter.EpochOffsetMicros)*BigQueryValueConverter.TicksPerMicrosecond;
			// Same tick conversion as FormatTimestamp, but returns the tick count as text.
			string text=""+ticks;
			return text;
		}

		public static string FormatTruncated(long value) {
			long ticks=value*BigQueryValueConverter.TicksPerMicrosecond;
			// Drops the remainder below one TicksPerMillisecond; because % keeps the sign in C#,
			// negative values move toward zero.
			ticks-=ticks%BigQueryValueConverter.TicksPerMillisecond;
			string text=""+ticks;
			return text;
		}

		public static string FormatDayNumber(int value) {
			// Shifts a day number by EpochOffsetDays and returns the resulting tick count as text.
			long ticks=(value+BigQueryValueConverter.EpochOffsetDays)*BigQueryValueConverter.TicksPerDay;
			string text=""+ticks;
			return text;
		}
    }
}
