/*
 * Flattens a stream of nested parse events into rows of string cells for a sink. The constructor
 * builds an EhC parser over the source with this object as its handler. tr and Mw handle object
 * starts and ends, Lf and My handle array starts and ends, and Z handles scalar values. A cursor,
 * fieldIndex, walks the preorder schema arrays set through X, P, W and O, while columnIndex counts
 * the cells written to the current row. Nested or collapsed values are captured as JSON text
 * through an EKu writer, and interval objects are rebuilt from their months, days and microseconds
 * members.
 */
using dbo230h;
using System;
using System.Globalization;

namespace dbo230h
{
	internal sealed class EKG : EKa, Eha
	{
		private int rowLimit;

		private int rowOffset;

		private bool expandObjects;

		private int columnCount;

		private EEa sink;

		private EhC parser;

		private SER row;

		private int rowCount;

		private bool stopped = false;

		/// <summary>
		/// Preorder per-field schema arrays, with index 0 for the root. subtreeSizes lets a null or
		/// skipped field jump past all of its descendants.
		/// </summary>
		private int[] subtreeSizes;

		private int[] leafCounts;

		private bool[] collapsedFlags;

		private int[] typeCodes;

		private bool inRow;

		private int columnIndex;

		/// <summary>
		/// Slot in the schema arrays for the field that the next top-level event belongs to.
		/// </summary>
		private int fieldIndex;

		private int nestingDepth;

		/// <summary>
		/// Number of open flattened record objects in the current row, so that Mw can tell a
		/// record's end from the row's end.
		/// </summary>
		private int openObjects;

		/// <summary>
		/// True while a top-level array field whose collapsed flag is false is being discarded; its
		/// null cells were already written when the array opened.
		/// </summary>
		private bool skipping = false;

		private EKu jsonWriter;

		/// <summary>
		/// One entry per object opened inside a row: 1 for a "__" marker, 0 otherwise. Mw pops it
		/// to decide whether openObjects shrinks.
		/// </summary>
		private PZ objectMarkers;

		private int intervalDepth;

		private long intervalMonths;

		private long intervalDays;

		private long intervalMicros;

		/// <summary>
		/// Maps each field position to a column position. When it is null, cells are written in
		/// positional order.
		/// </summary>
		private int[] columnMap;

		public EKG(EEa target, ESZ source)
		{
			sink = target;
			parser = new EhC(this);
			parser.s(source);
			rowLimit = -1;
			rowCount = 0;
			expandObjects = true;
			nestingDepth = 0;
			jsonWriter = new EKu();
			objectMarkers = new PZ();
		}

		private void Fail(System.Exception error)
		{
			stopped = true;
			sink.d(error);
		}

		public void LS(int value)
		{
			rowLimit = value;
		}

		public void LD(int value)
		{
			rowOffset = value;
		}

		public void Ln(bool value)
		{
			expandObjects = value;
		}

		public void Q(int value)
		{
			columnCount = value;
		}

		public void X(int[] value)
		{
			subtreeSizes = value;
		}

		public void P(int[] value)
		{
			leafCounts = value;
		}

		public void W(bool[] value)
		{
			collapsedFlags = value;
		}

		public void O(int[] value)
		{
			typeCodes = value;
		}

		/// <summary>
		/// If any field name is not found in columns, the whole map is dropped and SetValue falls
		/// back to positional order.
		/// </summary>
		public void A(string[] columns, string[] fields)
		{
			columnMap = new int[fields.Length];
			for (int i = 0; i < fields.Length; i++)
			{
				int position = aa.PS(columns, fields[i]);
				if (position == -1)
				{
					columnMap = null;
					break;
				}
				columnMap[i] = aa.PS(columns, fields[i]);
			}
		}

		/// <summary>
		/// Hands over a row that still holds cells but was not yet passed to the sink.
		/// </summary>
		public void Mr()
		{
			if (row != null && row.tg() > 0)
			{
				sink.E(row);
			}
		}

		public void Lr(ESZ source)
		{
		}

