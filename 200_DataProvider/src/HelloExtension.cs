/*
 * Holds one hello extension's type number and raw bytes, and decodes them: type 43 as a
 * one-byte-length list of 16-bit values or as a single big-endian 16-bit value, and type 16 as a
 * comma-joined list of names.
 */
namespace DataProvider
{
	internal sealed class HelloExtension
	{
		public int ExtensionType;

		public byte[] Data = ByteConstants.DefaultKey;

		public int[] ReadUInt16Values()
		{
			if (ExtensionType != 43)
			{
				return new int[0];
			}
			PacketBuffer buffer = new PacketBuffer(Data);
			int[] array = new int[buffer.ReadByte() / 2];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = buffer.ReadInt16() & 0xFFFF;
			}
			return array;
		}

		public int ReadUInt16()
		{
			if (ExtensionType != 43)
			{
				return 0;
			}
			return ((Data[0] & 0xFF) << 8) | Data[1];
		}

		public string ReadNameList()
		{
			if (ExtensionType != 16)
			{
				return "";
			}
			string text = "";
			PacketBuffer buffer = new PacketBuffer(Data);
			int remaining = buffer.ReadUInt16();
			while (remaining > 0)
			{
				int length = buffer.ReadByte();
				if (text.Length > 0)
				{
					text += ",";
				}
				text += StringHelper.GetString(buffer.ReadBytes(length));
				// Each name costs its length byte plus its bytes, so a total of 12 holding names
				// of 2 and 8 bytes goes 12, 9, 0 and yields two comma-separated names.
				remaining = remaining - length - 1;
			}
			return text;
		}
	}
}
