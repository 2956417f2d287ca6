/*
 * Holds digest settings as public fields; GetFlags packs the two codes into a bitmask.
 */
namespace ConnectionProperties
{
	internal sealed class DigestOptions
	{
		/// <summary>
		/// QopCode 1 or 2 sets bit 1 or 2, and AlgorithmCode 1 or 2 sets bit 4 or 8; other codes
		/// add nothing, so QopCode 2 with AlgorithmCode 1 gives 6.
		/// </summary>
		public int GetFlags()
		{
			int num = 0;
			bool flag = this.QopCode == 1;
			if (flag)
			{
				num |= 1;
			}
			else
            {
				flag = (this.QopCode == 2);
				if (flag)
				{
					num |= 2;
				}
            }
			flag = (this.AlgorithmCode == 1);
			if (flag)
			{
				num |= 4;
			}
			else
            {
				flag = (this.AlgorithmCode == 2);
				if (flag)
				{
					num |= 8;
				}
            }
			return num;
		}

		public int QopCode = 0;

		public int AlgorithmCode = 0;

		public bool IsStrict = false;

		public bool IsEnabled = false;

		public string Fingerprint = "6d99fb265eb1c5b3744765fcbc648f3cd8e1bffafdc4c2f99b9d47cf7ff1c24f";
	}
}
