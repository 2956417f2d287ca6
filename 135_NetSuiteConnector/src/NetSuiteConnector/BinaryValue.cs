using System;
using System.Collections;
using System.Globalization;
using System.Text;
namespace NetSuiteConnector
{
	internal class BinaryValue
	{
		/// <summary>
		/// Optional value attached to this one. When serializing, it is written after a leading 0
		/// marker ahead of the code; ToJson emits it under "descriptor" and FromJson rebuilds it
		/// from there.
		/// </summary>
		private BinaryValue annotation = null;

		/// <summary>
		/// -1 means unset, as left by the parameterless constructor and Reset. GetFamily turns -1
		/// into 240 (-1 &amp; 240 = 240), so an unset instance reports IsArray as true.
		/// </summary>
		private int code = -1;

		/// <summary>
		/// Raw body bytes for primitives, or null for codes that have no body, such as null, true
		/// and false. The constructor, SetPayload, CopyFrom and the getters store or return the
		/// caller's array without copying it.
		/// </summary>
		private byte[] payload = null;

		/// <summary>
		/// Created on first use by SetChild, ReadList or ReadArray. Entries may be null;
		/// SerializeList writes such a slot as a null value.
		/// </summary>
		private ObjectList children = null;

		public BinaryValue()
		{
		}

		public BinaryValue(int typeCode, byte[] data)
		{
			annotation = null;
			code = typeCode;
			payload = data;
			children = null;
		}

		public int GetFamily()
		{
			// Codes up to 255 keep their high nibble, for example 161 & 240 = 160. Larger codes
			// come from the two-byte constructor form, and the family is the top nibble of the
			// first byte. For example, 12037 (bytes 47 and 5) gives (12037 & 61440) >> 8 = 32.
			int family = (code > 255) ? ((code & 61440) >> 8) : (code & 240);
			return family;
		}

		public bool IsArray()
		{
			// Families 224 and 240 are the small and large array forms that ReadArray accepts.
			bool result = GetFamily() == 224 || GetFamily() == 240;
			return result;
		}

		public bool IsList()
		{
			// Tests the family, so the map codes 193 and 209 also count as lists (193 & 240 =
			// 192). That is what lets AsHashtable read maps.
			bool result = GetFamily() == 192 || GetFamily() == 208;
			return result;
		}

		public bool IsMap()
		{
			// Compares exact codes, unlike IsList, so a plain list code never passes.
			bool result = code == 193 || code == 209;
			return result;
		}

		public int ChildCount()
		{
			int count = (children == null) ? 0 : children.Count;
			return count;
		}

		public int GetCode()
		{
			int result = code;
			return result;
		}

		public byte[] GetPayload()
		{
			byte[] result = payload;
			return result;
		}

		public BinaryValue GetAnnotation()
		{
			BinaryValue result = annotation;
			return result;
		}

		public BinaryValue GetChild(int index)
		{
			BinaryValue child;
			// An index past the end gives null instead of throwing, and a stored null slot also
			// comes back as null.
			bool found = children != null && index < children.Count;
			if (!found)
			{
				child = null;
			}
			else
			{
				child = (BinaryValue)children[index];
			}
			return child;
		}

		public bool IsChildPresent(int index)
		{
			// A missing slot, a null reference and a null-coded value (64) all count as absent.
			bool present = GetChild(index) != null && !GetChild(index).IsNull();
			return present;
		}

		public long GetPayloadLength()
		{
			// Counts the whole serialized form, including the constructor and any annotation, not
			// just the payload array. Each call serializes the entire subtree.
			long length = Serialize().Length;
			return length;
		}

		public virtual void Reset()
		{
			// Puts the instance back in the state left by the parameterless constructor.
			annotation = null;
			code = -1;
			payload = null;
			children = null;
		}

		public void SetChild(BinaryValue child, int index)
		{
			bool hasChildren = children != null;
			if (!hasChildren)
			{
				children = new ObjectList();
			}
			// Pads the list with null entries until the index exists. For example, SetChild(x, 3)
			// on an empty list adds four nulls, then ReplaceAt puts x at slot 3.
			while (true)
			{
				bool grow = children.Count <= index;
				if (!grow)
				{
					break;
				}
				children.Add(null);
			}
			children.ReplaceAt(child, index);
		}

		public void SetAnnotation(BinaryValue value)
		{
			annotation = value;
		}

		public void SetCode(int typeCode)
		{
			code = typeCode;
		}

		public void SetPayload(byte[] data)
		{
			payload = data;
		}

		public bool IsNull()
		{
			bool result = code == 64;
			return result;
		}

		public bool IsBoolean()
		{
			// Codes 65 and 66 carry the value in the code itself with no payload; 86 carries it in
			// one payload byte.
			bool result = code == 65 || code == 66 || code == 86;
			return result;
		}

		public bool AsBoolean()
		{
			bool result;
			bool mismatch = code != 65;
			if (!mismatch)
			{
				result = true;
			}
			else
			{
				mismatch = code != 66;
				if (!mismatch)
				{
					result = false;
				}
				else
				{
					mismatch = code != 86;
					if (!mismatch)
					{
						// Only a byte equal to 1 reads as true; any other byte reads as false.
						result = payload[0] == 1;
					}
					else
					{
						throw new EdiException(604, "Cannot convert to boolean.");
					}
				}
			}
			return result;
		}

		public bool IsUByte()
		{
			bool result = code == 80;
			return result;
		}

		public int AsUByte()
		{
			int result;
			if (code == 80)
			{
				result = (payload[0] & 255);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to ubyte.");
			}
			return result;
		}

		public bool IsUShort()
		{
			bool result = code == 96;
			return result;
		}

		public int AsUShort()
		{
			int result;
			if (code == 96)
			{
				// The mask keeps only the low 16 bits, so the result always lies in 0..65535.
				result = (int)(EdiText.y(payload, 0, 2) & 65535);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to ushort.");
			}
			return result;
		}

		public bool IsUInt()
		{
			// Three encodings of one type, as FromUInt picks them: 67 is zero with no payload, 82
			// is one byte and 112 is four bytes.
			bool result = code == 67 || code == 82 || code == 112;
			return result;
		}

		public long AsUInt()
		{
			long result;
			bool mismatch = code != 67;
			if (!mismatch)
			{
				result = 0L;
			}
			else
			{
				mismatch = (code != 82);
				if (!mismatch)
				{
					result = (long)payload[0] & 255L;
				}
				else
				{
					mismatch = (code != 112);
					if (!mismatch)
					{
						// The mask keeps the low 32 bits as a non-negative long, so the whole
						// range 0..4294967295 fits.
						result = (EdiText.y(payload, 0, 4) & 4294967295L);
					}
					else
					{
						throw new EdiException(604, "Cannot convert to uint.");
					}
				}
			}
			return result;
		}

