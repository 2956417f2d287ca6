/*
 * Converts value lists, row lists and single cells to and from a binary stream. Each Read method
 * consumes fields in exactly the order its Write counterpart produces them. WriteNode may nest a
 * whole value list through WriteContents, and every list element passes through WriteValue and
 * ReadValue. Each cell starts with an int tag: -1 means no value, -2 means a key object whose code
 * and nested cell follow, and any other tag is the type number that chooses the payload encoding.
 * WriteKeyType and CreateKey share the key codes, so changing one needs the same change in the
 * other.
 */
using QueryRewriting;

namespace QueryRewriting
{
    class ObjectSerializer : IValueCodec
    {
        /// <summary>Writes a value list.</summary>
	public void WriteContents(IBinaryWriter stream, IValueList col)
	{
		// Layout is length, boolean, first int array, second int array, then the element count and
		// each element; ReadGroup reads them back in this order.
		stream.cV(col.GetLength());
		stream.cO(col.IH());
		int[] t = col.IZ();
		// A null array is written as length -1 so ReadGroup restores null; an empty array writes 0
		// and no elements.
		if (t == null)
		{
			stream.cV(-1);
		}
		else
		{
			stream.cV(t.Length);
			for (int i = 0; i < t.Length; i++)
			{
				stream.cV(t[i]);
			}
		}
		int[] key = col.bT();
		if (key == null)
		{
			stream.cV(-1);
		}
		else
		{
			stream.cV(key.Length);
			for (int i = 0; i < key.Length; i++)
			{
				stream.cV(key[i]);
			}
		}
		int count = col.Count;
		stream.cV(count);
		for (int i = 0; i < count; i++)
		{
			this.WriteValue(stream, col.RX(i));
		}
	}

        /// <summary>Reads a value list.</summary>
	public IValueList ReadGroup(IBinaryReader stream)
	{
		// Any negative array length read here leaves that array null, mirroring WriteContents.
		int length = stream.mc();
		bool flag = stream.mZ();
		int columnCount = stream.mc();
		int[] sc = null;
		if (columnCount >= 0)
		{
			sc = new int[columnCount];
			for (int i = 0; i < columnCount; i++)
			{
				sc[i] = stream.mc();
			}
		}
		int keyCount = stream.mc();
		int[] sck = null;
		if (keyCount >= 0)
		{
			sck = new int[keyCount];
			for (int i = 0; i < keyCount; i++)
			{
				sck[i] = stream.mc();
			}
		}
		// The list is built before its elements are read, with an empty name and a null field set,
		// since the stream holds only the length, flag and two arrays.
		IRowPair list = KeyFactory2.j(flag, "", (IFieldSet) null, sc, sck, length);
		int count = stream.mc();
		for (int i = 0; i < count; i++)
		{
			list.AddFlattened(this.ReadValue(stream));
		}
		return list;
	}

        /// <summary>Writes a row list.</summary>
	public void WriteNode(IBinaryWriter stream, IRowList2 row)
	{
		// The FlaggedRow marker goes first so ReadNode knows which extra fields follow; the owner
		// is preceded by a presence boolean because it may be null.
		bool flagged = row is FlaggedRow;
		stream.cO(flagged);
		stream.cV(row.GetLength());
		stream.cV(row.GetCapacity());
		if (flagged)
		{
			FlaggedRow r = (FlaggedRow) row;
			stream.cO(r.IsFlagged());
			IRowList owner = r.GetOwner();
			stream.cO(owner != null);
			if (owner != null)
			{
				this.WriteContents(stream, owner);
			}
		}
		int c = row.Count;
		stream.cV(c);
		for (int i = 0; i < c; i++)
		{
			this.WriteValue(stream, row.RX(i));
		}
	}

        /// <summary>Reads a row list.</summary>
	public IRowList2 ReadNode(IBinaryReader stream)
	{
		// A row that was not a FlaggedRow is rebuilt as an ExpressionList whatever its original
		// class; in both branches the element count follows the optional fields, as WriteNode
		// placed it.
		bool flagged = stream.mZ();
		int length = stream.mc();
		int capacity = stream.mc();
		if (flagged)
		{
			bool isFlagged = stream.mZ();
			bool hasOwner = stream.mZ();
			IRowList owner = hasOwner ? (IRowList) this.ReadGroup(stream) : null;
			int count = stream.mc();
			FlaggedRow result = new FlaggedRow(length, isFlagged, owner);
			result.SetCapacity(capacity);
			for (int i = 0; i < count; i++)
			{
				result.AddFlattened(this.ReadValue(stream));
			}
			return result;
		}
		else
		{
			int count = stream.mc();
			ExpressionList list = new ExpressionList(length, count);
			list.SetCapacity(capacity);
			for (int i = 0; i < count; i++)
			{
				list.AddFlattened(this.ReadValue(stream));
			}
			return list;
		}
	}

