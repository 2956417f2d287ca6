/*
 * Flattens each top-level Avro record into one page row, writing one cell per column. Scalar
 * values go straight into cells. Interval and range wrappers collect their parts and write one
 * combined cell. Arrays and nested records are serialized through JsonTextWriter, and the finished
 * JSON becomes a single cell. Begin/End callbacks share inRow, nestingDepth, fieldIndex and the
 * internalFlags stack, so every Begin must be matched by its End. Once the row limit is reached,
 * Fail(null) stops all further callbacks.
 */
using System;
namespace BigQueryConnector {
	internal sealed class JsonRowBuilder: IStreamOptions, IOperationWriter {
        private int rowLimit;
		private int batchSize;
		private bool emitHeader;
		private int mode;
		private BigQueryStreamReader streamReader;
		private ReaderAdapter adapter;
		private BufferPage page;
		private int rowCount;
		private bool finished;
		private int[] skipSteps;
		private int[] nullCounts;
		private bool[] nullFlags;
		private int[] typeCodes;
		private bool inRow;
		private int columnIndex;
		private int fieldIndex;
		private int nestingDepth;
		private int nestedFieldDepth;
		private bool skipNested;
		private JsonTextWriter jsonWriter;
		private IntStack internalFlags;
		private int intervalDepth;
		private long intervalMonths;
		private long intervalDays;
		private long intervalMicros;
		private int rangeDepth;
		private string rangeStart;
		private string rangeEnd;
		private int[] fieldMap;
		private bool omitEmptyArrays;

