/*
 * Forwards each constructor's arguments unchanged to LabeledCode; the parameterless one passes
 * zero.
 */
using System.Data.Common;
namespace AmazonS3Metadata
{
	class LabelCode : LabeledCode
	{
		public LabelCode() : base(0)
		{
		}
		public LabelCode(int b,string d) : base(b,d)
		{
		}
		public LabelCode(string b) : base(b)
		{
		}
	}
}
