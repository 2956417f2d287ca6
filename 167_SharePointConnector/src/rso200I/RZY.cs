/*
 * Backs an ODBC descriptor handle. Header fields live on this object, while per-record fields live
 * on RZf records held in an RZc list that the handle creates lazily. The SQLGetDescField,
 * SQLGetDescRec, SQLSetDescField and SQLSetDescRec entry points each trace the call through the
 * owning connection, call base.t(), fetch the record through C and return N applied to the
 * outcome. Set operations afterwards notify an optional listener with the record number, and v
 * copies one handle's state into another for SQLCopyDesc.
 */
using System;
using System.Collections;

namespace rso200I
{
	internal sealed class RZY : RsZ
	{
		/// <summary>
		/// May be null; tracing and freeing both skip it in that case.
		/// </summary>
		private RZj connection;

		/// <summary>
		/// Created on first use by N or C. R, s and K tolerate it still being null.
		/// </summary>
		private RZc records;

		/// <summary>
		/// Set through u and told the record number after each SQLSetDescField or SQLSetDescRec
		/// call.
		/// </summary>
		private RZZ recordListener;

		private short allocType;

		private int arraySize;

		private int bindType;

		/// <summary>
		/// These caller-supplied pointers are stored and returned as given, and nothing in this
		/// class reads through them.
		/// </summary>
		private IntPtr arrayStatusPtr;

		private IntPtr bindOffsetPtr;

		private IntPtr rowsProcessedPtr;