        /// <summary>Writes the type code of a key.</summary>
	private void WriteKeyType(IBinaryWriter stream, IRowWriter item)
	{
		// The checks run in a fixed order and the first match wins; an unlisted type writes 0,
		// which CreateKey turns into a ValueRow.
		if (item is sgH)
		{
			stream.cV(3);
		}
		else if (item is sgY)
		{
			stream.cV(2);
		}
		else if (item is sgK)
		{
			stream.cV(1);
		}
		else if (item is sgB)
		{
			stream.cV(4);
		}
		else if (item is spR)
		{
			stream.cV(5);
		}
		else if (item is spc)
		{
			stream.cV(6);
		}
		else if (item is spM)
		{
			stream.cV(7);
		}
		else if (item is CounterRow)
		{
			stream.cV(8);
		}
		else if (item is SelectionRow)
		{
			stream.cV(9);
		}
		else
		{
			stream.cV(0);
		}
	}

        /// <summary>Creates a key for the given type code.</summary>
	private IRowWriter CreateKey(IBinaryReader stream)
	{
		// Builds an empty key for the code written by WriteKeyType; ReadValue fills in its value
		// afterwards. Codes outside 1 to 9 yield a ValueRow.
		int type = stream.mc();
		if (type == 1)
		{
			return new sgK();
		}
		else if (type == 2)
		{
			return new sgY();
		}
		else if (type == 3)
		{
			return new sgH();
		}
		else if (type == 4)
		{
			return new sgB(null);
		}
		else if (type == 5)
		{
			return new spR(1L);
		}
		else if (type == 6)
		{
			return new spc(0d);
		}
		else if (type == 7)
		{
			return new spM();
		}
		else if (type == 8)
		{
			return new CounterRow();
		}
		else if (type == 9)
		{
			return new SelectionRow();
		}
		else
		{
			return new ValueRow(null);
		}
	}

        /// <summary>Writes a single primitive value.</summary>
	private void WriteValue(IBinaryWriter stream, IDataValue value)
	{
		// A null value writes -1 and then -99 in the index slot, so ReadValue returns a
		// ConstantCell holding null with index -99, not a null reference.
		if (value == null)
		{
			stream.cV(-1);
			stream.cV(-99);
		}
		else if (value is IRowWriter)
		{
			IRowWriter key = (IRowWriter) value;
			stream.cV(-2);
			this.WriteKeyType(stream, key);
			// The key's raw value is written as a nested cell carrying the key's unset index, or
			// in the null form when there is none; ReadValue copies both back into the new key.
			object copy = key.GetRawValue();
			this.WriteValue(stream, copy == null ? null : new ConstantCell(copy, key.GetUnsetIndex(), false));
		}
		else
		{
			// Such values write only the -1 tag and their index, with no payload.
			if (value.HasOnlyNullKey())
			{
				stream.cV(-1);
				stream.cV(value.GetUnsetIndex());
			}
			else
			{
				int type = value.GetMaxParameters();
				stream.cV(type);
				stream.cV(value.GetUnsetIndex());
				object val = value.GetRawValue();
				if (type == CellMath.dl.ctx.j())
				{
					stream.cV((sbyte) val);
				}
				else if (type == CellMath.dl.X.j())
				{
					stream.cV((short) val);
				}
				else if (type == CellMath.dl.B.j())
				{
					stream.cV((int) val);
				}
				else if (type == CellMath.dl.r.j())
				{
					stream.cV((byte) val);
				}
				else if (type == CellMath.dl.w.j())
				{
					stream.cV((ushort) val);
				}
				else if (type == CellMath.dl.P.j())
				{
					stream.cK((long) val);
				}
				else if (type == CellMath.dl.l.j())
				{
					stream.cK((uint) val);
				}
				else if (type == CellMath.dl.d.j())
				{
					// The boxed ulong must be unboxed as ulong before converting, since unboxing
					// straight to long would throw; in an unchecked context the 64-bit pattern is
					// kept.
					stream.cK((long) (ulong) val);
				}
				else if (type == CellMath.dl.J.j())
				{
					stream.cd((float) val);
				}
				else if (type == CellMath.dl.t.j())
				{
					stream.cd((double) val);
				}
				else if (type == CellMath.dl.m.j())
				{
					stream.cn((string) val);
				}
				else if (type == CellMath.dl.O.j())
				{
					stream.cO((bool) val);
				}
				else if (type == CellMath.dl.G.j())
				{
					DateTimeParameterValue time = (DateTimeParameterValue) val;
					stream.cp(time.u());
					stream.cU(time.v());
					stream.cU(time.o());
					stream.cU(time.sr());
					stream.cU(time.sH());
					stream.cU(time.sI());
					stream.cV(time.r());
					stream.cV(time.sg());
					stream.cU(time.sE());
				}
				else if (type == CellMath.dl.a.j())
				{
					// decimal.GetBits gives the three words of the 96-bit integer and then the
					// flags word holding sign and scale; all four are needed to rebuild the exact
					// value.
					int[] arr = decimal.GetBits((decimal) val);
					stream.cV(arr[0]);
					stream.cV(arr[1]);
					stream.cV(arr[2]);
					stream.cV(arr[3]);
				}
				else if (type == CellMath.dl.V.j())
				{
					stream.cg((byte[]) val);
				}
				else if (type == CellMath.dl.s.j())
				{
					stream.cn(((TimeValue) val).ToString());
				}
				else
				{
					// An unknown type number falls back to the value's string form, which
					// ReadValue's last branch returns as a plain string cell.
					stream.cn(val.ToString());
				}
			}
		}
	}