		public void tr(string name, object value)
		{
			if (stopped)
			{
				return;
			}
			// When expandObjects is false, every object field except type code 7 (interval) is
			// captured as JSON text instead of being flattened.
			if (nestingDepth > 0 || (!expandObjects && inRow && typeCodes[fieldIndex] != 7))
			{
				if (nestingDepth == 0)
				{
					// Starts a fresh capture. The outermost object is written with no key.
					jsonWriter.O();
				}
				if (!skipping)
				{
					jsonWriter.c((nestingDepth == 0) ? null : name);
				}
				nestingDepth++;
			}
			else if (!inRow)
			{
				try
				{
					columnIndex = 0;
					if (row == null)
					{
						row = sink.Y();
					}
					// The same row object is cleared and reused until it is handed to the sink.
					row.ty();
				}
				catch (PP ex)
				{
					Fail(ex);
					return;
				}
				openObjects = 0;
				inRow = true;
				// Starts at 1 because slot 0 of the schema arrays is the root node.
				fieldIndex = 1;
			}
			else
			{
				// Marker objects take no schema slot. Record objects move the cursor to their
				// first child.
				bool marker = B(name);
				objectMarkers.G(marker ? 1 : 0);
				if (!marker)
				{
					if (typeCodes[fieldIndex] == 7)
					{
						intervalDepth++;
					}
					else
					{
						fieldIndex++;
						openObjects++;
					}
				}
			}
		}

		/// <summary>
		/// Unwinds in the same priority as tr: JSON capture first, then interval, then record or
		/// marker, and otherwise the end of the row.
		/// </summary>
		public void Mw()
		{
			if (stopped)
			{
				return;
			}
			if (nestingDepth > 0)
			{
				nestingDepth--;
				if (!skipping)
				{
					jsonWriter.B();
				}
				if (nestingDepth == 0)
				{
					if (!skipping)
					{
						string text = jsonWriter.P();
						// An empty captured object becomes a null cell rather than "{}".
						if (text.Equals("{}"))
						{
							SetValue(null);
						}
						else
						{
							SetValue(text);
						}
						fieldIndex++;
					}
					skipping = false;
				}
			}
			else if (intervalDepth > 0)
			{
				objectMarkers.F();
				intervalDepth--;
				if (intervalDepth == 0)
				{
					// Formatted by EKW.X only once the outermost interval object closes.
					string s = EKW.X(intervalMonths, intervalDays, intervalMicros);
					SetValue(s);
					fieldIndex++;
				}
			}
			else if (openObjects > 0)
			{
				bool marker = objectMarkers.F() == 1;
				if (!marker)
				{
					openObjects--;
				}
			}
			else
			{
				inRow = false;
				if (row == null)
				{
					try
					{
						row = sink.Y();
					}
					catch (PP ex)
					{
						Fail(ex);
						return;
					}
				}
				rowCount++;
				// A rowLimit of -1 means no limit. Once the limit is reached, every later event is
				// ignored.
				if (rowLimit != -1 && rowCount == rowLimit)
				{
					stopped = true;
				}
				// The row is sent and dropped only when tK() holds, so the next row asks the sink
				// for a new one. Otherwise the same object is cleared and refilled.
				if (row.tK())
				{
					try
					{
						sink.E(row);
					}
					catch (PP ex2)
					{
						Fail(ex2);
						return;
					}
					row = null;
				}
				if (stopped)
				{
					// After the last allowed row, the sink is signalled with a null error.
					Fail(null);
				}
			}
		}

		/// <summary>
		/// A PP from the row stops all processing. columnIndex advances only when the write
		/// succeeds.
		/// </summary>
		private void SetValue(string value)
		{
			try
			{
				if (columnMap != null)
				{
					row.fu(columnMap[columnIndex], value);
				}
				else
				{
					row.fu(columnIndex, value);
				}
				columnIndex++;
			}
			catch (PP ex)
			{
				Fail(ex);
			}
		}

