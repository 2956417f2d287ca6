/*
 * Reads a run of length-prefixed messages from a region of a byte array and turns them into schema
 * and record-batch objects. KJ walks the region and returns each message with the offset and
 * length of its body. L reads a schema message and registers its dictionary-encoded fields. v and
 * o then bind a body to a schema. The cursor position is shared state, so each KJ call moves one
 * message further through the region.
 */
#pragma warning disable
using System;

namespace fi240Q
{
	internal class hAA
	{
		private int length;

		private int position;

		private int start;

		private byte[] buffer;

		/// <summary>
		/// Created lazily by L; maps a dictionary id to a column object built from the field's
		/// type.
		/// </summary>
		private FMP<long, hsd> dictionaries;

		public hAA(byte[] data, int offset, int size)
		{
			this.position = 0;
			this.length = size;
			this.buffer = data;
			this.start = offset;
		}

		public heC KJ()
		{
			if (this.buffer == null)
			{
				return null;
			}
			if (!this.Kq())
			{
				return null;
			}
			int marker = hAF.A(this.buffer, this.start + this.position);
			this.position += 4;
			int metadataLength = 0;
			// A prefix of -1 means the real metadata length follows in the next four bytes; any
			// other value is itself the length.
			if (marker == -1)
			{
				metadataLength = hAF.A(this.buffer, this.start + this.position);
				this.position += 4;
			}
			else
			{
				metadataLength = marker;
			}
			// A zero length marks the end of the stream and yields null.
			if (metadataLength == 0)
			{
				return null;
			}
			if (!this.Kq())
			{
				return null;
			}
			int rootOffset = hAF.A(this.buffer, this.start + this.position);
			// The root offset is relative to the place it was read from, so the absolute position
			// is added to it to locate the message table.
			heh message = new heh(rootOffset + this.start + this.position, this.buffer);
			int version = message.e();
			if (version == 0 || version > 4)
			{
				throw new tW("ArrowReader", "Received metadata with an incompatible version number. Version: [" + version + "]");
			}
			// Worked example: start 0, prefix -1 then 256, so position is 8; with body length
			// 1000, bodyStart is 8, position becomes 1264, and the returned body offset is 8 + 256
			// = 264, just past the metadata. With no positive body length, bodyStart stays -1.
			int bodyStart = -1;
			int bodyLength = (int)message.u();
			if (bodyLength > 0)
			{
				bodyStart = this.start + this.position;
				this.position += bodyLength;
			}
			// Skipping the metadata after the body leaves the cursor at the next message's prefix.
			this.position += metadataLength;
			return new heC(message, bodyStart + metadataLength, bodyLength);
		}

		public hAY L(heh message)
		{
			hAN header = message.D();
			hAY schema = new hAY(header.C, header.X, message.e());
			int count = schema.n();
			for (int index = 0; index < count; index++)
			{
				heB field = schema.w(index);
				hAZ encoding = field.j();
				if (encoding != null)
				{
					if (this.dictionaries == null)
					{
						this.dictionaries = new FMP<long, hsd>();
					}
					long id = encoding.g();
					het type = het.T(field);
					this.dictionaries.T(id, type.KJ());
				}
			}
			return schema;
		}

		public heI v(heh message, int bodyOffset, int bodyLength, hAY schema)
		{
			hAN header = message.D();
			heI batch = new heI(header.C, header.X, schema.g());
			batch.Q(bodyOffset, bodyLength);
			batch.v(schema);
			return batch;
		}

		public heI o(heh message, int bodyOffset, int bodyLength, hAL schema)
		{
			hAN header = message.D();
			heI batch = new heI(header.C, header.X, schema.D());
			batch.Q(bodyOffset, bodyLength);
			batch.o(schema);
			return batch;
		}

		/// <summary>
		/// True only while the cursor is inside the region and the whole region fits within the
		/// buffer.
		/// </summary>
		public bool Kq()
		{
			bool available = true;
			if (this.position >= this.length)
			{
				available = false;
			}
			if (this.start + this.length > this.buffer.Length)
			{
				available = false;
			}
			return available;
		}
	}
}
