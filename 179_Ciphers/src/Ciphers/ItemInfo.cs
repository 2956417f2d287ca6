/*
 * Holds a named item with a namespace, prefix and value. It can test whether the item matches a
 * plain or a prefixed name, and it formats itself as a name-value pair whose quote character
 * depends on the value. Equality with another item checks only namespace and name, so items that
 * differ in prefix or value still compare equal.
 */
using System;
using System.Security;
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class ItemInfo : EncodedRecord
	{
		internal string Name;
		internal string NamespaceUri;
		internal string Prefix;
		internal string Value;

		public ItemInfo(string name, string namespaceUri, string prefix, string value)
		{
			Name = name;
			NamespaceUri = namespaceUri;
			Prefix = prefix;
			Value = value;
		}

		public ItemInfo()
		{
			// Name and Value get the same table arguments, so a default item starts with identical
			// name and value.
			Name = StringTable.DecodeString(1115147794, 0, null);
			NamespaceUri = StringTable.DecodeString(1115147792, 2, null);
			Prefix = StringTable.DecodeString(1115147798, 4, null);
			Value = StringTable.DecodeString(1115147794, 0, null);
		}

		[SecuritySafeCritical]
		static ItemInfo()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		public string GetName()
		{
			return Name;
		}

		public string GetPrefix()
		{
			return Prefix;
		}

		public string GetValue()
		{
			return Value;
		}

		public bool Matches(string name)
		{
			// A result of zero or less compares name with Name alone. Anything larger compares it
			// with Prefix, a decoded separator and Name joined together.
			bool unprefixed = CryptoUtil.IndexOfChar<string>(name, ':', 'Ô', 195) <= 0;
			if (unprefixed)
			{
				return name.Equals(Name);
			}
			return PrimeSieve.StringEquals<string, string>(name, ConfigWriter.ConcatThree<string, string, string>(Prefix, SecureBlobLoader.DecodeString(0, 1889559808, '§'), Name, 359, 'Ĝ'), 296, 'Ģ');
		}

		public override bool Equals(object obj)
		{
			if (obj is string)
			{
				return Matches((string)obj);
			}
			if (obj is ItemInfo)
			{
				ItemInfo other = (ItemInfo)obj;
				if (!PrimeSieve.StringEquals<string, string>(NamespaceUri, other.NamespaceUri, 814, '̤'))
				{
					return false;
				}
				return PrimeSieve.StringEquals<string, string>(Name, other.Name, 186, '°');
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			ByteBuffer buffer = new ByteBuffer();
			if (Prefix.Length > 0)
			{
				buffer.Append(DirectoryScanner.ConcatPaths<string, string>(Prefix, SecureBlobLoader.DecodeString(7, 1889559815, 'þ'), '̹', 876));
			}
			// Single quotes are chosen only when the '"' search in Value returns above zero, such
			// as index 3. Otherwise double quotes wrap the value.
			char quote = CryptoUtil.IndexOfChar<string>(Value, '"', 'ų', 356) > 0 ? '\'' : '"';
			object[] parts = new object[5];
			parts[0] = Name;
			parts[1] = StringResolver.DecodeString(null, 4, null, 985241101);
			parts[2] = quote;
			parts[3] = Value;
			parts[4] = quote;
			buffer.Append(string.Concat(parts));
			return buffer.ToString();
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