		public bool IsULong()
		{
			// Same three-way layout as uint: 68 is zero, 83 is one byte and 128 is eight bytes.
			bool result = code == 68 || code == 83 || code == 128;
			return result;
		}

		public long AsULong()
		{
			long result;
			bool mismatch = code != 68;
			if (!mismatch)
			{
				result = 0L;
			}
			else
			{
				mismatch = (code != 83);
				if (!mismatch)
				{
					result = (long)payload[0] & 255L;
				}
				else
				{
					mismatch = (code != 128);
					if (!mismatch)
					{
						result = EdiText.p(payload, 0, 8);
					}
					else
					{
						throw new EdiException(604, "Cannot convert to ulong.");
					}
				}
			}
			return result;
		}

		public bool IsByte()
		{
			bool result = code == 81;
			return result;
		}

		public byte AsByte()
		{
			byte result;
			if (code == 81)
			{
				result = payload[0];
			}
			else
			{
				throw new EdiException(604, "Cannot convert to byte.");
			}
			return result;
		}

		public bool IsShort()
		{
			bool result = code == 97;
			return result;
		}

		public short AsShort()
		{
			short result;
			if (code == 97)
			{
				// The cast keeps only the low 16 bits of the value from EdiText.y, so the top bit
				// becomes the sign.
				result = (short)EdiText.y(payload, 0, 2);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to short.");
			}
			return result;
		}

		public bool IsInt()
		{
			// 84 is the one-byte form FromInt uses for small values, and 113 is the four-byte
			// form.
			bool result = code == 84 || code == 113;
			return result;
		}

		public int AsInt()
		{
			int result;
			bool mismatch = code != 84;
			if (!mismatch)
			{
				// The byte is read as signed, matching the (byte) cast in FromInt; for example, a
				// stored 251 gives -5.
				result = (sbyte)payload[0];
			}
			else
			{
				mismatch = (code != 113);
				if (!mismatch)
				{
					result = EdiText.y(payload, 0, 4);
				}
				else
				{
					throw new EdiException(604, "Cannot convert to int.");
				}
			}
			return result;
		}

		public bool IsLong()
		{
			bool result = code == 85 || code == 129;
			return result;
		}

		public long AsLong()
		{
			long result;
			bool mismatch = code != 85;
			if (!mismatch)
			{
				// Same sign extension as AsInt; for example, a stored 200 reads as -56.
				result = (sbyte)payload[0];
			}
			else
			{
				mismatch = (code != 129);
				if (!mismatch)
				{
					result = EdiText.p(payload, 0, 8);
				}
				else
				{
					throw new EdiException(604, "Cannot convert to long.");
				}
			}
			return result;
		}

		public float AsFloat()
		{
			float result;
			bool mismatch = code != 114;
			if (!mismatch)
			{
				// BytesToFloat needs exactly four bytes and reads them big-endian.
				result = BytesToFloat(payload);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to float.");
			}
			return result;
		}

		public double AsDouble()
		{
			double result;
			bool mismatch = code != 130;
			if (!mismatch)
			{
				result = BytesToDouble(payload);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to double.");
			}
			return result;
		}

		public byte[] AsDecimal()
		{
			byte[] result;
			// Only 4, 8 or 16 bytes are accepted, and the length is checked before the code. The
			// bytes are returned unchanged, with no numeric conversion.
			bool invalid = payload.Length != 4 && payload.Length != 8 && payload.Length != 16;
			if (invalid)
			{
				throw new EdiException(604, "Cannot convert to decimal.");
			}
			invalid = code != 116 && code != 132 && code != 148;
			if (invalid)
			{
				throw new EdiException(604, "Cannot convert to decimal.");
			}
			result = payload;
			return result;
		}

		public char AsChar()
		{
			char result;
			bool mismatch = code != 115;
			if (!mismatch)
			{
				// The payload holds one big-endian UTF-32 unit, as written by CharToBytes.
				result = BytesToChar(payload);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to char.");
			}
			return result;
		}

		public string AsUuid()
		{
			string result;
			bool mismatch = code != 152;
			if (!mismatch)
			{
				result = EdiText.Sp(payload);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to UUID.");
			}
			return result;
		}

		public byte[] AsBinary()
		{
			byte[] result;
			// 160 and 176 differ only in the width of the length prefix SerializePrimitive writes:
			// one byte or four.
			bool mismatch = code != 160 && code != 176;
			if (!mismatch)
			{
				result = payload;
			}
			else
			{
				throw new EdiException(604, "Cannot convert to binary.");
			}
			return result;
		}

		public bool IsString()
		{
			bool result = code == 161 || code == 177;
			return result;
		}

		public string AsString()
		{
			string result;
			bool mismatch = code != 161 && code != 177;
			if (!mismatch)
			{
				result = EdiText.eS(payload);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to string.");
			}
			return result;
		}

		public bool IsSymbol()
		{
			bool result = code == 163 || code == 179;
			return result;
		}

		public string AsSymbol()
		{
			string result;
			bool mismatch = code != 163 && code != 179;
			if (!mismatch)
			{
				result = EdiText.eS(payload);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to symbol.");
			}
			return result;
		}

		public string[] AsStringArray()
		{
			string[] result;
			bool isNull = IsNull();
			if (isNull)
			{
				result = null;
			}
			else
			{
				// A non-array value is wrapped as a one-element array. AsSymbol throws unless that
				// value, or each array element, is a symbol.
				bool isArray = IsArray();
				if (!isArray)
				{
					string[] single = new string[1];
					single[0] = AsSymbol();
					result = single;
				}
				else
				{
					string[] array = new string[ChildCount()];
					for (int i = 0; i < ChildCount(); i++)
					{
						array[i] = GetChild(i).AsSymbol();
					}
					result = array;
				}
			}
			return result;
		}

		public Hashtable AsHashtable()
		{
			Hashtable result;
			bool isNull = IsNull();
			if (isNull)
			{
				result = null;
			}
			else
			{
				// IsList also passes map codes, so maps and lists alike are read as alternating
				// key and value children. An odd child count throws 604.
				bool invalid = !IsList() || ChildCount() % 2 != 0;
				if (invalid)
				{
					throw new EdiException(604, "Parse Map Failed.");
				}
				result = new Hashtable();
				for (int i = 0; i < ChildCount(); i += 2)
				{
					// Keys and values both have to be symbols, or AsSymbol throws.
					DictionaryHelper.J(result, GetChild(i).AsSymbol(), GetChild(i + 1).AsSymbol());
				}
			}
			return result;
		}

		public bool IsTimestamp()
		{
			bool result = code == 131;
			return result;
		}

