using System;
using System.IO.Compression;

using sx230X;

namespace sx230X {
	/// <summary>
	/// Computes a CRC-32 checksum.
	/// </summary>
	internal sealed class WYF {
    /// <summary>
    /// Running checksum value.
    /// </summary>
		private uint crc = uint.MaxValue;

		public void m() {
      this.crc = uint.MaxValue;
		}

		public void m(byte[] data, uint offset, uint size) {
			for (uint i = 0; i < size; i++) {
				crc = E[(byte)crc ^ data[(uint)(offset + i)]] ^ (crc >> 8);
			}
		}

		public void Y(byte[] data, int offset, int size) {
			for (uint i = 0; i < size; i++) {
        crc = E[(byte)crc ^ data[offset + i]] ^ (crc >> 8);
			}
		}

		public uint P() {
      return crc ^ uint.MaxValue;
		}
		public static readonly uint[] E;

		static WYF() {
			E = new uint[256];

			for (uint i = 0; i < 256; i++) {
				uint c = i;
				for (int j = 0; j < 8; j++) {
					if ((c & 1) > 0) {
						c = 0xEDB88320 ^ (c >> 1);
					}
					else {
						c >>= 1;
					}
				}
				E[i] = c;
			}
		}
	}

	/// <summary>
	/// A cancellation flag.
	/// </summary>
	internal class WYB {
    /// <summary>
    /// Has all work on file been cancelled.
    /// </summary>
    /// <returns></returns>
		public bool E() {
      return cancelled;
		}

    /// <summary>
    /// Sets cancelation flag to true.
    /// </summary>
    public void b() {
      this.cancelled = true;
    }

    private volatile bool cancelled = false;
  }

  /// <summary>
  /// Collection of helper methods for parsing strings.
  /// </summary>
  internal class WYo
  {
     /// <summary>
     /// Translates a string value to an int. When the value is null it returns 0.
     /// </summary>
    public static int X(string value)
    {
      if (value == null)
      {
        return 0;
      }
        
      try
      {
        return int.Parse(value.Trim());
      }
      catch (Exception)
      {
        throw new lU("rsb:StrFormat", "Error parsing integer value [" + value + "]");
      }
    }

    /// <summary>
    /// Translates a string value to a long. When the value is null it returns 0.
    /// </summary>
    public static long s(string value)
    {
      if (value == null)
      {
        return 0L;
      }
        
      try {
        return long.Parse(value.Trim());
      }
      catch (Exception)
      {
        throw new lU("rsb:StrFormat", "Error parsing long value [" + value + "]");
      }
    }

    /// <summary>
    /// Interprets the truth value of a string. When the value is null it returns false.
    /// </summary>
    public static bool t(string value)
    {
      if (value == null)
      {
        return false;
      }
        
      value = value.Trim();
      
      if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true"))
      {
        return true;
      }

      if( (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")))
      {
        return false;
      }
      throw new lU("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
    }
  }
}
