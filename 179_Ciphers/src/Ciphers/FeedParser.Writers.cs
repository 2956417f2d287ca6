/*
 * Forwards each write from the parser to the reader's Options object, with one method per kind of
 * output, and silently drops the call when Options is null. The static constructor registers the
 * resource resolver before it sets the shared static flags and builds the resolver pattern.
 */
using System.Security;

namespace Ciphers
{
	internal sealed partial class FeedParser : ConfigurationBase
	{
		public void WriteText(string b)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴍ(b);
			}
		}

		public void WritePair(string b, string c)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴗ(b, c);
			}
		}

		public void WriteValue(string b)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴀ(b);
			}
		}

		public void WriteEncoded(string b)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴄ(b);
			}
		}

		public void WriteFromBuffer(string b, MelmeTro.core.j2cs.ByteBuffer c)
		{
			if (this.reader.Options != null)
			{
				// The buffer's text goes into a one-element array so the callee can replace it.
				// The buffer is then cleared and refilled from that slot, so it ends up holding
				// whatever the callee left there.
				string[] values = new string[]
				{
					ResourceBlob.ConvertToString<object>(c, 'Þ', 161)
				};
				this.reader.Options.Ⴍ(b, values);
				c.SetLength(0);
				c.Append(values[0]);
			}
		}

		public void WriteWithFlag(string b, string c, string e, bool h)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴗ(b, c, e, h);
			}
		}

		public void WriteOptions(string b, string c, string e, bool h)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴀ(b, c, e, h);
			}
		}

		public void WriteLine(string b)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴈ(b);
			}
		}

		public void WriteTail(string b)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴓ(b);
			}
		}

		public void WriteAttribute(string b, string c)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴅ(b, c);
			}
		}

		public void WriteName(string b)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴗ(b);
			}
		}

		/// <summary>
		/// Unlike the other writers, this overrides a base member. With no Options, the error is
		/// dropped here rather than raised.
		/// </summary>
		public override void HandleError(int b, string c)
		{
			if (this.reader.Options != null)
			{
				this.reader.Options.Ⴃ(b, c);
			}
		}

		[SecuritySafeCritical]
		static FeedParser()
		{
			// Registration comes first, before any static field is assigned or the pattern's
			// string is decoded.
			ResourceProvider.RegisterResourceResolver();
			isInitialized = true;
			initialized = false;
			resolver = new Pattern(SecureBlobLoader.DecodeString(0, 1889559746, '\u001C'));
		}
	}
}