		public long AsTimestamp()
		{
			long result;
			bool mismatch = code != 131;
			if (!mismatch)
			{
				result = EdiText.p(payload, 0, 8);
			}
			else
			{
				throw new EdiException(604, "Cannot convert to timestamp.");
			}
			return result;
		}

		public long AnnotationValueOrZero()
		{
			long result;
			bool hasAnnotation = annotation != null;
			if (!hasAnnotation)
			{
				result = 0L;
			}
			else
			{
				// The annotation has to be ulong-coded (68, 83 or 128), or AsULong throws.
				result = annotation.AsULong();
			}
			return result;
		}

		public static BinaryValue FromBool(bool value)
		{
			// Uses the payload-free codes 65 and 66; this method never produces the one-byte 86
			// form.
			BinaryValue result = new BinaryValue((!value) ? 66 : 65, null);
			return result;
		}

		public static BinaryValue FromUByte(int value)
		{
			BinaryValue result = new BinaryValue(80, new byte[1]
			{
				(byte)(value & 255)
			});
			return result;
		}

		public static BinaryValue FromUShort(int value)
		{
			BinaryValue result = new BinaryValue(96, ToBytes(value & 65535, 2));
			return result;
		}

		public static BinaryValue FromUInt(long value)
		{
			BinaryValue result;
			// Picks the shortest form. 0 gives code 67 with no payload, 1..255 give code 82 with
			// one byte, and anything else gives code 112 holding the low 32 bits, so a negative
			// value also lands there.
			bool nonZero = value != 0;
			if (!nonZero)
			{
				result = new BinaryValue(67, null);
			}
			else
			{
				bool small = (value <= 255 && value > 0);
				if (!small)
				{
					result = new BinaryValue(112, ToBytes(value & 4294967295L, 4));
				}
				else
				{
					result = new BinaryValue(82, new byte[1]
					{
						(byte)(value & 255)
					});
				}
			}
			return result;
		}

		public static BinaryValue FromULong(long value)
		{
			BinaryValue result;
			bool nonZero = value != 0;
			if (!nonZero)
			{
				result = new BinaryValue(68, null);
			}
			else
			{
				// A negative value fails the small test and takes the eight-byte form.
				bool small = (value <= 255 && value > 0);
				if (!small)
				{
					result = new BinaryValue(128, ToBytes(value, 8));
				}
				else
				{
					result = new BinaryValue(83, new byte[1]
					{
						(byte)(value & 255)
					});
				}
			}
			return result;
		}

		public static BinaryValue FromInt(int value)
		{
			BinaryValue result;
			// The small range is -126..127, because the lower bound is exclusive. Such values are
			// stored in one byte that AsInt sign-extends; -127 and below use four bytes.
			bool small = value > -127 && value < 128;
			if (!small)
			{
				result = new BinaryValue(113, ToBytes(value, 4));
			}
			else
			{
				result = new BinaryValue(84, new byte[1]
				{
					(byte)value
				});
			}
			return result;
		}

		public static BinaryValue FromLong(long value)
		{
			BinaryValue result;
			// Same range rule as FromInt, with eight bytes for values outside it.
			bool small = value > -127 && value < 128;
			if (!small)
			{
				result = new BinaryValue(129, ToBytes(value, 8));
			}
			else
			{
				result = new BinaryValue(85, new byte[1]
				{
					(byte)value
				});
			}
			return result;
		}

		public static BinaryValue FromBinary(byte[] data)
		{
			BinaryValue result;
			// The 255 threshold matches the one-byte length prefix SerializePrimitive writes for
			// code 160. At 255 bytes or more, code 176 with its four-byte prefix is used.
			bool small = data.Length < 255;
			if (!small)
			{
				result = new BinaryValue(176, data);
			}
			else
			{
				result = new BinaryValue(160, data);
			}
			return result;
		}

		public static BinaryValue FromString(string value)
		{
			byte[] bytes = EdiText.ew(value);
			BinaryValue result;
			// The threshold is measured on the encoded bytes, which is what the length prefix
			// counts.
			bool small = bytes.Length < 255;
			if (!small)
			{
				result = new BinaryValue(177, bytes);
			}
			else
			{
				result = new BinaryValue(161, bytes);
			}
			return result;
		}

		public static BinaryValue FromSymbol(string value)
		{
			BinaryValue result;
			// This threshold is measured on the character count of value, not on the bytes
			// EdiText.et returns.
			bool small = value.Length < 255;
			if (!small)
			{
				result = new BinaryValue(179, EdiText.et(value));
			}
			else
			{
				result = new BinaryValue(163, EdiText.et(value));
			}
			return result;
		}

		public string StringOrDefault(BinaryValue value, string defaultValue)
		{
			// The *OrDefault and *OrNull helpers read only their argument, not this instance. A
			// null reference or a null-coded value (64) yields the fallback, and any other
			// mismatched code throws from the As* call.
			string result = (value == null || value.GetCode() == 64) ? defaultValue : value.AsString();
			return result;
		}

		public long UIntOrDefault(BinaryValue value, long defaultValue)
		{
			long result = (value == null || value.GetCode() == 64) ? defaultValue : value.AsUInt();
			return result;
		}

		public int UShortOrDefault(BinaryValue value, int defaultValue)
		{
			int result = (value == null || value.GetCode() == 64) ? defaultValue : value.AsUShort();
			return result;
		}

		public string[] StringArrayOrNull(BinaryValue value)
		{
			string[] result = (value == null || value.GetCode() == 64) ? null : value.AsStringArray();
			return result;
		}

		public Hashtable HashtableOrNull(BinaryValue value)
		{
			Hashtable result = (value == null || value.GetCode() == 64) ? null : value.AsHashtable();
			return result;
		}

		public bool BoolOrDefault(BinaryValue value, bool defaultValue)
		{
			bool result = (value == null || value.GetCode() == 64) ? defaultValue : value.AsBoolean();
			return result;
		}

		public int UByteOrZero(BinaryValue value)
		{
			// Here the fallback is fixed at 0.
			int result = (value == null || value.GetCode() == 64) ? 0 : value.AsUByte();
			return result;
		}

		public long ULongOrDefault(BinaryValue value, long defaultValue)
		{
			long result = (value == null || value.GetCode() == 64) ? defaultValue : value.AsULong();
			return result;
		}

		public string SymbolOrDefault(BinaryValue value, string defaultValue)
		{
			string result = (value == null || value.GetCode() == 64) ? defaultValue : value.AsSymbol();
			return result;
		}

