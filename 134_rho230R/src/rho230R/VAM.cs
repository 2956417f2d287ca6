/*
 * Keeps the state behind one ODBC descriptor handle. Header values (alloc type, array size, bind
 * type and three caller-supplied pointers) live in its own fields, and per-column records live in
 * a VMt collection created on first use. The SQLGetDescField, SQLGetDescRec, SQLSetDescField,
 * SQLSetDescRec, SQLCopyDesc and SQLFreeHandle entry points each log through the connection's
 * logger when there is one, call base.M, do their work and return base.w with the diagnostic they
 * produced or null. The setters tell the statement linked through Z which record changed.
 */
using System;
using System.Collections;

namespace rho230R
{
	internal sealed class VAM : VAD
	{
		/// <summary>
		/// Owning connection; it supplies the logger and is told when this descriptor is freed.
		/// </summary>
		private VAS connection;
		/// <summary>
		/// Created by HH or H on first need; N reports 0 while it is still null.
		/// </summary>
		private VMt records;
		/// <summary>
		/// Set through Z; when present, it receives the record number after every SetDescField and
		/// SetDescRec call.
		/// </summary>
		private VMS boundStatement;
		private short allocType = 1;
		private int arraySize = 1;
		private int bindType = 0;
		private IntPtr arrayStatusPtr = IntPtr.Zero;
		private IntPtr bindOffsetPtr = IntPtr.Zero;
		private IntPtr rowsProcessedPtr = IntPtr.Zero;
		private int state = 1;
		public VAM(VAS connection)
		{
			this.connection = connection;
			this.Reset();
		}
		public short H()
		{
			short value = this.allocType;
			return value;
		}
		public void Q(short value)
		{
			this.allocType = value;
		}
		public int w()
		{
			int value = this.arraySize;
			return value;
		}
		public void o(int value)
		{
			this.arraySize = value;
		}
		public int V()
		{
			int value = this.bindType;
			return value;
		}
		public void I(int value)
		{
			this.bindType = value;
		}
		public int r()
		{
			int value = this.state;
			return value;
		}
		public void B(int value)
		{
			this.state = value;
		}
		/// <summary>
		/// Counts records without creating the collection, unlike HH and H.
		/// </summary>
		public int N()
		{
			int value = this.records == null ? 0 : this.records.c();
			return value;
		}
		public IntPtr s()
		{
			IntPtr value = this.arrayStatusPtr;
			return value;
		}
		public void N(IntPtr value)
		{
			this.arrayStatusPtr = value;
		}
		public IntPtr o()
		{
			IntPtr value = this.bindOffsetPtr;
			return value;
		}
		public void x(IntPtr value)
		{
			this.bindOffsetPtr = value;
		}
		public IntPtr Hq()
		{
			IntPtr value = this.rowsProcessedPtr;
			return value;
		}
		public void J(IntPtr value)
		{
			this.rowsProcessedPtr = value;
		}
		/// <summary>
		/// Returns the live collection, creating it if needed, so callers see later changes to it.
		/// </summary>
		public IEnumerable HH()
		{
			if(this.records == null)
			{
				this.records = new VMt(this);
			}
			IEnumerable result = this.records;
			return result;
		}
		internal VAS HY()
		{
			VAS result = this.connection;
			return result;
		}
		/// <summary>
		/// Copies this descriptor into target through f and g and then reports success; a null
		/// target copies nothing and still returns success.
		/// </summary>
		public int L(VAM target)
		{
			VAU log = COq();
			if(log != null)
			{
				log.x(VAU.F, "SQLCopyDesc", "targetDescHandle: {0}", target);
			}
			base.M();
			VAM.f(this, target);
			return base.w(null);
		}
		/// <summary>
		/// Detaches from the connection before base.COk runs, and only when a connection exists.
		/// </summary>
		public int Hw()
		{
			VAU log = COq();
			if(log != null)
			{
				log.L(VAU.F, "SQLFreeHandle", "handleType: SQL_HANDLE_DESC(4)");
			}
			base.M();
			if(this.connection != null)
			{
				this.connection.K(this);
			}
			return base.COk();
		}
		/// <summary>
		/// Reads one header or record field into the caller's buffer. Each known identifier is
		/// wrapped in a VAt with its value type (short, int, pointer or string) and written out by
		/// VAj.f. An unknown identifier returns the VAB.Q diagnostic and writes nothing.
		/// </summary>
		public int J(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, IntPtr stringLength, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.I(VAU.F, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", recNumber, fieldIdentifier, value, bufferLength, stringLength);
			}
			base.M();
			OdbcDiagnostic error = null;
			VAt field = null;
			// The record is requested with create set to true before the switch, so header-field
			// reads also go through the record lookup; this also ensures records is non-null for
			// case 1001.
			VML record = this.H((int)recNumber, true);
			switch(fieldIdentifier)
			{
			case 1099:
				field = new VAt(fieldIdentifier, VAL.SHORT, this.allocType);
				break;
			case 20:
				field = new VAt(fieldIdentifier, VAL.INT, this.arraySize);
				break;
			case 21:
				field = new VAt(fieldIdentifier, VAL.POINTER, this.arrayStatusPtr);
				break;
			case 24:
				field = new VAt(fieldIdentifier, VAL.POINTER, this.bindOffsetPtr);
				break;
			case 25:
				field = new VAt(fieldIdentifier, VAL.INT, this.bindType);
				break;
			case 1001:
				field = new VAt(fieldIdentifier, VAL.SHORT, this.records.c());
				break;
			case 34:
				field = new VAt(fieldIdentifier, VAL.POINTER, this.rowsProcessedPtr);
				break;
			case 11:
				field = new VAt(fieldIdentifier, VAL.INT, record.W);
				break;
			case 22:
				field = new VAt(fieldIdentifier, VAL.STRING, record.K);
				break;
			case 23:
				field = new VAt(fieldIdentifier, VAL.STRING, record.L);
				break;
			case 12:
				field = new VAt(fieldIdentifier, VAL.INT, record.O);
				break;
			case 17:
				field = new VAt(fieldIdentifier, VAL.STRING, record.kld);
				break;
			case 2:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.kle);
				break;
			case 1010:
				field = new VAt(fieldIdentifier, VAL.POINTER, record.klf);
				break;
			case 1007:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.klg);
				break;
			case 26:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.H());
				break;
			case 6:
				field = new VAt(fieldIdentifier, VAL.INT, record.b);
				break;
			case 9:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.P);
				break;
			case 1009:
				field = new VAt(fieldIdentifier, VAL.POINTER, record.N());
				break;
			case 18:
				field = new VAt(fieldIdentifier, VAL.STRING, record.s);
				break;
			case 1003:
				field = new VAt(fieldIdentifier, VAL.INT, record.klh);
				break;
			case 27:
				field = new VAt(fieldIdentifier, VAL.STRING, record.kli);
				break;
			case 28:
				field = new VAt(fieldIdentifier, VAL.STRING, record.klj);
				break;
			case 29:
				field = new VAt(fieldIdentifier, VAL.STRING, record.klk);
				break;
			case 1011:
				field = new VAt(fieldIdentifier, VAL.STRING, record.v);
				break;
			case 1008:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.kll);
				break;
			case 32:
				field = new VAt(fieldIdentifier, VAL.INT, record.x());
				break;
			case 1013:
				field = new VAt(fieldIdentifier, VAL.INT, record.kln);
				break;
			case 1004:
				field = new VAt(fieldIdentifier, VAL.POINTER, record.k);
				break;
			case 33:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.l);
				break;
			case 1005:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.r());
				break;
			case 35:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.a);
				break;
			case 1006:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.klp);
				break;
			case 16:
				field = new VAt(fieldIdentifier, VAL.STRING, record.U);
				break;
			case 13:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.klq);
				break;
			case 15:
				field = new VAt(fieldIdentifier, VAL.STRING, record.klr);
				break;
			case 1002:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.I);
				break;
			case 14:
				field = new VAt(fieldIdentifier, VAL.STRING, record.d);
				break;
			case 1012:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.kls);
				break;
			case 8:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.c(record.klu, (short)0));
				break;
			case 10:
				field = new VAt(fieldIdentifier, VAL.SHORT, record.klt);
				break;
			default:
				error = VAB.Q;
				break;
			}
			if(error != null)
			{
				return base.w(error);
			}
			if(field != null)
			{
				error = VAj.f(field, value, (int)((short)bufferLength), stringLength, typeof(int), encoding);
			}
			return base.w(error);
		}
		/// <summary>
		/// Fills the name, type, subtype, length, precision, scale and nullable outputs from one
		/// record, in that order. The first output that fails ends the call, so the outputs after
		/// it are left unwritten.
		/// </summary>
		public int m(short recNumber, IntPtr name, short bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.B(VAU.F, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable);
			}
			base.M();
			OdbcDiagnostic error = null;
			VML record = this.H((int)recNumber, true);
			error = VAj.o(record.v, name, (int)bufferLength, stringLength, typeof(int), true, encoding);
			if(error != null)
			{
				return base.w(error);
			}
			error = VAj.T(record.I, type);
			if(error != null)
			{
				return base.w(error);
			}
			error = VAj.T(record.klg, subType);
			if(error != null)
			{
				return base.w(error);
			}
			error = VAj.J((int)record.kln, length);
			if(error != null)
			{
				return base.w(error);
			}
			error = VAj.T(record.r(), precision);
			if(error != null)
			{
				return base.w(error);
			}
			error = VAj.T(record.klp, scale);
			if(error != null)
			{
				return base.w(error);
			}
			error = VAj.T(record.kll, nullable);
			if(error != null)
			{
				return base.w(error);
			}
			return base.w(null);
		}
		/// <summary>
		/// Updates one header or record field from value. Depending on the identifier, value is
		/// read as an int, a short or a string, or is kept as a raw pointer. An unrecognized
		/// identifier is accepted without error and changes nothing in the first switch.
		/// </summary>
		public int u(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.CC(VAU.F, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", recNumber, fieldIdentifier, value, bufferLength);
			}
			base.M();
			OdbcDiagnostic error = null;
			VML record = this.H((int)recNumber, true);
			switch(fieldIdentifier)
			{
			case 20:
				this.arraySize = VAj.A(value);
				break;
			case 21:
				this.arrayStatusPtr = value;
				break;
			case 24:
				this.bindOffsetPtr = value;
				break;
			case 25:
				this.bindType = VAj.A(value);
				break;
			case 1001:
				// records is non-null here because the H call above created it.
				this.records.N(VAj.s(value));
				break;
			case 34:
				this.rowsProcessedPtr = value;
				break;
			case 2:
				record.f(VAj.s(value));
				break;
			case 1010:
				record.klf = value;
				break;
			case 1007:
				record.klg = VAj.s(value);
				break;
			case 26:
				record.x(new short?(VAj.s(value)));
				break;
			case 1009:
				record.T(value);
				break;
			case 1011:
				// Decodes the string at value, using bufferLength and encoding, into record.v; the
				// remaining steps still run, and this diagnostic is returned at the end.
				error = VAj.f(value, (int)bufferLength, out record.v, encoding);
				record.kls = 0;
				break;
			case 32:
				record.y(new int?(VAj.A(value)));
				break;
			case 1013:
				record.kln = VAj.A(value);
				break;
			case 1004:
				record.k = value;
				break;
			case 33:
				record.l = VAj.s(value);
				break;
			case 1005:
				record.H(VAj.s(value));
				break;
			case 35:
				record.a = VAj.s(value);
				break;
			case 1006:
				record.klp = VAj.s(value);
				break;
			case 1002:
				record.A(VAj.s(value));
				break;
			default:
				break;
			}
			// Setting any field other than 1004, 1009 or 1010 zeroes record.klf, the data pointer
			// that SetDescRec stores. A caller who changes the type (1002), for example, must set
			// the data pointer again afterwards; this reset also runs for unrecognized
			// identifiers.
			switch(fieldIdentifier)
			{
			case 1004:
			case 1009:
			case 1010:
				break;
			default:
				record.klf = IntPtr.Zero;
				break;
			}
			if(this.boundStatement != null)
			{
				this.boundStatement.J(recNumber);
			}
			return base.w(error);
		}
		/// <summary>
		/// Sets a record's type, subtype, length, precision and scale, plus its data, string-length
		/// and indicator pointers, in one call. Unlike SetDescField, this method assigns klf
		/// directly, so the data pointer is kept.
		/// </summary>
		public int k(short recNumber, short type, short subType, long length, short precision, short scale, IntPtr data, IntPtr stringLength, IntPtr indicator, int encoding)
		{
			VAU log = COq();
			if(log != null)
			{
				log.G(VAU.F, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", recNumber, type, subType, length, precision, scale, data, stringLength, indicator);
			}
			base.M();
			VML record = this.H((int)recNumber, true);
			record.I = type;
			record.klg = subType;
			record.kln = (int)length;
			record.H(precision);
			record.klp = scale;
			record.klf = data;
			record.k = stringLength;
			record.T(indicator);
			if(this.boundStatement != null)
			{
				this.boundStatement.J(recNumber);
			}
			return base.w(null);
		}
		public void HU()
		{
			bool flag = this.records != null;
			if(flag)
			{
				this.records.P();
			}
		}
		/// <summary>
		/// A null target makes this a no-op.
		/// </summary>
		public static void f(VAM source, VAM target)
		{
			bool flag = target != null;
			if(flag)
			{
				target.g(source);
			}
		}
		/// <summary>
		/// Copies header fields and a clone of the records. boundStatement and state are not
		/// copied, so the target keeps its own statement link and state. A null source.records leaves
		/// the target's records null.
		/// </summary>
		public void g(VAM source)
		{
			this.connection = source.connection;
			this.records = source.records == null ? null : (source.records.Clone() as VMt);
			this.allocType = source.allocType;
			this.arraySize = source.arraySize;
			this.bindType = source.bindType;
			// The pointers are copied as addresses, so source and target then refer to the same
			// caller buffers.
			this.arrayStatusPtr = source.arrayStatusPtr;
			this.bindOffsetPtr = source.bindOffsetPtr;
			this.rowsProcessedPtr = source.rowsProcessedPtr;
		}
		/// <summary>
		/// Forwards to records.H only when the collection exists; it never creates one.
		/// </summary>
		internal void f(int recNumber)
		{
			bool flag = this.records != null;
			if(flag)
			{
				this.records.H(recNumber);
			}
		}
		/// <summary>
		/// Creates the collection on first use; create is passed through unchanged to records.e.
		/// </summary>
		internal VML H(int recNumber, bool create)
		{
			bool flag = this.records == null;
			if(flag)
			{
				this.records = new VMt(this);
			}
			return this.records.e(recNumber, create);
		}
		/// <summary>
		/// Links the statement that u and k notify; passing null stops those notifications.
		/// </summary>
		internal void Z(VMS statement)
		{
			this.boundStatement = statement;
		}
		/// <summary>
		/// The logger comes from the connection; without a connection it is null, and every entry
		/// point then skips logging.
		/// </summary>
		internal override VAU COq()
		{
			bool flag = this.connection != null;
			VAU result;
			if (flag)
			{
				result = this.connection.COq();
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Restores the header defaults (alloc type 1, array size 1, bind type 0, zero pointers,
		/// state 1); records and boundStatement are not touched.
		/// </summary>
		private void Reset()
		{
			this.allocType = 1;
			this.arraySize = 1;
			this.bindType = 0;
			this.arrayStatusPtr = IntPtr.Zero;
			this.bindOffsetPtr = IntPtr.Zero;
			this.rowsProcessedPtr = IntPtr.Zero;
			this.state = 1;
		}
	}
}
