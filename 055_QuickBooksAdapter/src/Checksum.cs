/*
 * Computes an integer check value over a string. Each printable character (codes 32 to 127) is
 * XORed with a 12-entry key chosen by its position and added into two running sums modulo 65521,
 * which are combined on return.
 */
namespace QuickBooksAdapter
{
	using System.Runtime.CompilerServices;
	internal sealed class Checksum
	{
		internal static int ComputeChecksum(string text)
		{
			int[] array = new int[12];
			array[0] = 23;
			array[1] = 45;
			array[2] = 67;
			array[3] = 85;
			array[4] = 34;
			array[5] = 23;
			array[6] = 22;
			array[7] = 45;
			array[8] = 76;
			array[9] = 88;
			array[10] = 90;
			array[11] = 12;
			int num = 1;
			int num2 = 0;
			int i = 0;
			while (i < text.Length)
			{
				int num3 = text[i];
				bool flag = num3 < 32 || num3 > 127;
				if (!flag)
				{
					num = (num + (num3 ^ array[i % array.Length])) % 65521;
					num2 = (num2 + num) % 65521;
				}
				i++;
			}
			return (num << 12) + num2;
		}
	}
}