		public static Hashtable ToDictionary(BinaryValue map)
		{
			// A missing, null or non-map value gives an empty table rather than null, unlike
			// HashtableOrNull.
			bool valid = map != null && !map.IsNull() && map.IsMap();
			if (!valid)
			{
				Hashtable empty = new Hashtable();
				return empty;
			}
			Hashtable table = new Hashtable();
			// Children are taken as key and value pairs, in order.
			for (int i = 0; i < map.ChildCount(); i += 2)
			{
				BinaryValue key = map.GetChild(i);
				BinaryValue value = map.GetChild(i + 1);
				string keyText;
				if (key.IsString())
				{
					keyText = key.AsString();
				}
				else if (key.IsSymbol())
				{
					keyText = key.AsSymbol();
				}
				else
				{
					// Pairs whose key is neither a string nor a symbol are dropped without notice.
					continue;
				}
				string valueText;
				if (value.IsNull())
				{
					// Every value is turned into text. Null becomes "(null)", and codes not listed
					// here, such as floats, binaries and nested lists, become "unsupported type("
					// followed by the code.
					valueText = "(null)";
				}
				else if (value.IsBoolean())
				{
					valueText = "" + value.AsBoolean();
				}
				else if (value.IsUByte())
				{
					valueText = "" + value.AsUByte();
				}
				else if (value.IsUShort())
				{
					valueText = "" + value.AsUShort();
				}
				else if (value.IsUInt())
				{
					valueText = "" + value.AsUInt();
				}
				else if (value.IsULong())
				{
					valueText = "" + value.AsULong();
				}
				else if (value.IsByte())
				{
					valueText = "" + value.AsByte();
				}
				else if (value.IsShort())
				{
					valueText = "" + value.AsShort();
				}
				else if (value.IsInt())
				{
					valueText = "" + value.AsInt();
				}
				else if (value.IsLong())
				{
					valueText = "" + value.AsLong();
				}
				else if (value.IsTimestamp())
				{
					valueText = "" + value.AsTimestamp();
				}
				else if (value.IsSymbol())
				{
					valueText = value.AsSymbol();
				}
				else if (value.IsString())
				{
					valueText = value.AsString();
				}
				else
				{
					valueText = "unsupported type(" + value.GetCode() + ")";
				}
				DictionaryHelper.J(table, keyText, valueText);
			}
			return table;
		}

		public void CopyFrom(BinaryValue source)
		{
			// The payload array is shared with source, while the annotation and children are
			// copied recursively. Nothing here is cleared first, so an existing annotation stays
			// when source has none, and children past source's count stay. ParseJsonValue relies
			// on the first rule: a descriptor read earlier survives its CopyFrom calls.
			SetPayload(source.GetPayload());
			SetCode(source.GetCode());
			bool hasAnnotation = source.GetAnnotation() != null;
			if (hasAnnotation)
			{
				SetAnnotation(new BinaryValue());
				GetAnnotation().CopyFrom(source.GetAnnotation());
			}
			for (int i = 0; i < source.ChildCount(); i++)
			{
				BinaryValue child = new BinaryValue();
				// Null slots stay null at the same index, so positions line up with source.
				bool present = (source.GetChild(i) != null);
				if (!present)
				{
					child = null;
				}
				else
				{
					child.CopyFrom(source.GetChild(i));
				}
				SetChild(child, i);
			}
		}

		/// <summary>
		/// The output is the constructor followed by the body. Values in family 64 (codes 64..79)
		/// have no body, so only the constructor is written.
		/// </summary>
		public virtual byte[] Serialize()
		{
			ByteStream stream = new ByteStream();
			stream.e(SerializeConstructor());
			byte[] body = SerializeValue();
			bool hasBody = body != null;
			if (hasBody)
			{
				stream.e(body);
			}
			byte[] result = stream.C();
			return result;
		}

		private string GetTypeName(bool compact)
		{
			string result;
			// In compact mode, null, all three boolean codes and both string codes get an empty
			// name, so they are written as bare JSON values. Every other known code, and every
			// code in full mode, is named. Unknown codes get an empty name as well.
			bool typed = !compact || (code != 64 && code != 86 && code != 66 && code != 65 && code != 177 && code != 161);
			if (typed)
			{
				switch (code)
				{
				case 64:
					result = "null";
					break;
				case 65:
				case 66:
				case 86:
					result = "boolean";
					break;
				case 80:
					result = "ubyte";
					break;
				case 81:
					result = "byte";
					break;
				case 96:
					result = "ushort";
					break;
				case 97:
					result = "short";
					break;
				case 67:
				case 82:
				case 112:
					result = "uint";
					break;
				case 68:
				case 83:
				case 128:
					result = "ulong";
					break;
				case 84:
				case 113:
					result = "int";
					break;
				case 85:
				case 129:
					result = "long";
					break;
				case 114:
					result = "float";
					break;
				case 130:
					result = "double";
					break;
				case 116:
				case 132:
				case 148:
					result = "decimal";
					break;
				case 115:
					result = "char";
					break;
				case 152:
					result = "uuid";
					break;
				case 131:
					result = "timestamp";
					break;
				case 160:
				case 176:
					result = "binary";
					break;
				case 161:
				case 177:
					result = "string";
					break;
				case 163:
				case 179:
					result = "symbol";
					break;
				case 69:
				case 192:
				case 208:
					result = "list";
					break;
				case 193:
				case 209:
					result = "map";
					break;
				case 224:
				case 240:
					result = "array";
					break;
				default:
					result = "";
					break;
				}
			}
			else
			{
				result = "";
			}
			return result;
		}

