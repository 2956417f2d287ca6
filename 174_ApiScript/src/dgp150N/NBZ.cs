/*
 * Collects a server reply in chunks and decodes it. Callers feed bytes through d, which appends
 * them to an NEU buffer. Once 16 bytes have arrived in total, d reads a header from the first 16
 * bytes. t tells whether that point is still unreached, and F tells whether the buffered length
 * now equals the length the header gives. i then skips the header, reads four fixed reply fields
 * and as many documents as the reply counts. The typed getters read from the first decoded
 * document through h and fall back to their defaults.
 */
namespace dgp150N
{
	/// <summary>
	/// This class wraps a BSON format message, which is get from server.
	/// </summary>
	internal sealed class NBZ
	{
		/// <summary>
		/// Appends a chunk of the raw reply message and reads the header once 16 bytes are present.
		/// </summary>
		/// <param name="data">byte[] - the raw reply message.</param>
		public void d(byte[] data)
		{
			this.x(data);
			this.receivedLength += data.Length;
			// The header is rebuilt from the buffer on every call once the running total reaches
			// 16. With chunks of 10 and 8 bytes, it is first read on the second call, at 18 bytes.
			if (this.receivedLength >= 16)
			{
				this.incomplete = false;
				this.header = new NBC(1);

				NBN reader = new NBN(this.buffer.F(), 0, 16);

				this.header.O(reader);
			}
			else
			{
				this.incomplete = true;
			}
		}

		public bool t()
		{
			bool result = this.incomplete;
			return result;
		}

		public void x(byte[] data)
		{
			if (this.buffer == null)
			{
				this.buffer = new NEU();
			}
			this.buffer.wR(data, 0, data.Length);
		}

		public bool F()
		{
			// Compares the whole buffered length with the header's value. Fewer bytes means keep
			// receiving, an exact match means the reply is complete, and any surplus is treated as
			// an invalid reply. d must have set the header first.
			if (this.buffer.p() < this.header.t())
			{
				return false;
			}
			else if (this.buffer.p() == this.header.t())
			{
				return true;
			}
			else
			{
				throw new NSF(ErrorMessages.Y); // "The reply message is invalid."
			}
		}

		public NBZ i()
		{
			if (this.header == null)
			{
				throw new NSF(ErrorMessages.Y); // "The reply message is invalid."
			}

			this.documents = new NYd<NxC>();
			NBN reader = new NBN(this.buffer.F());

			try
			{
				reader.N(16);
			}
			catch (System.IO.IOException ex)
			{
				throw new NSF(ex);
			}

			try
			{
				// The read order is fixed: flags, then the cursor id read by i into a long, then
				// the starting index, then the document count.
				this.responseFlags = reader.U();
				this.cursorId = reader.i();
				this.startingFrom = reader.U();
				this.numberReturned = reader.U();

				// Exactly numberReturned documents are read, and a count of zero leaves the list
				// empty. Any IOException from the reader is rethrown wrapped in NSF.
				for (int index = 0; index < this.numberReturned; index++)
				{
					this.documents.Add(NBo.m(reader));
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new NSF(ex);
			}

			return this;
		}

		public byte[] J()
		{
			byte[] r;
			if (this.buffer != null)
			{
				r = this.buffer.F();
			}
			else
			{
				r = new byte[0];
			}

			return r;
		}

		public override string ToString()
		{
			NEE builder = new NEE();
			builder.XP("ResponseFlags: ").XP(this.responseFlags).XP("\r\n");
			builder.XP("CursorID: ").XP(this.cursorId).XP("\r\n");
			builder.XP("StartingFrom: ").XP(this.startingFrom).XP("\r\n");
			builder.XP("NumberReturned: ").XP(this.numberReturned).XP("\r\n");
			for (int i = 0; i < this.documents.v(); i++)
			{
				NxC document = this.documents.x(i);
				builder.XP(document.ToString()).XP("\r\n");
			}

			string text = builder.ToString();
			return text;
		}

		public NxL A(string name, NxL defaultValue)
		{
			// Each typed getter returns the named value from the first document only when it has
			// exactly the requested runtime type. A value of another type, such as an int where p
			// asks for a double, gives defaultValue.
			object value = this.h().F(name);

			NxL r;
			if (value is NxL)
			{
				r = (NxL)value;
			}
			else
			{
				r = defaultValue;
			}

			return r;
		}

		public string G(string name, string defaultValue)
		{
			object value = this.h().F(name);

			string r;
			if (value is string)
			{
				r = (string)value;
			}
			else
			{
				r = defaultValue;
			}

			return r;
		}

		public double p(string name, double defaultValue)
		{
			object value = this.h().F(name);

			double r;
			if (value is double)
			{
				r = (double)value;
			}
			else
			{
				r = defaultValue;
			}

			return r;
		}

		public int U(string name, int defaultValue)
		{
			object value = this.h().F(name);

			int r;
			if (value is int)
			{
				r = (int)value;
			}
			else
			{
				r = defaultValue;
			}

			return r;
		}

		public bool h(string name, bool defaultValue)
		{
			object value = this.h().F(name);

			bool r;
			if (value is bool)
			{
				r = (bool)value;
			}
			else
			{
				r = defaultValue;
			}

			return r;
		}

		public NxC h()
		{
			NxC first = null;
			// Falls back to a fresh empty NxC when i has not run or no documents came back. This
			// way the typed getters always have a document to query.
			if (this.documents != null && this.documents.v() > 0)
			{
				first = this.documents.x(0);
			}

			if (first == null)
			{
				first = new NxC();
			}

			NxC r = first;
			return r;
		}

		public NYd<NxC> Q()
		{
			NYd<NxC> r = this.documents;
			return r;
		}

		public long l()
		{
			long r = this.cursorId;
			return r;
		}

		// Fields
		private NEU buffer;
		private NBC header;
		private bool incomplete = true;
		private int receivedLength = 0;
		private int responseFlags;
		private long cursorId;
		private int startingFrom;
		private int numberReturned;
		private NYd<NxC> documents;
	}
}