		public void Lf(string name)
		{
			if (stopped)
			{
				return;
			}
			if (nestingDepth != 0)
			{
				if (!skipping)
				{
					jsonWriter.X(name);
				}
			}
			else
			{
				// At top level, a field whose collapsed flag is false is discarded along with its
				// contents, and a collapsed field starts a JSON array capture.
				skipping = !collapsedFlags[fieldIndex];
				if (skipping)
				{
					// For example, a record with 3 leaf columns has subtree size 4, so 3 null
					// cells are written and fieldIndex moves 4 slots.
					int count = leafCounts[fieldIndex];
					fieldIndex += subtreeSizes[fieldIndex];
					for (int i = 0; i < count; i++)
					{
						SetValue(null);
					}
				}
				else
				{
					jsonWriter.O();
					jsonWriter.X(null);
				}
			}
			nestingDepth++;
		}

		public void My()
		{
			if (stopped)
			{
				return;
			}
			nestingDepth--;
			if (!skipping)
			{
				jsonWriter.k();
			}
			if (nestingDepth == 0)
			{
				if (!skipping)
				{
					string text = jsonWriter.P();
					// An empty captured array becomes a null cell.
					if (text.Equals("[]"))
					{
						SetValue(null);
					}
					else
					{
						SetValue(text);
					}
					fieldIndex++;
				}
				skipping = false;
			}
		}

		public void Lq(string value)
		{
		}

		public void MK()
		{
		}

		/// <summary>
		/// Picks the cell text by the field's type code first, then by the value's runtime type,
		/// then by its JSON kind. A null value stays null.
		/// </summary>
		public static string Y(int typeCode, EhW kind, EhK info, object value)
		{
			if (value == null)
			{
				return null;
			}
			if (typeCode == 1)
			{
				long timestamp = ((long)value + EKW.H) * EKW.Y;
				return timestamp.ToString();
			}
			if (typeCode == 3)
			{
				long time = (long)value * EKW.Y;
				// Truncates the scaled value down to a multiple of EKW.p.
				time -= time % EKW.p;
				return time.ToString();
			}
			if (typeCode == 2)
			{
				long date = ((long)value + EKW.b) * EKW.c;
				return date.ToString();
			}
			if (typeCode == 4)
			{
				return EKW.R((string)value).ToString();
			}
			if (typeCode == 5 || typeCode == 6)
			{
				// Decodes the bytes through KCR.Q using info's Y and i, applies Y(28), and formats
				// with the invariant culture.
				return KCR.Q((byte[])value, info.Y, info.i).Y(28).ToString(CultureInfo.InvariantCulture);
			}
			// Any other byte array is rendered by aa.hb. If that throws, the cell is null.
			if (value is byte[])
			{
				try
				{
					return aa.hb((byte[])value);
				}
				catch (System.Exception)
				{
					return null;
				}
			}
			if (kind == EhW.Json_str)
			{
				return (string)value;
			}
			if (kind == EhW.Json_real)
			{
				// Uses the invariant culture so the decimal separator does not depend on the
				// thread culture.
				return ((double)value).ToString(CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}

		public void Z(string name, EhW kind, EhE token, EhK info, object value)
		{
			if (stopped)
			{
				return;
			}
			// Inside an interval, only the members months, days and microseconds are kept.
			if (intervalDepth > 0)
			{
				if (name.Equals("months"))
				{
					intervalMonths = (long)value;
				}
				else if (name.Equals("days"))
				{
					intervalDays = (long)value;
				}
				else if (name.Equals("microseconds"))
				{
					intervalMicros = (long)value;
				}
			}
			else if (nestingDepth > 0)
			{
				if (!skipping)
				{
					jsonWriter.P(name, kind, value);
				}
			}
			else if (value == null)
			{
				// A null top-level value writes a null for every leaf column of its field and
				// skips the field's subtree.
				int count = leafCounts[fieldIndex];
				fieldIndex += subtreeSizes[fieldIndex];
				for (int i = 0; i < count; i++)
				{
					SetValue(null);
				}
			}
			else
			{
				string s = Y(typeCodes[fieldIndex], kind, info, value);
				SetValue(s);
				fieldIndex++;
			}
		}

		/// <summary>
		/// A "__" prefix marks wrapper objects that add no schema level.
		/// </summary>
		public static bool B(string name)
		{
			return name.StartsWith("__");
		}
	}
}