		private string GetValueText(bool compact, int[] kind)
		{
			string result;
			// kind is a one-element output slot. It is 5 for null, 4 for booleans, 3 for numbers
			// and timestamps, 2 for text-like values (strings, symbols, chars, uuids, and decimals
			// and binaries via EdiText.Sp), and 1 for nested lists, maps and arrays.
			// ParseJsonValue compares against the same numbers.
			switch (code)
			{
			case 64:
				kind[0] = 5;
				result = "null";
				break;
			case 65:
			case 66:
			case 86:
				kind[0] = 4;
				result = "" + AsBoolean();
				break;
			case 80:
				kind[0] = 3;
				result = "" + AsUByte();
				break;
			case 96:
				kind[0] = 3;
				result = "" + AsUShort();
				break;
			case 67:
			case 82:
			case 112:
				kind[0] = 3;
				result = "" + AsUInt();
				break;
			case 68:
			case 83:
			case 128:
				kind[0] = 3;
				result = "" + AsULong();
				break;
			case 81:
				kind[0] = 3;
				result = "" + AsByte();
				break;
			case 97:
				kind[0] = 3;
				result = "" + AsShort();
				break;
			case 84:
			case 113:
				kind[0] = 3;
				result = "" + AsInt();
				break;
			case 85:
			case 129:
				kind[0] = 3;
				result = "" + AsLong();
				break;
			case 114:
				kind[0] = 3;
				// Floats are formatted with the invariant culture, while doubles below use the
				// default string conversion.
				result = AsFloat().ToString(CultureInfo.InvariantCulture);
				break;
			case 130:
				kind[0] = 3;
				result = "" + AsDouble();
				break;
			case 116:
			case 132:
			case 148:
				kind[0] = 2;
				result = EdiText.Sp(AsDecimal());
				break;
			case 115:
				kind[0] = 2;
				result = "" + AsChar();
				break;
			case 152:
				kind[0] = 2;
				result = AsUuid();
				break;
			case 131:
				kind[0] = 3;
				result = "" + AsTimestamp();
				break;
			case 160:
			case 176:
				kind[0] = 2;
				result = EdiText.Sp(AsBinary());
				break;
			case 163:
			case 179:
				kind[0] = 2;
				result = AsSymbol();
				break;
			case 161:
			case 177:
				kind[0] = 2;
				result = AsString();
				break;
			case 69:
			case 192:
			case 193:
			case 208:
			case 209:
			case 224:
			case 240:
			{
				kind[0] = 1;
				// Each child is passed as its own full ToJson text, and a null slot is passed with
				// kind 5.
				IEdiOutput writer = new IEdiOutput(null, new object());
				writer.ob();
				for (int i = 0; i < ChildCount(); i++)
				{
					bool missing = GetChild(i) == null;
					if (missing)
					{
						writer.d(null, 5);
					}
					else
					{
						writer.um(GetChild(i).ToJson(compact));
					}
				}
				writer.oG();
				result = writer.N();
				break;
			}
			default:
				result = "";
				break;
			}
			return result;
		}

		private void WriteValue(IEdiOutput writer, bool compact)
		{
			string typeName = GetTypeName(compact);
			int[] kind = new int[1];
			string text = GetValueText(compact, kind);
			// writer.oC and writer.ow are called only when there is no annotation (ToJson then
			// supplies the enclosing object) and EdiText.eU is false for the type name. The test
			// is repeated at the end so the two calls stay paired.
			bool skipObject = annotation != null || EdiText.eU(typeName);
			if (!skipObject)
			{
				writer.oC();
			}
			bool untyped = EdiText.eU(typeName);
			if (untyped)
			{
				// When EdiText.eU holds for the type name, the text is passed bare if there is no
				// annotation, or under "value" when sitting beside a descriptor.
				if (annotation == null)
				{
					writer.d(text, kind[0]);
				}
				else
				{
					writer.e("value", text, kind[0]);
				}
			}
			else
			{
				// Otherwise the type name is passed under "type" with kind 2, and the text under
				// "value" with the kind from GetValueText.
				writer.e("type", typeName, 2);
				writer.e("value", text, kind[0]);
			}
			skipObject = (annotation != null || EdiText.eU(typeName));
			if (!skipObject)
			{
				writer.ow();
			}
		}

		public string ToJson(bool compact)
		{
			IEdiOutput writer = new IEdiOutput(null, new object());
			// Two layouts. Without an annotation, WriteValue produces the whole output. With one,
			// the output wraps the annotation's own ToJson text under "descriptor" with kind 6,
			// followed by this value's entries.
			bool hasAnnotation = annotation != null;
			if (!hasAnnotation)
			{
				WriteValue(writer, compact);
			}
			hasAnnotation = annotation != null;
			if (hasAnnotation)
			{
				writer.oC();
				writer.uj("descriptor");
				writer.d(annotation.ToJson(compact), 6);
				WriteValue(writer, compact);
				writer.ow();
			}
			string result = writer.N();
			return result;
		}

		public void FromJson(string json)
		{
			IEdiOutput reader = new IEdiOutput(null, new object());
			reader.ID("ShowXTextForComplexElement=true");
			reader.u(true);
			reader.f(json);
			reader.oH();
			// A document with a /json/descriptor node is parsed as the annotation, recursively
			// from that node's text, plus this value; otherwise the whole document is the value.
			// The annotation is set before ParseJsonValue, whose CopyFrom branches leave it in
			// place.
			bool hasDescriptor = HasDescriptor(reader);
			if (!hasDescriptor)
			{
				ParseJsonValue(reader);
			}
			hasDescriptor = HasDescriptor(reader);
			if (hasDescriptor)
			{
				annotation = new BinaryValue();
				annotation.FromJson(ReadText(reader, "/json/descriptor"));
				ParseJsonValue(reader);
			}
		}

