namespace fu230w
{
	internal abstract class LzmaCoderBase
	{
		public struct State
		{
			public uint b;

			public void P()
			{
				this.b = 0u;
			}

			/// <summary>
			/// Literal step: states 0-3 go to 0, 4-9 drop by 3, and 10-11 drop by 6.
			/// </summary>
			public void V()
			{
				if (this.b < 4u)
				{
					this.b = 0u;
				}
				else
				{
					if (this.b < 10u)
					{
						this.b -= 3u;
					}
					else
					{
						this.b -= 6u;
					}
				}
			}

			public void o()
			{
				this.b = (uint)((this.b < 7u) ? 7 : 10);
			}

			public void L()
			{
				this.b = (uint)((this.b < 7u) ? 8 : 11);
			}

			public void u()
			{
				this.b = (uint)((this.b < 7u) ? 9 : 11);
			}

			/// <summary>
			/// True for states 0-6. Every transition above maps those to 7-9 and higher states to
			/// 10-11.
			/// </summary>
			public bool I()
			{
				return this.b < 7u;
			}
		}

		/// <summary>
		/// Lengths 2-5 give 0-3, and longer lengths give 3. Below 2, the uint wraps and also gives
		/// 3.
		/// </summary>
		public static uint s(uint len)
		{
			len -= 2u;
			uint result;
			if (len < 4u)
			{
				result = len;
			}
			else
			{
				result = 3u;
			}
			return result;
		}

    }
}
