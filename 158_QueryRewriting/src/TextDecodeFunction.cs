/*
 * Decodes a byte array into a string, using the encoding named by the second argument.
 */
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class TextDecodeFunction : ScalarFunctionBase
    {
        public TextDecodeFunction() : base("TEXT_DECODE", 16, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);

            // This early return gives the int 0, not null or an empty string, when IsValidArgument
            // is true for either argument.
            if (IsValidArgument(args[0]) || IsValidArgument(args[1]))
                return 0;

            if (!(args[0] is byte[]))
            {
                throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetCode(327684).SetMessage("TEXT_DECODE requires a binary array as the first input.").BuildWithSource());
            }

            if (!(args[1] is string))
            {
                throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetCode(327684).SetMessage("TEXT_DECODE requires a Charset name as the second input.").BuildWithSource());
            }

            // Encoding.GetEncoding throws an ArgumentException for a name it does not know, and
            // that exception is not caught here.
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding((string)args[1]);
            return encoding.GetString((byte[])args[0]);
        }
    }
}