		private void ParseJsonValue(IEdiOutput reader)
		{
			// Typed form: the "type" entry names the type and "value" holds the data. Any name not
			// handled below throws 202.
			bool matches = reader.uW("/json/type");
			if (matches)
			{
				reader.uD("/json/type");
				string typeName = Unquote(reader.K());
				reader.uD("/json/value");
				matches = (typeName.Equals("list") || typeName.Equals("map") || typeName.Equals("array"));
				if (matches)
				{
					ObjectList items = reader.H();
					for (int i = 0; i < items.Count; i++)
					{
						BinaryValue child = new BinaryValue();
						// Each child is parsed from its own text at a one-based path, so the first
						// child comes from /json/value/[1].
						child.FromJson(ReadText(reader, "/json/value/[" + (i + 1) + "]"));
						SetChild(child, i);
					}
					// A provisional code is set first because GetPayloadLength serializes this
					// value, which needs a list, map or array family.
					code = typeName.Equals("list") ? 192 : (typeName.Equals("map") ? 193 : 224);
					// Three short children give 192 for a list. 255 or more children, or a
					// serialized length of 255 or more, select the large code instead.
					bool small = ChildCount() < 255 && GetPayloadLength() < 255;
					matches = typeName.Equals("list");
					if (matches)
					{
						code = (small ? 192 : 208);
					}
					matches = typeName.Equals("map");
					if (matches)
					{
						code = (small ? 193 : 209);
					}
					matches = typeName.Equals("array");
					if (matches)
					{
						code = (small ? 224 : 240);
					}
					return;
				}
				// For scalar types, the value text is unquoted before parsing.
				string valueText = Unquote(reader.K());
				matches = "ubyte".Equals(typeName);
				if (matches)
				{
					// Masked to the low 8 bits, so 256 is stored as 0.
					code = 80;
					payload = new byte[1]
					{
						(byte)(EdiText.kN(valueText) & 255)
					};
					return;
				}
				matches = "byte".Equals(typeName);
				if (matches)
				{
					code = 81;
					// The byte value is masked to 8 bits, so negative input wraps, e.g.
					// -1 is stored as 255.
					payload = new byte[1]
					{
						(byte)(EdiText.kN(valueText) & 255)
					};
					return;
				}
				matches = "ushort".Equals(typeName);
				if (matches)
				{
					code = 96;
					payload = ToBytes(EdiText.kN(valueText) & 65535, 2);
					return;
				}
				matches = "short".Equals(typeName);
				if (matches)
				{
					code = 97;
					// Masking with 65535 keeps all 16 bits, so a negative short keeps its
					// sign bit.
					payload = ToBytes(EdiText.kN(valueText) & 65535, 2);
					return;
				}
				matches = "uint".Equals(typeName);
				if (matches)
				{
					// The integer types go through the From* factories so the shortest encoding is
					// chosen. The int branch truncates the parsed long to 32 bits first.
					long number = long.Parse(valueText);
					CopyFrom(FromUInt(number));
					return;
				}
				matches = "int".Equals(typeName);
				if (matches)
				{
					long number = long.Parse(valueText);
					CopyFrom(FromInt((int)number));
					return;
				}
				matches = "ulong".Equals(typeName);
				if (matches)
				{
					long number = long.Parse(valueText);
					CopyFrom(FromULong(number));
					return;
				}
				matches = "long".Equals(typeName);
				if (matches)
				{
					long number = long.Parse(valueText);
					CopyFrom(FromLong(number));
					return;
				}
				matches = "timestamp".Equals(typeName);
				if (matches)
				{
					long number = long.Parse(valueText);
					// Always eight bytes, unlike the integer factories.
					code = 131;
					payload = ToBytes(number, 8);
					return;
				}
				matches = "binary".Equals(typeName);
				if (matches)
				{
					payload = EdiText.SJ(valueText);
					// Decoded by EdiText.SJ, with the same 255-byte threshold as FromBinary.
					code = ((payload.Length < 255) ? 160 : 176);
					return;
				}
				matches = "symbol".Equals(typeName);
				if (matches)
				{
					payload = EdiText.et(valueText);
					// The threshold here is on the encoded bytes, unlike the character count
					// FromSymbol uses.
					code = ((payload.Length < 255) ? 163 : 179);
					return;
				}
				matches = "null".Equals(typeName);
				if (matches)
				{
					payload = null;
					code = 64;
					return;
				}
				matches = "boolean".Equals(typeName);
				if (matches)
				{
					payload = null;
					// Any casing of true is accepted; every other text becomes false.
					code = (valueText.Equals("true", StringComparison.OrdinalIgnoreCase) ? 65 : 66);
					return;
				}
				matches = "string".Equals(typeName);
				if (matches)
				{
					payload = EdiText.ew(valueText);
					code = ((payload.Length < 255) ? 161 : 177);
					return;
				}
				matches = "float".Equals(typeName);
				if (matches)
				{
					float number = float.Parse(valueText);
					payload = FloatToBytes(number);
					code = 114;
					return;
				}
				matches = "double".Equals(typeName);
				if (matches)
				{
					double number = double.Parse(valueText);
					payload = DoubleToBytes(number);
					code = 130;
					return;
				}
				matches = "decimal".Equals(typeName);
				if (matches)
				{
					// The decoded length picks the code: 4 gives 116, 8 gives 132 and 16 gives
					// 148. Any other length leaves the code as it was.
					payload = EdiText.SJ(valueText);
					matches = (payload.Length == 4);
					if (matches)
					{
						code = 116;
						return;
					}
					matches = (payload.Length == 8);
					if (matches)
					{
						code = 132;
						return;
					}
					matches = (payload.Length == 16);
					if (matches)
					{
						code = 148;
					}
					return;
				}
				matches = "char".Equals(typeName);
				if (matches)
				{
					// Only the first character of the text is kept.
					payload = CharToBytes(valueText[0]);
					code = 115;
					return;
				}
				matches = "uuid".Equals(typeName);
				if (matches)
				{
					payload = EdiText.SJ(valueText);
					code = 152;
					return;
				}
				throw new EdiException(202, "Unsupported json type.");
			}
			// Untyped form: the value sits at /json/value when that node exists (beside a
			// descriptor), otherwise at the document root. Only kinds 5, 4 and 2 are accepted, and
			// any other kind throws 202.
			matches = reader.uW("/json/value");
			if (matches)
			{
				reader.uD("/json/value");
			}
			else
			{
				reader.uD("/");
			}
			int valueKind = reader.G();
			matches = (valueKind == 5);
			if (matches)
			{
				code = 64;
			}
			else
			{
				matches = (valueKind == 4);
				if (matches)
				{
					// Unlike the typed branch, this comparison is case-sensitive.
					code = (reader.K().Equals("true") ? 65 : 66);
				}
				else
				{
					matches = (valueKind == 2);
					if (!matches)
					{
						throw new EdiException(202, "Unsupported json type.");
					}
					payload = EdiText.ew(Unquote(reader.K()));
					// Same 255-byte threshold as FromString.
					code = ((payload.Length < 255) ? 161 : 177);
				}
			}
		}

		private bool HasDescriptor(IEdiOutput reader)
		{
			bool result = reader.uW("/json/descriptor");
			return result;
		}

		private string ReadText(IEdiOutput reader, string path)
		{
			reader.uD(path);
			string result = reader.K();
			return result;
		}

		private string Unquote(string text)
		{
			int start = 0;
			int end = text.Length;
			// Text not wrapped in double quotes is returned untouched, escapes included. A lone
			// quote character counts as wrapped and yields an empty string.
			bool quoted = start < end && text[start] == '"' && text[end - 1] == '"';
			if (quoted)
			{
				start++;
				end--;
			}
			else
			{
				string original = text;
				return original;
			}
			bool empty = end - start < 1;
			string result;
			if (empty)
			{
				result = "";
			}
			else
			{
				int index = text.IndexOf('\\', start);
				if (index < 0)
				{
					result = EdiText.i(text, start, end);
				}
				else
				{
					TextBuilder builder = new TextBuilder();
					// Take the quoted six-character input "a\nb": start is 1 and end is 5. The
					// backslash is found at 2, the run "a" is appended, and index moves to the n
					// at 3 while start moves to 4. A newline is appended, no further backslash is
					// found, and the rest "b" is appended.
					for (; index >= 0; index = text.IndexOf('\\', start))
					{
						bool hasText = start < index;
						if (hasText)
						{
							builder.kqI(EdiText.i(text, start, index));
						}
						// index now points at the escape letter and start just past it. A
						// backslash in the last position before the closing quote is kept as a
						// literal backslash.
						index++;
						start = index + 1;
						bool atEnd = index >= end;
						if (atEnd)
						{
							builder.kqI('\\');
							break;
						}
						char escaped = text[index];
						switch (escaped)
						{
						case '"':
						case '/':
						case '\\':
							builder.kqI(escaped);
							continue;
						case 'b':
							builder.kqI('\b');
							continue;
						case 'f':
							builder.kqI('\f');
							continue;
						case 'n':
							builder.kqI('\n');
							continue;
						case 'r':
							builder.kqI('\r');
							continue;
						case 't':
							builder.kqI('\t');
							continue;
						case 'u':
							bool hasDigits = (index + 4 < end);
							if (!hasDigits)
							{
								break;
							}
							byte[] array = new byte[2]
							{
								(byte)(int.Parse(EdiText.i(text, index + 1, index + 3), NumberStyles.HexNumber) & 255),
								(byte)(int.Parse(EdiText.i(text, index + 3, index + 5), NumberStyles.HexNumber) & 255)
							};
							builder.kqI((char)(((array[0] & 255) << 8) | (array[1] & 255)));
							start += 4;
							continue;
						}
						builder.kqI('\\');
						builder.kqI(escaped);
					}
					bool hasRest = start < end;
					if (hasRest)
					{
						builder.kqI(EdiText.i(text, start, end));
					}
					result = builder.J();
				}
			}
			return result;
		}

