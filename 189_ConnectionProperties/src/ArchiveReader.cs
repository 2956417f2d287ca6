/*
 * Reader-side archive component holding a password, a directory prefix, a merge option and a
 * MultiFormatDecoder. Changing the file name or the source stream Y closes and drops the decoder
 * through ReleaseExtractor, so the next use starts from the new input. HandleOption reads or
 * writes writetoprogressevent and MergeExtractedData and passes other names to the base class.
 */
using System;

namespace ConnectionProperties
{
	internal sealed class ArchiveReader : ArchiveBase, IArchiveWriter
	{
		private bool mergeExtractedData = false;

		private string password = "";
		private string directoryPrefix = "";

		private MultiFormatDecoder decoder = null;
		private int bufferSize = 0;

        public ArchiveReader(object source, object env)
            : base(env)
        {
			if (source is ArchiveFileSource)
				jeh = (ArchiveFileSource) source;
		}

		public void SetBufferSize(int size)
		{
			this.bufferSize = size;
		}

		protected internal override string HandleOption(ChannelRequest request)
		{
			if (request.u("writetoprogressevent"))
			{
				if (request.l())
					return "" + this.N();
				else
					l(request.G());
			}
			else if (request.u("MergeExtractedData"))
			{
				if (request.l())
					return "" + mergeExtractedData;
				else
					mergeExtractedData = request.G();
			}
			else
				return base.HandleOption(request);
			
			return "";
		}

		public void SetPassword(string value)
		{
			// A password change is refused with code 125 while jeb is 2.
			if (jeb == 2)
				Q(125, "Component is busy.");
			this.password = j(value);
		}

		public override void SetFileName(string fileName)
		{
			base.SetFileName(fileName);
			ReleaseExtractor();
		}

		public override void SetSource(ByteStream source)
		{
			this.Y = source;
			ReleaseExtractor();
		}

		public override void AssignSource(ByteStream output)
		{
			this.O = output;
		}

		public void SetDirectoryPrefix(string path)
		{
			this.directoryPrefix = j(path);
			// A non-empty prefix with no trailing / or \ gets ArchiveBase.jei appended; "out/" is
			// kept as is.
			if (!((path.Equals("")) || (EndsWithSeparator(path))))
				this.directoryPrefix += ArchiveBase.jei;
		}

		protected internal override void ReleaseExtractor()
		{
			if (decoder != null)
			{
				try
				{
					decoder.Close();
				}
				catch (System.Exception ex)
				{
					throw new EdiException(ex);
				}
				finally
				{
					// The field is cleared even when Close throws, so a failed close is not
					// repeated.
					decoder = null;
				}
			}
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			// A non-zero offset copies count bytes into a new array so N sees data at index 0; at
			// offset 0 the original buffer is passed whole.
			if (offset != 0)
			{
				byte[] slice = new byte[count];
				Array.Copy(buffer, offset, slice, 0, count);
				buffer = slice;
			}
			this.N(buffer, count, jen, jel);
		}

		private bool EndsWithSeparator(string path)
		{
			if (path.Length == 0)
				return false;
			char last = path[path.Length-1];
			return ((last == '/') || (last == '\\'));
		}
	}
}