        public JsonRowBuilder(BigQueryStreamReader reader, AvroSchema schema) {
			streamReader=reader;
			adapter=new ReaderAdapter(this);
			adapter.E(schema);
			rowLimit=-1;
			rowCount=0;
			emitHeader=true;
			nestingDepth=0;
			jsonWriter=new JsonTextWriter();
			internalFlags=new IntStack();
			finished=false;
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

		public void SetMode(int value) {
			mode=value;
		}

		public void SetSkipSteps(int[] steps) {
			skipSteps=steps;
		}

		public void SetNullCounts(int[] counts) {
			nullCounts=counts;
		}

		public void SetNullFlags(bool[] flags) {
			nullFlags=flags;
		}

		public void SetTypeCodes(int[] codes) {
			typeCodes=codes;
		}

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

		public void SetOmitEmptyArrays(bool value) {
			omitEmptyArrays=value;
		}

		public void ReleaseBuffer() {
			if (page!=null&&page.di()>0) {
				streamReader.EnqueuePage(page);
			}
		}

		public void OnSchemaBound(AvroSchema schema) {}

		public void BeginValue(string name, AvroSchema schema, FieldDefinition field, ReadOptions options) {
			bool isInternal;

			if (finished) {
				return;
			}
			// While nestingDepth is above zero, records are written into the JSON text instead of
			// cells; the writer is reset only at the outermost level.
			if (nestingDepth>0||(!emitHeader&&inRow&&((typeCodes[fieldIndex])!=7||(typeCodes[fieldIndex])!=8))) {
				if (nestingDepth==0) {
					jsonWriter.Reset();
				}
				if (!skipNested) {
					jsonWriter.WriteObjectStart(nestingDepth==0?null:name);
				}
				nestingDepth++;
				return;
			}
			if (inRow) {
				isInternal=IsInternalName(name);
				// Records whether this value was an internal wrapper, so EndValue knows whether to
				// decrease nestedFieldDepth.
				internalFlags.O(isInternal?1:0);
				if (!isInternal) {
					if ((typeCodes[fieldIndex])==7) {
						intervalDepth++;
					} else if ((typeCodes[fieldIndex])==8) {
						rangeDepth++;
					} else {
						fieldIndex++;
						nestedFieldDepth++;
					}
					return;
				}
			} else {
				// Start of a new row: columnIndex restarts at 0, a new or rotated page is taken,
				// and page.dH() is called on it before any cell is written.
				try {
					columnIndex=0;
					if (page==null) {
						page=streamReader.TakePage();
					} else if (page.dM()) {
						streamReader.EnqueuePage(page);
						page=streamReader.TakePage();
					}
					page.dH();
				} catch (BigQueryException ex) {
					Fail(ex);
					return;
				}
				nestedFieldDepth=0;
				inRow=true;
				fieldIndex=1;
			}
		}

		public void EndValue() {
			string json, interval, range;
			bool wasInternal;
			BigQueryException error;

			if (finished) {
				return;
			}
			// When the outermost nested value closes, its JSON becomes one cell; an empty object
			// "{}" is stored as null.
			if (nestingDepth>0) {
				nestingDepth--;
				if (!skipNested) {
					jsonWriter.WriteObjectEnd();
				}
				if (nestingDepth==0) {
					if (!skipNested) {
						json=jsonWriter.GetText();
						if (json.Equals("{}")) {
							AppendValue(null);
						} else {
							AppendValue(json);
						}
						fieldIndex++;
					}
					skipNested=false;
				}
				return;
			}
			if (intervalDepth>0) {
				internalFlags.N();
				intervalDepth--;
				if (intervalDepth==0) {
					interval=BigQueryValueConverter.FormatInterval(intervalMonths, intervalDays, intervalMicros);
					AppendValue(interval);
					fieldIndex++;
				}
				return;
			}
			if (rangeDepth>0) {
				internalFlags.N();
				rangeDepth--;
				if (rangeDepth==0) {
					range="["+rangeStart+", "+rangeEnd+")";
					AppendValue(range);
					fieldIndex++;
				}
				return;
			}
			// Closes a field wrapper inside the row without ending the row.
			if (nestedFieldDepth>0) {
				wasInternal=internalFlags.N()==1;
				if (!wasInternal) {
					nestedFieldDepth--;
				}
				return;
			}
			// End of a row: rowCount is increased, and the page is enqueued once it reports dM().
			inRow=false;
			if (page==null) {
				try {
					page=streamReader.TakePage();
				} catch (BigQueryException ex) {
					error=ex;
					Fail(error);
					return;
				}
			}
			rowCount++;
			// With rowLimit 3, the third row sets finished, and Fail(null) then ends the stream.
			if (rowLimit!=-1&&rowCount==rowLimit) {
				finished=true;
			}
			if (page.dM()) {
				try {
					streamReader.EnqueuePage(page);
				} catch (BigQueryException ex) {
					error=ex;
					Fail(error);
					return;
				}
				page=null;
			}
			if (finished) {
				Fail(null);
			}
		}

		/// <summary>
		/// Writes to the mapped column when a field map exists, and to the position otherwise;
		/// columnIndex moves on in both cases.
		/// </summary>
		private void AppendValue(string value) {
			try {
				if (fieldMap!=null) {
					page.an(fieldMap[columnIndex], value);
				} else {
					page.an(columnIndex, value);
				}
				columnIndex++;
			} catch (BigQueryException ex) {
				Fail(ex);
			}
		}

		public void BeginArray(string name, AvroSchema schema, FieldDefinition field, ReadOptions options) {
			int count, n;

			if (finished) {
				return;
			}
			if (nestingDepth==0) {
				// A false nullFlags entry means the array is not serialized: its nullCounts cells
				// are written as null, and its schema entries are skipped.
				skipNested=!nullFlags[fieldIndex];
				if (skipNested) {
					count=nullCounts[fieldIndex];
					fieldIndex+=skipSteps[fieldIndex];
					for (n=0; n<count; n++) {
						AppendValue(null);
					}
				} else {
					jsonWriter.Reset();
					jsonWriter.WriteArrayStart(null);
				}
			} else if (!skipNested) {
				jsonWriter.WriteArrayStart(name);
			}
			nestingDepth++;
		}

		public void EndArray() {
			string json;

			if (finished) {
				return;
			}
			nestingDepth--;
			if (!skipNested) {
				jsonWriter.WriteArrayEnd();
			}
			if (nestingDepth==0) {
				if (!skipNested) {
					json=jsonWriter.GetText();
					// An empty array becomes null only when omitEmptyArrays is set; otherwise "[]"
					// is stored.
					if (json.Equals("[]")&&omitEmptyArrays) {
						AppendValue(null);
					} else {
						AppendValue(json);
					}
					fieldIndex++;
				}
				skipNested=false;
			}
		}

		public void BeginGroup(string name, AvroSchema schema, FieldDefinition field, ReadOptions options) {}

		public void EndGroup() {}

		/// <summary>
		/// Turns a scalar into cell text. Type codes 1, 2 and 3 give tick counts, 4 is parsed by
		/// ParseDateTimeMicros, and 5 and 6 are decoded with the schema's scale and precision.
		/// Otherwise the value's runtime type and the schema kind decide.
		/// </summary>
		public static string FormatValue(int typeCode, AvroSchema schema, object value) {
			long number;
			string text;

			if (value==null) {
				return null;
			}
			if (typeCode==1) {
				number=(((long)value+BigQueryValueConverter.EpochOffsetMicros)*BigQueryValueConverter.TicksPerMicrosecond);
				return ""+number;
			}
			if (typeCode==3) {
				number=(long)value;
				number=number*BigQueryValueConverter.TicksPerMicrosecond;
				number-=number%BigQueryValueConverter.TicksPerMillisecond;
				return ""+number;
			}
			if (typeCode==2) {
				number=(((long)value+BigQueryValueConverter.EpochOffsetDays)*BigQueryValueConverter.TicksPerDay);
				return ""+number;
			}
			if (typeCode==4) {
				return ""+BigQueryValueConverter.ParseDateTimeMicros((string)value);
			}
			if (typeCode==5||typeCode==6) {
				return LittleEndianReader.W((byte[])value, schema.Scale, schema.Precision).J(28).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			// If byte conversion throws, the cell becomes null instead of failing the row.
			if (value is byte[]) {
				try {
					text=StringHelpers.bz((byte[])value);
				} catch (Exception) {
					text=null;
				}
				return text;
			}
			if (schema.Kind==AvroTypeKind.String) {
				return (string)value;
			}
			if (schema.Kind==AvroTypeKind.Double) {
				return ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			return ""+value;
		}

		public void SetMetadataValue(string name, AvroSchema schema, FieldDefinition field, object value, ReadOptions options) {
			string text;
			int count, n;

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
				if (schema.Kind==AvroTypeKind.Int) {
					if (name.Equals("start")) {
						rangeStart=DateTimeValue.t(((long)value+BigQueryValueConverter.EpochOffsetDays)*BigQueryValueConverter.TicksPerDay, false).Rq("yyyy-MM-dd");
					} else if (name.Equals("end")) {
						rangeEnd=DateTimeValue.t(((long)value+BigQueryValueConverter.EpochOffsetDays)*BigQueryValueConverter.TicksPerDay, false).Rq("yyyy-MM-dd");
					}
				} else if (schema.Kind==AvroTypeKind.Long) {
					if (name.Equals("start")) {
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
			// Scalars inside nested arrays or records go into the JSON text unless the whole
			// structure is being skipped.
			if (nestingDepth>0) {
				if (!skipNested) {
					jsonWriter.WriteFieldValue(name, schema, value);
				}
				return;
			}
			if (value!=null) {
				text=FormatValue(typeCodes[fieldIndex], schema, value);
				AppendValue(text);
				fieldIndex++;
			} else {
				// A null top-level value fills nullCounts cells with null and skips skipSteps
				// entries.
				count=nullCounts[fieldIndex];
				fieldIndex+=skipSteps[fieldIndex];
				for (n=0; n<count; n++) {
					AppendValue(null);
				}
			}
		}

		/// <summary>
		/// The "__" prefix is how both readers and JsonTextWriter recognise wrapper levels.
		/// </summary>
		public static bool IsInternalName(string name) {
			bool isInternal=name.StartsWith("__");
			return isInternal;
		}
    }
}
