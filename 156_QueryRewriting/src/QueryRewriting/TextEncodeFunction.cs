/*
 * Implements TEXT_ENCODE(text, charset), which turns a string into bytes in the named charset. If
 * either argument is null or default it returns an empty byte array. A non-string text argument,
 * or a charset argument that is neither a string nor a char array, raises error 327684.
 */
using System;
using System.Text;

using System.Text;
using EvdeFen.Sql;

namespace QueryRewriting
{
	class TextEncodeFunction : ScalarFunctionBase
	{
		public TextEncodeFunction() : base("TEXT_ENCODE", 1, 2, 2)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			if (IsNullOrDefault(args[0]) || IsNullOrDefault(args[1]))
			{
				return new byte[0];
			}

			if (!(args[0] is string))
			{
				throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithCode(327684).WithMessage("TEXT_ENCODE requires a String as the first input.").Complete());
			}

			// A char array is turned into a string here, so the type check below accepts it.
			if (args[1] is char[])
			{
				args[1] = new string((char[])args[1]);
			}

			if (!(args[1] is string))
			{
				throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithCode(327684).WithMessage("TEXT_ENCODE requires a Charset name as the second input.").Complete());
			}

			// Encoding.GetEncoding throws for a charset name it does not recognise.
			Encoding encode = Encoding.GetEncoding((string)args[1]);

			return new ValueConverter3().ConvertToBytes(args[0], encode, new byte[0]);
		}
	}
}
