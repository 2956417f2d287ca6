/*
 * Resolves prefixed names against a stack of frames held in RowGroups, where each frame lists
 * CertificateEntry records and inner frames are searched first. Resolved results are cached as
 * NameSet objects in EntryTable by GetOrAddBinding. WriteChar forwards each character to the open
 * buffers, updates the counters, then passes it to ProcessChar.
 */
using MelmeTro.core.j2cs;
using System.Collections;

namespace Ciphers
{
	internal sealed partial class FeedParser : ConfigurationBase
	{
		private string LookupString(string prefix)
		{
			// A null or zero-length prefix skips the frame search and returns a decoded default.
			if (prefix != null && LengthHelper.GetLength<string>(prefix, 440, 401) != 0)
			{
				CertificateEntry entry = FindNode(prefix);
				if (entry != null)
				{
					return entry.GetStoredValue() as string;
				}

				TextCodecException error = new TextCodecException(203, StringDecoder.DecodeString(657490750, typeof(JavaEnumeration), 1));
				// With GetOptionOne false an unknown prefix throws; otherwise it is reported and a
				// decoded fallback is returned.
				if (!GetOptionOne())
				{
					throw error;
				}

				ReportError(error);
				return StringTable.DecodeString(1115147798, 4, prefix);
			}

			return StringTable.DecodeString(1115147796, 6, prefix);
		}

		private NameSet FindEntry(string name)
		{
			return (NameSet)ObjectHelpers.GetItem((IDictionary)EntryTable, name);
		}

		internal NameSet GetOrAddBinding(string name, string prefix, string localName, string namespaceUri)
		{
			string key = name;
			if (namespaceUri != null && LengthHelper.GetLength<string>(namespaceUri, 1019, 978) > 0)
			{
				// With a non-empty URI the key becomes name, a separator and the URI, so one name
				// can map to several URIs.
				key = ConfigWriter.ConcatThree<string, string, string>(key, SecureBlobLoader.DecodeString(6, 1889559814, 'U'), namespaceUri, 476, 'Ƨ') as string;
			}

			NameSet entry = (NameSet)ObjectHelpers.GetItem((IDictionary)EntryTable, key);
			if (entry == null)
			{
				entry = new NameSet(prefix, localName, namespaceUri, name);
				ObjectHelpers.SetItem((IDictionary)EntryTable, key, entry);
				if (namespaceUri != null && LengthHelper.GetLength<string>(namespaceUri, 974, 999) > 0)
				{
					// Also storing under the plain name lets FindEntry(name) reach this entry
					// later.
					ObjectHelpers.SetItem((IDictionary)EntryTable, name, entry);
				}
			}

			return entry;
		}

		private void PopFrame()
		{
			// Popping with no frames left does nothing.
			if (RowGroups.Size() > 0)
			{
				RowGroups.SetSize(RowGroups.Size() - 1);
			}
		}

		private void ResetFrames()
		{
			// Pushes a null frame; AppendToCurrentFrame creates its list only when the first entry
			// arrives.
			Compressor.AppendToList<ArrayList, object>(RowGroups, null, 'ɘ', 559);
		}

		private void AppendToCurrentFrame(CertificateEntry entry)
		{
			// Needs at least one pushed frame.
			int last = RowGroups.Size() - 1;
			JavaVector frame = (JavaVector)RowGroups.Get(last);
			if (frame == null)
			{
				frame = new JavaVector();
				RowGroups.SetElementAt(frame, last);
			}

			Compressor.AppendToList<ArrayList, object>(frame, entry, 'Ǐ', 440);
		}

		private CertificateEntry FindNode(string label)
		{
			if (label == null)
			{
				label = StringTable.DecodeString(1115147797, 7, null);
			}

			// Searches from the newest frame back, so an inner binding shadows an outer one; null
			// frames are skipped.
			for (int frameIndex = RowGroups.Size() - 1; frameIndex >= 0; frameIndex--)
			{
				JavaVector frame = (JavaVector)RowGroups.Get(frameIndex);
				if (frame == null)
				{
					continue;
				}

				for (int i = 0; i < frame.Size(); i++)
				{
					CertificateEntry entry = (CertificateEntry)frame.Get(i);
					if (PrimeSieve.StringEquals<string, string>(label, entry.GetLabel(), 702, 'ʴ'))
					{
						return entry;
					}
				}
			}

			return null;
		}

		private NameSet ResolveQualifiedName(string name)
		{
			NameSet existing = FindEntry(name);
			if (existing != null)
			{
				string namespaceUri = LookupString(existing.Prefix);
				// The cached binding is refreshed from the current lookup when this check passes.
				if (TextMatcher.TextMatch<string, string>(namespaceUri, existing.Suffix, 987, 909))
				{
					existing = GetOrAddBinding(name, existing.Prefix, existing.Label, namespaceUri);
				}

				return existing;
			}

			string localName = name;
			string prefix = StringTable.DecodeString(1115147802, 8, null);
			int colon = CryptoUtil.IndexOfChar<string>(name, ':', 'Ĉ', 287);
			// A colon at index 0 or none keeps the default prefix and the whole name.
			if (colon > 0)
			{
				prefix = Converter.GetSubstring(name, 0, colon);
				if (!PrimeSieve.StringEquals<string, string>(prefix, StringTable.DecodeString(1115145553, 2, name), 773, '̏'))
				{
					localName = Converter.GetSubstring(name, colon + 1);
				}
			}

			string uri = LookupString(prefix);
			return GetOrAddBinding(name, prefix, localName, uri);
		}

		protected internal void WriteChar(char ch)
		{
			if (Buffer != null)
			{
				Buffer.Append(ch);
			}

			if (reader.ScratchBuffer != null)
			{
				reader.ScratchBuffer.Append(ch);
			}

			if (ch == '\n')
			{
				// Level counts newlines and Depth counts every character, so "a\nb" adds 1 and 3.
				Level++;
			}

			Depth++;
			ProcessChar(ch);
		}
	}
}
