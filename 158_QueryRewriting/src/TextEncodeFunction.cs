/*
 * Encodes a string into bytes with the encoding named by the second argument. It returns an empty
 * byte array when IsValidArgument is true for either argument.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TextEncodeFunction : ScalarFunctionBase
    {
        public TextEncodeFunction() : base("TEXT_ENCODE", 1, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            if (IsValidArgument(args[0]) || IsValidArgument(args[1]))
                return new byte[0];

            if (!(args[0] is string))
            {
                throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetCode(327684).SetMessage("TEXT_ENCODE requires a String as the first input.").BuildWithSource());
            }

            if (args[1] is char[])
            {
                // A charset name given as a char array is turned into a string and written back
                // into args, so the caller's array holds the string afterwards.
                args[1] = new string((char[])args[1]);
            }

            if(!(args[1] is string))
            {
                throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetCode(327684).SetMessage("TEXT_ENCODE requires a Charset name as the second input.").BuildWithSource());
            }

            // As in TEXT_DECODE, GetEncoding throws for an unknown name and the exception is not
            // caught here.
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding((string)args[1]);
            return new EncodingHelper().db(args[0], encoding, new byte[0]);
        }
    }
}
