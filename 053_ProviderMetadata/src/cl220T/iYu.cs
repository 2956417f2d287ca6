using System;
using System.Text.RegularExpressions;

namespace cl220T
{
	/// <summary>
	/// 对正则表达式的封装
	/// <br /> 执行正则表达式匹配时使用 System.Text.RegularExpressions.RegexOptions.CultureInvariant 选项
	/// </summary>
	internal sealed class iYu
	{
		/// <summary>
		/// 使用指定的模式初始化 iYu 类的新实例。
		/// </summary>
		/// <param name="pattern">包含正则表达式的字符串。</param>
		public iYu(String pattern): this(pattern, 0)
		{
		}

		private RegexOptions m_options = RegexOptions.None;
		private String m_pattern = "";
		/// <summary>
		/// 使用指定的模式和选项初始化 iYu 类的新实例。
		/// </summary>
		/// <param name="pattern">包含正则表达式的字符串。</param>
		/// <param name="options">可选值：0 - 无设置或使用默认、1 - "."匹配任意字符（优先于 2）、2 - ^$与每行开始结尾匹配、4 - 不区分大小写</param>
		public iYu(String pattern, int options)
		{
			this.m_options = RegexOptions.None;
			// Bit 1 is tested first and bit 2 only in the else branch, so options 3 yields
			// Singleline alone.
			if ((options & 0x01) == (int)1)
			{
				this.m_options = this.m_options | RegexOptions.Singleline;
			}
			else if ((options & 0x02) == (int)2)
			{
				this.m_options = this.m_options | RegexOptions.Multiline;
			}
			if ((options & 0x04) == (int)4)
			{
				this.m_options = this.m_options | RegexOptions.IgnoreCase;
			}
			// Added for every options value, including 0.
			this.m_options = this.m_options | RegexOptions.CultureInvariant;
			this.m_pattern = pattern;
		}

		public iYW p(String str)
		{
			// A null str throws ArgumentNullException; a pattern error surfaces here, not in the
			// constructor.
			iYW oRes = new iYW(str, Regex.Matches(str, this.m_pattern, this.m_options));
			return oRes;
		}
	}
}