		public void Deserialize(ByteStream stream)
		{
			// Reads the layout Serialize writes: the constructor first, then a body chosen by the
			// family of the code just read.
			ReadConstructor(stream);
			ReadBody(stream);
		}

		private void ReadConstructor(ByteStream stream)
		{
			// A leading 0 byte means an annotation value comes first; it is read recursively, and
			// the next byte then starts the constructor proper.
			int first = stream.e() & 255;
			bool plain = first != 0;
			if (!plain)
			{
				annotation = new BinaryValue();
				annotation.Deserialize(stream);
				first = (stream.e() & 255);
			}
			// A first byte whose low nibble is 15 takes one more byte. For example, 47 followed by
			// 5 gives code 47 * 256 + 5 = 12037.
			code = (((first & 15) == 15) ? ((first << 8) + (stream.e() & 255)) : first);
		}

		private void ReadBody(ByteStream stream)
		{
			int family = GetFamily();
			// Families 64 through 176 are primitives, 192 and 208 are lists and maps, and 224 and
			// 240 are arrays. Anything else throws 604.
			bool primitive = family >= 64 && family <= 176;
			if (!primitive)
			{
				bool list = (family == 192 || family == 208);
				if (!list)
				{
					bool array = (family == 224 || family == 240);
					if (!array)
					{
						throw new EdiException(604, "Malformed data");
					}
					ReadArray(stream);
				}
				else
				{
					ReadList(stream);
				}
			}
			else
			{
				ReadPrimitive(stream);
			}
		}

		private void ReadList(ByteStream stream)
		{
			int family = GetFamily();
			int size = 0;
			int count = 0;
			children = new ObjectList();
			// In the small form, size includes the count byte, hence size--. In the large form,
			// size includes four bytes for the count, hence size -= 4. These match the +1 and +4
			// SerializeList writes. For example, two null children encode as 3, 2, 64, 64, so size
			// becomes 2 and the two one-byte children fill it exactly.
			bool small = family == 192;
			if (!small)
			{
				bool large = (family == 208);
				if (!large)
				{
					throw new EdiException(604, "Malformed data.");
				}
				size = stream.Fb();
				count = stream.Fb();
				size -= 4;
			}
			else
			{
				size = (stream.e() & 255);
				count = (stream.e() & 255);
				size--;
			}
			int startPosition = stream.O();
			for (int i = 0; i < count; i++)
			{
				BinaryValue child = new BinaryValue();
				child.Deserialize(stream);
				children.Add(child);
			}
			// The declared size is compared with stream.O() readings taken before and after the
			// children, and any mismatch throws 604.
			bool consistent = (stream.O() - startPosition == (long)size);
			if (!consistent)
			{
				throw new EdiException(604, "Malformed data.");
			}
		}

		private void ReadPrimitive(ByteStream stream)
		{
			int family = GetFamily();
			// Body width depends only on the family. Family 64 (null, true, false and the zero
			// forms 67 and 68) has no body, 80 has one byte, 96 two, 112 four, 128 eight and 144
			// sixteen. Families 160 and 176 read a length first, matching the prefixes
			// SerializePrimitive writes.
			switch (family)
			{
			case 64:
				payload = null;
				break;
			case 80:
				payload = stream.YN(1);
				break;
			case 96:
				payload = stream.YN(2);
				break;
			case 112:
				payload = stream.YN(4);
				break;
			case 128:
				payload = stream.YN(8);
				break;
			case 144:
				payload = stream.YN(16);
				break;
			case 160:
				payload = stream.YN(stream.e() & 255);
				break;
			case 176:
				payload = stream.YN(stream.Fb());
				break;
			default:
				throw new EdiException(604, "Malformed data.");
			}
		}

		private void ReadArray(ByteStream stream)
		{
			int family = GetFamily();
			int size = 0;
			int count = 0;
			children = new ObjectList();
			bool small = family == 224;
			if (!small)
			{
				bool large = (family == 240);
				if (!large)
				{
					throw new EdiException(604, "Malformed data.");
				}
				size = stream.Fb();
				count = stream.Fb();
				size -= 4;
			}
			else
			{
				size = (stream.e() & 255);
				count = (stream.e() & 255);
				size--;
			}
			int startPosition = stream.O();
			// One constructor serves every element. Each element takes its code and the same
			// annotation object, not a copy, and only its body is read. Size and count follow the
			// same rules as in ReadList.
			BinaryValue elementType = new BinaryValue();
			elementType.ReadConstructor(stream);
			for (int i = 0; i < count; i++)
			{
				BinaryValue element = new BinaryValue();
				element.SetCode(elementType.GetCode());
				element.SetAnnotation(elementType.GetAnnotation());
				element.ReadBody(stream);
				children.Add(element);
			}
			bool consistent = (stream.O() - startPosition == (long)size);
			if (!consistent)
			{
				throw new EdiException(604, "Malformed data.");
			}
		}

		private byte[] SerializeConstructor()
		{
			ByteStream stream = new ByteStream();
			bool hasAnnotation = annotation != null;
			if (hasAnnotation)
			{
				// A 0 byte flags that the annotation's full serialization follows; ReadConstructor
				// checks for this marker.
				stream.O(0);
				stream.e(annotation.Serialize());
			}
			// Codes above 255 are handed to stream.Z; all other codes fit in a single byte.
			bool singleByte = (code <= 255);
			if (!singleByte)
			{
				stream.Z(code);
			}
			else
			{
				stream.O(code & 255);
			}
			byte[] result = stream.C();
			return result;
		}

		protected internal byte[] SerializeValue()
		{
			int family = GetFamily();
			// Uses the same family split as ReadBody, so whatever is written here can be read back
			// there.
			bool primitive = family >= 64 && family <= 176;
			byte[] result;
			if (!primitive)
			{
				bool list = (family == 192 || family == 208);
				if (!list)
				{
					bool array = (family == 224 || family == 240);
					if (!array)
					{
						throw new EdiException(604, "Malformed data");
					}
					result = SerializeArray();
				}
				else
				{
					result = SerializeList();
				}
			}
			else
			{
				result = SerializePrimitive();
			}
			return result;
		}

