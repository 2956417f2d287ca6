/*
 * Holds one named piece of upload data: a name, an int length, a byte buffer and an optional
 * TableServiceClient source. The length is stored only through SetLength and the copy constructor,
 * separately from the data. ReadSourceText reads text from the source when one is set.
 */
using System;
namespace Azure.Storage
{
	internal sealed class UploadPart : ICloneable
	{
		private TextBuffer name = new TextBuffer();

		/// <summary>
		/// Not computed from data; it changes only through SetLength or the copy constructor.
		/// </summary>
		private int length;

		private TextBuffer data = new TextBuffer();

		internal TableServiceClient Source;

		public UploadPart()
		{
			this.Source = null;
		}

		/// <summary>
		/// Copies the name, length and data bytes into this instance's own buffers, but shares the
		/// same Source object as a.
		/// </summary>
		public UploadPart(UploadPart a)
		{
			this.name.J(a.GetName());
			this.length = a.GetLength();
			this.data.G(a.GetData());
			this.Source = a.GetSource();
		}

		public string GetName()
		{
			string result = this.name.d();
			return result;
		}

		public int GetLength()
		{
			int result = this.length;
			return result;
		}

		public byte[] GetData()
		{
			byte[] result = this.data.q();
			return result;
		}

		public void SetSource(TableServiceClient a)
		{
			this.Source = a;
		}

		public TableServiceClient GetSource()
		{
			TableServiceClient result = this.Source;
			return result;
		}

		public void SetName(string a)
		{
			this.name.J(a);
		}

		public void SetLength(int a)
		{
			this.length = a;
		}

		public void AppendData(string a, int c)
		{
			this.data.U(a, c);
		}

		public void SetData(byte[] a)
		{
			this.data.G(a);
		}

		/// <summary>
		/// Returns null when no Source is set. Otherwise it casts Source to ClientBase and returns
		/// its s() result.
		/// </summary>
		public string ReadSourceText()
		{
			string result;
			bool flag = this.Source != null;
			if (flag)
			{
				result = ((ClientBase)this.Source).s();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Unlike the copy constructor, the clone shares this instance's name and data TextBuffer
		/// objects and its Source reference.
		/// </summary>
		public object Clone()
		{
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