        /// <summary>Reads a single primitive value.</summary>
	private IDataValue ReadValue(IBinaryReader stream)
	{
		// Every branch except -2 reads the index right after the tag, matching WriteValue.
		int type = stream.mc();
		if (type == -1)
		{
			int index = stream.mc();
			return new ConstantCell((object) null, index, false);
		}
		else if (type == -2)
		{
			IRowWriter key = this.CreateKey(stream);
			IDataValue val = this.ReadValue(stream);
			if (val != null && !val.HasOnlyNullKey())
			{
				key.SetState(val.GetRawValue());
				key.j(val.GetUnsetIndex());
			}
			return key;
		}
		int sa = stream.mc();
		if (type == CellMath.dl.ctx.j())
		{
			return new ConstantCell((sbyte) stream.mc(), sa, false);
		}
		else if (type == CellMath.dl.X.j())
		{
			return new ConstantCell((short) stream.mc(), sa, false);
		}
		else if (type == CellMath.dl.B.j())
		{
			return new ConstantCell(stream.mc(), sa, false);
		}
		else if (type == CellMath.dl.P.j())
		{
			return new ConstantCell((long) stream.mX(), sa, false);
		}
		else if (type == CellMath.dl.J.j())
		{
			return new ConstantCell((float) stream.mH(), sa, false);
		}
		else if (type == CellMath.dl.t.j())
		{
			return new ConstantCell((double) stream.mH(), sa, false);
		}
		else if (type == CellMath.dl.m.j())
		{
			return new ConstantCell((string) stream.aK(), sa, false);
		}
		else if (type == CellMath.dl.O.j())
		{
			return new ConstantCell((bool) stream.mZ(), sa, false);
		}
		else if (type == CellMath.dl.G.j())
		{
			// All nine fields are read even when plBuf is 1 and the time parts go unused, which
			// keeps the stream aligned for the next value.
			int da = stream.aV();
			int ty = stream.aT();
			int mo = stream.aT();
			int hour = stream.aT();
			int mi = stream.aT();
			int se = stream.aT();
			int nanos = stream.mc();
			int gmt = stream.mc();
			// Splits the seconds offset into hours, minutes and seconds: 19800 gives 5, 30 and 0,
			// and -5400 gives -1, -30 and 0 because C# division and remainder truncate toward
			// zero.
			int plh = gmt / 3600;
			int plm = (gmt % 3600) / 60;
			int pls = gmt % 60;
			int plBuf = stream.aT();
			DateTimeParameterValue tod;
			if (plBuf == 1)
			{
				tod = new DateTimeParameterValue(da, ty, mo);
			}
			else
			{
				// The constructor gets whole millions of nanos and NH gets the rest: 123456789
				// becomes 123 and 456789.
				tod = new DateTimeParameterValue(da, ty, mo, hour, mi, se, nanos / 1000000);
				tod.NH(nanos % 1000000);
			}
			tod.Vn(plh, plm, pls);
			tod.Nc(plBuf);
			return new ConstantCell(tod, sa, false);
		}
		else if (type == CellMath.dl.a.j())
		{
			int lo = stream.mc();
			int mid = stream.mc();
			int hi = stream.mc();
			int flags = stream.mc();
			// A negative flags word means the sign bit is set, and bits 16 to 23 hold the scale;
			// lo 15 with flags 0x00010000 gives 1.5.
			return new ConstantCell(new decimal(lo, mid, hi, flags < 0, (byte) ((flags >> 16) & 255)), sa, false);
		}
		else if (type == CellMath.dl.V.j())
		{
			return new ConstantCell((byte[]) stream.ad(), sa, false);
		}
		else if (type == CellMath.dl.s.j())
		{
			return new ConstantCell((TimeValue) TimeValue.E(stream.aK()), sa, false);
		}
		else if (type == CellMath.dl.r.j())
		{
			return new ConstantCell((byte) stream.mc(), sa, false);
		}
		else if (type == CellMath.dl.w.j())
		{
			return new ConstantCell((ushort) stream.mc(), sa, false);
		}
		else if (type == CellMath.dl.l.j())
		{
			return new ConstantCell((uint) stream.mX(), sa, false);
		}
		else if (type == CellMath.dl.d.j())
		{
			return new ConstantCell((ulong) stream.mX(), sa, false);
		}
		else
		{
			return new ConstantCell(stream.aK(), sa, false);
		}
	}
    }
}