		private byte[] SerializePrimitive()
		{
			int family = GetFamily();
			bool isNull = family == 64;
			byte[] result;
			if (isNull)
			{
				result = null;
			}
			else
			{
				// Families 80 to 144 write the payload unchanged, so its length has to match the
				// width ReadPrimitive expects already; nothing checks it here.
				bool fixedWidth = (family > 64 && family <= 144);
				if (!fixedWidth)
				{
					bool variable = (family == 160 || family == 176);
					if (!variable)
					{
						throw new EdiException(604, "Malformed data");
					}
					ByteStream stream = new ByteStream();
					// The length prefix is one byte for 160 and four for 176. For example, a
					// three-byte string with code 161 becomes 3 followed by the three bytes.
					stream.e(ToBytes(payload.Length, (family == 160) ? 1 : 4));
					stream.e(payload);
					result = stream.C();
				}
				else
				{
					result = payload;
				}
			}
			return result;
		}

		private byte[] SerializeList()
		{
			bool isList = IsList();
			byte[] result;
			if (isList)
			{
				ByteStream stream = new ByteStream();
				ByteStream elements = new ByteStream();
				// Each child is written in full, constructor included. A null slot is written as
				// the single byte 64, which reads back as a null value.
				for (int i = 0; i < ChildCount(); i++)
				{
					BinaryValue child = (BinaryValue)children[i];
					bool missing = (child == null);
					if (!missing)
					{
						elements.e(child.Serialize());
						continue;
					}
					elements.O(64);
				}
				// The small header needs fewer than 255 element bytes and at most 255 children.
				// Otherwise stream.Yi receives the element length plus 4, then the count.
				bool small = (elements.M() < 255 && ChildCount() <= 255);
				if (!small)
				{
					stream.Yi(elements.M() + 4);
					stream.Yi(ChildCount());
					stream.e(elements.C());
				}
				else
				{
					// The size byte counts the count byte too, which is why ReadList subtracts 1.
					stream.O(elements.M() + 1);
					stream.O(ChildCount());
					stream.e(elements.C());
				}
				result = stream.C();
			}
			else
			{
				throw new EdiException(604, "Malformed data");
			}
			return result;
		}

		private byte[] SerializeArray()
		{
			bool isArray = IsArray();
			byte[] result;
			if (isArray)
			{
				ByteStream stream = new ByteStream();
				ByteStream elements = new ByteStream();
				// The first child's constructor stands for every element, so all children are
				// expected to share its type, and an array with no children writes the null
				// constructor instead.
				BinaryValue first = (ChildCount() > 0) ? (BinaryValue)children[0] : new BinaryValue(64, null);
				elements.e(first.SerializeConstructor());
				for (int i = 0; i < ChildCount(); i++)
				{
					byte[] array = ((BinaryValue)children[i]).SerializeValue();
					// Elements with no body, such as null or the value-free booleans, add
					// nothing to the element bytes, since ReadArray reads no body for them.
					bool noBody = (array == null);
					if (!noBody)
					{
						elements.e(array);
					}
				}
				// Same header rules as SerializeList, and the size here also covers the shared
				// constructor bytes.
				bool small = (elements.M() < 255 && ChildCount() <= 255);
				if (!small)
				{
					stream.Yi(elements.M() + 4);
					stream.Yi(ChildCount());
					stream.e(elements.C());
				}
				else
				{
					stream.O(elements.M() + 1);
					stream.O(ChildCount());
					stream.e(elements.C());
				}
				result = stream.C();
			}
			else
			{
				throw new EdiException(604, "Malformed data");
			}
			return result;
		}

		private static byte[] ToBytes(long value, int length)
		{
			byte[] result = EdiText.uX(value, length);
			return result;
		}

		private static byte[] FloatToBytes(float value)
		{
			// BitConverter gives host byte order, so bytes are reversed on little-endian machines
			// to produce big-endian output. For example, 1.0f becomes 3F 80 00 00.
			byte[] bytes = BitConverter.GetBytes(value);
			bool littleEndian = BitConverter.IsLittleEndian;
			if (littleEndian)
			{
				Array.Reverse(bytes);
			}
			byte[] result = bytes;
			return result;
		}

		private static byte[] DoubleToBytes(double value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			bool littleEndian = BitConverter.IsLittleEndian;
			if (littleEndian)
			{
				Array.Reverse(bytes);
			}
			byte[] result = bytes;
			return result;
		}

		private static float BytesToFloat(byte[] data)
		{
			// Anything other than exactly four bytes throws 202.
			bool invalid = data == null || data.Length != 4;
			if (invalid)
			{
				throw new EdiException(202, "The byte array cannot be converted to float.");
			}
			byte[] array = EdiText.i(data);
			bool littleEndian = BitConverter.IsLittleEndian;
			if (littleEndian)
			{
				// Reversing turns the big-endian data back into host order before BitConverter
				// reads it.
				Array.Reverse(array);
			}
			float result = BitConverter.ToSingle(array, 0);
			return result;
		}

		private static double BytesToDouble(byte[] data)
		{
			// Anything other than exactly eight bytes throws 202.
			bool invalid = data == null || data.Length != 8;
			if (invalid)
			{
				throw new EdiException(202, "The byte array cannot be converted to float.");
			}
			byte[] array = EdiText.i(data);
			bool littleEndian = BitConverter.IsLittleEndian;
			if (littleEndian)
			{
				Array.Reverse(array);
			}
			double result = BitConverter.ToDouble(array, 0);
			return result;
		}

		private static byte[] CharToBytes(char value)
		{
			byte[] result;
			try
			{
				// Big-endian UTF-32 without a byte order mark, so each char gives four bytes; for
				// example, 'A' becomes 00 00 00 41. Four bytes is the body width of family 112,
				// which holds code 115.
				result = new UTF32Encoding(true, false).GetBytes(new char[1]
				{
					value
				});
			}
			catch (Exception inner)
			{
				throw new EdiException(inner);
			}
			return result;
		}

		private static char BytesToChar(byte[] data)
		{
			try
			{
				// Decodes the bytes and keeps only the first character.
				return new UTF32Encoding(true, false).GetString(data)[0];
			}
			catch (Exception inner)
			{
				throw new EdiException(inner);
			}
		}

		public BinaryValue Clone()
		{
			// Copies the annotation and children through CopyFrom; payload arrays stay shared with
			// this instance.
			BinaryValue copy = new BinaryValue();
			copy.CopyFrom(this);
			BinaryValue result = copy;
			return result;
		}
	}
}
