/*
 * Three UTF-16 character pointers, each followed by its length, plus a flags field.
 */
using System;
using System.Windows.Forms;

namespace QueryEngine
{
	internal struct NativeCharRange
	{
		public unsafe char* First;
		public int FirstLength;
		public unsafe char* Second;
		public int SecondLength;
		public unsafe char* Third;
		public int ThirdLength;
		public int Flags;
	}
}
