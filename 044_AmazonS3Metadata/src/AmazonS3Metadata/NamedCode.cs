/*
 * Its only constructor forwards an int and a string unchanged to LabeledCode.
 */
using System.Data.Common;
namespace AmazonS3Metadata
{
	class NamedCode : LabeledCode
	{
		public NamedCode(int b,string d) : base(b,d)
		{
		}
	}
}