		[System.Runtime.CompilerServices.SpecialName]
		public short j()
		{
			short result = allocType;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void M(short value)
		{
			allocType = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int M()
		{
			int result = arraySize;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Y(int value)
		{
			arraySize = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int b()
		{
			int result = bindType;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void d(int value)
		{
			bindType = value;
		}

		/// <summary>
		/// Reads the record list without creating it, so calling this before any record access
		/// returns 0.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int R()
		{
			int result = records == null ? 0 : records.R();
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IntPtr A()
		{
			IntPtr result = arrayStatusPtr;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void w(IntPtr value)
		{
			arrayStatusPtr = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IntPtr X()
		{
			IntPtr result = bindOffsetPtr;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void t(IntPtr value)
		{
			bindOffsetPtr = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IntPtr Y()
		{
			IntPtr result = rowsProcessedPtr;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void C(IntPtr value)
		{
			rowsProcessedPtr = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public IEnumerable N()
		{
			if (records == null)
			{
				records = new RZc(this);
			}
			IEnumerable result = records;
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal RZj f()
		{
			RZj result = connection;
			return result;
		}

		public int b(RZY targetDescHandle)
		{
			// A null target turns the copy into a no-op that still reports success through
			// N(null).
			M(RsZ.gmi, "SQLCopyDesc", "targetDescHandle: {0}", new object[1]
			{
				targetDescHandle
			});
			base.t();
			i(this, targetDescHandle);
			int result = N(null);
			return result;
		}

		public int t()
		{
			M(RsZ.gmi, "SQLFreeHandle", "handleType: SQL_HANDLE_DESC(4)", new object[0]);
			base.t();
			// The handle unregisters from its connection before GyD, and a handle without a
			// connection is simply released.
			if (connection != null)
			{
				connection.L(this);
			}
			int result = GyD();
			return result;
		}
		public int M(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, IntPtr stringLength, int iliOemType)
		{
			M(RsZ.gmi, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", new object[5]
			{
				recNumber,
				fieldIdentifier,
				value,
				bufferLength,
				stringLength
			});
			base.t();
			DiagnosticRecord error = null;
			Rst fieldValue = null;
			// Fetched before the switch even for header fields, so this call creates the record
			// list if it is missing. That is also why records is non-null in the 1001 case.
			RZf record = C(recNumber, true);
			switch (fieldIdentifier)
			{
			case 1099:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, allocType);
				break;
			case 20:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, arraySize);
				break;
			case 21:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_POINTER, arrayStatusPtr);
				break;
			case 24:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_POINTER, bindOffsetPtr);
				break;
			case 25:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, bindType);
				break;
			case 1001:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, records.R());
				break;
			case 34:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_POINTER, rowsProcessedPtr);
				break;
			case 11:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, record.O);
				break;
			case 22:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.k);
				break;
			case 23:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.p);
				break;
			case 12:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, record.x);
				break;
			case 17:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.gpc);
				break;
			case 2:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.G);
				break;
			case 1010:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_POINTER, record.gpd);
				break;
			case 1007:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpe);
				break;
			case 26:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.P());
				break;
			case 6:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, record.gpg);
				break;
			case 9:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gph);
				break;
			case 1009:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_POINTER, record.L());
				break;
			case 18:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.gpi);
				break;
			case 1003:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, record.gpj);
				break;
			case 27:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.e);
				break;
			case 28:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.a);
				break;
			case 29:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.I);
				break;
			case 1011:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.gpk);
				break;
			case 1008:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpl);
				break;
			case 32:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, record.f());
				break;
			case 1013:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SLONG, record.gpn);
				break;
			case 1004:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_POINTER, record.gpo);
				break;
			case 33:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpp);
				break;
			case 1005:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.K());
				break;
			case 35:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.M);
				break;
			case 1006:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpq);
				break;
			case 16:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.l);
				break;
			case 13:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpr);
				break;
			case 15:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.gps);
				break;
			case 1002:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpt);
				break;
			case 14:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_CHAR, record.D);
				break;
			case 1012:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.gpu);
				break;
			case 8:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.X());
				break;
			case 10:
				fieldValue = new Rst(fieldIdentifier, Rsc.SQL_C_SSHORT, record.T);
				break;
			default:
				// An unrecognised identifier returns this error without touching the caller's
				// output buffers.
				error = RZW.J;
				break;
			}
			int result;
			if (error != null)
			{
				result = N(error);
			}
			else
			{
				if (fieldValue != null)
				{
					// The value is written into the caller's buffer with the buffer length
					// narrowed to short. Any error from the conversion becomes the call's result.
					error = RZD.V(fieldValue, value, (short)bufferLength, stringLength, typeof(int), iliOemType);
				}
				result = N(error);
			}
			return result;
		}

		public int l(short recNumber, IntPtr name, short bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable, int iliOemType)
		{
			M(RsZ.gmi, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", new object[10]
			{
				recNumber,
				name,
				bufferLength,
				stringLength,
				type,
				subType,
				length,
				precision,
				scale,
				nullable
			});
			base.t();
			DiagnosticRecord error = null;
			RZf record = C(recNumber, true);
			int result;
			// Outputs are written in the order name, type, subtype, length, precision, scale and
			// nullable. The first failing write ends the call, and any outputs written before it
			// stay written.
			if ((error = RZD.l(record.gpk, name, bufferLength, stringLength, typeof(int), true, iliOemType)) != null)
			{
				result = N(error);
			}
			else
			{
				if ((error = RZD.O(record.gpt, type)) != null)
				{
					result = N(error);
				}
				else
				{
					if ((error = RZD.O(record.gpe, subType)) != null)
					{
						result = N(error);
					}
					else
					{
						if ((error = RZD.K(record.gpn, length)) != null)
						{
							result = N(error);
						}
						else
						{
							if ((error = RZD.O(record.K(), precision)) != null)
							{
								result = N(error);
							}
							else
							{
								if ((error = RZD.O(record.gpq, scale)) != null)
								{
									result = N(error);
								}
								else
								{
									if ((error = RZD.O(record.gpl, nullable)) != null)
									{
										result = N(error);
									}
									else
									{
										result = N(null);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		public int M(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, int iliOemType)
		{
			M(RsZ.gmi, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", new object[4]
			{
				recNumber,
				fieldIdentifier,
				value,
				bufferLength
			});
			base.t();
			DiagnosticRecord error = null;
			// Fetched up front because the second switch below writes to this record whatever
			// field is set, header fields included.
			RZf record = C(recNumber, true);
			switch (fieldIdentifier)
			{
			// Identifier 1099 and the other empty cases below are accepted and ignored. An
			// identifier not listed at all is ignored too, since there is no default case, and
			// such calls still report success.
			case 1099:
				break;
			case 20:
				arraySize = RZD.g(value);
				break;
			case 21:
				arrayStatusPtr = value;
				break;
			case 24:
				bindOffsetPtr = value;
				break;
			case 25:
				bindType = RZD.g(value);
				break;
			case 1001:
				// This changes the record count through the list, which exists because C ran
				// above.
				records.P(RZD.w(value));
				break;
			case 34:
				rowsProcessedPtr = value;
				break;
			case 11:
			case 12:
			case 17:
			case 22:
			case 23:
				break;
			case 2:
				record.X(RZD.w(value));
				break;
			case 1010:
				record.gpd = value;
				break;
			case 1007:
				record.gpe = RZD.w(value);
				break;
			case 26:
				record.u(RZD.w(value));
				break;
			case 6:
			case 9:
				break;
			case 1009:
				record.v(value);
				break;
			case 18:
			case 27:
			case 28:
			case 29:
			case 1003:
				break;
			case 1011:
				// The name is decoded from the caller's buffer into record.gpk. gpu is reset to 0
				// afterwards whether or not decoding reported an error.
				error = RZD.i(value, (int)bufferLength, out record.gpk, iliOemType);
				record.gpu = 0;
				break;
			case 1008:
				break;
			case 32:
				record.L(RZD.g(value));
				break;
			case 1013:
				record.gpn = RZD.g(value);
				break;
			case 1004:
				record.gpo = value;
				break;
			case 33:
				record.gpp = RZD.w(value);
				break;
			case 1005:
				record.C(RZD.w(value));
				break;
			case 35:
				record.M = RZD.w(value);
				break;
			case 1006:
				record.gpq = RZD.w(value);
				break;
			case 13:
			case 15:
			case 16:
				break;
			case 1002:
				record.gpt = RZD.w(value);
				break;
			case 14:
			case 3:
			case 4:
			case 5:
			case 7:
			case 8:
			case 10:
			case 19:
			case 30:
			case 31:
			case 1012:
				break;
			}
			// Setting any field other than 1004, 1009 or 1010 clears record.gpd, even when the
			// field is a header field. A caller setting several fields must therefore set 1010
			// last; for example, setting 1010 and then 1002 leaves gpd at zero.
			switch (fieldIdentifier)
			{
			case 1004:
			case 1009:
			case 1010:
				break;
			default:
				record.gpd = IntPtr.Zero;
				break;
			}
			// The listener is notified after every set, including one that was ignored or failed,
			// with the requested record number.
			if (recordListener != null)
			{
				recordListener.U(recNumber);
			}
			int result = N(error);
			return result;
		}

		public int l(short recNumber, short type, short subType, long length, short precision, short scale, IntPtr data, IntPtr stringLength, IntPtr indicator, int iliOemType)
		{
			M(RsZ.gmi, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", new object[9]
			{
				recNumber,
				type,
				subType,
				length,
				precision,
				scale,
				data,
				stringLength,
				indicator
			});
			base.t();
			RZf record = C(recNumber, true);
			// Every field is assigned without validation and length is narrowed to int. gpd keeps
			// the given data pointer because this path has no clearing step.
			record.gpt = type;
			record.gpe = subType;
			record.gpn = (int)length;
			record.C(precision);
			record.gpq = scale;
			record.gpd = data;
			record.gpo = stringLength;
			record.v(indicator);
			if (recordListener != null)
			{
				recordListener.U(recNumber);
			}
			// This call always reports success.
			int result = N(null);
			return result;
		}

		public void s()
		{
			if (records != null)
			{
				records.j();
			}
		}

		/// <summary>
		/// A null target is ignored, but source is dereferenced in v and must be non-null.
		/// </summary>
		public static void i(RZY source, RZY target)
		{
			if (target != null)
			{
				target.v(source);
			}
		}

		public void v(RZY source)
		{
			connection = source.connection;
			// The record list is replaced with a clone of the source's list, or with null when the
			// source has none. The connection reference is shared. The listener is not copied, so
			// the target keeps its own.
			records = ((source.records != null) ? (source.records.Clone() as RZc) : null);
			allocType = source.allocType;
			arraySize = source.arraySize;
			bindType = source.bindType;
			arrayStatusPtr = source.arrayStatusPtr;
			bindOffsetPtr = source.bindOffsetPtr;
			rowsProcessedPtr = source.rowsProcessedPtr;
		}

		internal void K(int lsIndex)
		{
			if (records != null)
			{
				records.Y(lsIndex);
			}
		}

		/// <summary>
		/// Creates the list on first use, like N, and then lets the list resolve the record number.
		/// </summary>
		internal RZf C(int recordNumber, bool isApd)
		{
			if (records == null)
			{
				records = new RZc(this);
			}
			RZf result = records.X(recordNumber, isApd);
			return result;
		}

		internal void u(RZZ @event)
		{
			recordListener = @event;
		}

		/// <summary>
		/// Trace output is dropped when there is no connection.
		/// </summary>
		internal void M(int lsPosition, string value, string message, params object[] parameters)
		{
			if (connection != null)
			{
				connection.L(this, lsPosition, value, message, parameters);
			}
		}

		private void Reset()
		{
			allocType = 1;
			arraySize = 1;
			bindType = 0;
			arrayStatusPtr = IntPtr.Zero;
			bindOffsetPtr = IntPtr.Zero;
			rowsProcessedPtr = IntPtr.Zero;
		}

		/// <summary>
		/// Reset runs here, so a new handle starts with allocType 1, arraySize 1, bindType 0 and
		/// zero pointers. records stays null until first access.
		/// </summary>
		public RZY(RZj connection)
		{
			this.connection = connection;
			Reset();
		}
	}
}
