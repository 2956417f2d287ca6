/*
 * Builds a key object from DER-style bytes. It reads a leading integer, may first unwrap an outer
 * layer whose first element is an OID, then reads eight integers into the base fields and hands
 * them to Initialize.
 */
using System;
using System.Security;

namespace Ciphers
{
	internal sealed class BundleReader : SerializedEntry
	{
		[SecuritySafeCritical]
		static BundleReader()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public BundleReader(byte[] b, string c)
		{
			BerStream reader = new BerStream(b);
			try
			{
				reader.ResetToContent();
				reader.ReadInt();
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697894, typeof(FileWriteStream), 4, c));
			}
			byte[] s = reader.ReadContentBytes();
			// Tag bit 0x10 marks a constructed element, read here as an OID wrapper. If the next
			// element has bit 0x04, its bytes are parsed as a nested sequence with its own leading
			// integer.
			if ((reader.GetCurrentTag() & 16) == 16)
			{
				BerStream algorithm = new BerStream(s);
				algorithm.ReadObjectIdentifier();
				algorithm.ValidateLength();
				s = reader.ReadContentBytes();
				if ((reader.GetCurrentTag() & 4) == 4)
				{
					reader = new BerStream(s);
					reader.ResetToContent();
					reader.ReadInt();
					s = reader.ReadContentBytes();
				}
			}
			// Whichever path was taken, s must now come from an integer element, or construction
			// fails.
			if ((reader.GetCurrentTag() & 2) != 2)
			{
				throw new TextCodecException(280, StringTable.DecodeString(1115144889, 3, c) as string);
			}
			try
			{
				Header = new BigNumber(1, s);
				Payload = new BigNumber(1, reader.ReadContentBytes());
				Signature = new BigNumber(1, reader.ReadContentBytes());
				Checksum = new BigNumber(1, reader.ReadContentBytes());
				Trailer = new BigNumber(1, reader.ReadContentBytes());
				Content = new BigNumber(1, reader.ReadContentBytes());
				Extra = new BigNumber(1, reader.ReadContentBytes());
				Tail = new BigNumber(1, reader.ReadContentBytes());
			}
			catch (Exception)
			{
				throw new TextCodecException(280, Program.DecryptString(620697895, typeof(ChecksumProcessor), 5, null));
			}
			// Initialize checks which values are present and builds the loader results, and c is
			// passed on to resolve the ContentLoader.
			Initialize(c);
		}
	}
}
