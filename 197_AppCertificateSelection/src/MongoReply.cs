/*
 * Collects one wire-protocol reply as its bytes arrive, then decodes it. AddData buffers each
 * chunk and reads the 16-byte header once enough bytes exist. IsComplete compares the buffered
 * length with the header's declared length, and Parse reads the fixed reply fields and the
 * documents after them. Calls must follow that order, since IsComplete needs the header and the
 * getters need Parse.
 */
using System.IO;

namespace App.CertificateSelection
{
	internal sealed class MongoReply
	{
		private bool awaitingData = true;

		private int bytesReceived = 0;

		private ByteBuffer buffer = null;

		private MessageHeader header = null;

		private int responseFlags = 0;

		private long cursorId = 0;

		private int startingFrom = 0;

		private int numberReturned = 0;

		private ResultList<BsonDocument> documents = null;
		/// <summary>
		/// Bytes are buffered before the length test, so nothing is lost while awaiting. For
		/// example, chunks of 10 and then 8 bytes leave it awaiting after the first and read the
		/// header after the second. Each later call reads the header again from the same first 16
		/// bytes.
		/// </summary>
		public void AddData(byte[] data)
		{
			this.AppendBuffer(data);
			bytesReceived += data.Length;
			if (bytesReceived < 16)
			{
				awaitingData = true;
				return;
			}
			awaitingData = false;
			header = new MessageHeader(1);
			ByteReader reader = new ByteReader(this.buffer.ToArray(), 0, 16);
			header.ReadFrom(reader);
		}

		public bool IsAwaitingData()
		{
			return awaitingData;
		}

		public void AppendBuffer(byte[] data)
		{
			if (this.buffer == null)
			{
				this.buffer = new ByteBuffer();
			}
			this.buffer.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Needs AddData to have reached 16 bytes first. With a declared length of 100, 80 buffered
		/// bytes give false, 100 give true, and 120 throw, so bytes of a following message must not
		/// go into this instance.
		/// </summary>
		public bool IsComplete()
		{
			if (this.buffer.GetLength() < this.header.GetMessageLength())
			{
				return false;
			}
			if (this.buffer.GetLength() == this.header.GetMessageLength())
			{
				return true;
			}
			throw new MongoBsonException(ErrorMessages2.InvalidReplyMessage);
		}

		/// <summary>
		/// Does not check IsComplete itself. It skips the 16 header bytes and reads numberReturned
		/// documents; an IOException raised while reading is rethrown wrapped in
		/// MongoBsonException.
		/// </summary>
		public MongoReply Parse()
		{
			if (this.header == null)
			{
				throw new MongoBsonException(ErrorMessages2.InvalidReplyMessage);
			}
			this.documents = new ResultList<BsonDocument>();
			ByteReader reader = new ByteReader(this.buffer.ToArray());
			try
			{
				reader.ReadBytes(16);
			}
			catch (IOException ex)
			{
				throw new MongoBsonException(ex);
			}
			try
			{
				this.responseFlags = reader.ReadInt32();
				this.cursorId = reader.ReadInt64();
				this.startingFrom = reader.ReadInt32();
				this.numberReturned = reader.ReadInt32();
				for (int i = 0; i < this.numberReturned; i++)
				{
					this.documents.Add(BsonReader.ReadDocument(reader));
				}
			}
			catch (IOException ex)
			{
				throw new MongoBsonException(ex);
			}
			return this;
		}

		public byte[] GetBytes()
		{
			if (this.buffer != null)
			{
				return this.buffer.ToArray();
			}
			return new byte[0];
		}

		public override string ToString()
		{
			PathBuilder builder = new PathBuilder();
			builder.Append("ResponseFlags: ").Append(this.responseFlags).Append("\r\n");
			builder.Append("CursorID: ").Append(this.cursorId).Append("\r\n");
			builder.Append("StartingFrom: ").Append(this.startingFrom).Append("\r\n");
			builder.Append("NumberReturned: ").Append(this.numberReturned).Append("\r\n");

			for (int i = 0; i < documents.Size(); i++)
			{
				BsonDocument document = this.documents.Get(i);
				builder.Append(document.ToString()).Append("\r\n");
			}
			return builder.ToString();
		}

		public BsonBinary GetObject(string key, BsonBinary defaultValue)
		{
			object value = this.GetFirstDocument().GetValue(key);
			if (value is BsonBinary)
			{
				return (BsonBinary)value;
			}
			return defaultValue;
		}
		public string GetString(string key, string defaultValue)
		{
			object value = this.GetFirstDocument().GetValue(key);
			if (value is string)
			{
				return (string)value;
			}
			return defaultValue;
		}
		public double GetDouble(string key, double defaultValue)
		{
			object value = this.GetFirstDocument().GetValue(key);
			if (value is double)
			{
				return (double)value;
			}
			return defaultValue;
		}
		/// <summary>
		/// Type tests are exact: a number stored as a long or double gives the default here, and so
		/// does a null value.
		/// </summary>
		public int GetInt(string key, int defaultValue)
		{
			object value = this.GetFirstDocument().GetValue(key);
			if (value is int)
			{
				return (int)value;
			}
			return defaultValue;
		}
		public bool GetBool(string key, bool defaultValue)
		{
			object value = this.GetFirstDocument().GetValue(key);
			if (value is bool)
			{
				return (bool)value;
			}
			return defaultValue;
		}
		/// <summary>
		/// Returns an empty document when Parse has not run, nothing was returned, or the first
		/// entry is null, so the getters above never dereference null.
		/// </summary>
		public BsonDocument GetFirstDocument()
		{
			BsonDocument document = null;
			if ((this.documents != null) && (this.documents.Size() > 0))
			{
				document = this.documents.Get(0);
			}
			if (document == null)
			{
				document = new BsonDocument();
			}
			return document;
		}
		public ResultList<BsonDocument> GetDocuments()
		{
			return this.documents;
		}
		public long GetCursorId()
		{
			return this.cursorId;
		}
	}
}
