/*
 * Two thin NamedRecord subclasses that only forward constructor arguments to the base, adding no
 * state of their own.
 */
namespace Configuration
{
	internal class CodedRecord : NamedRecord
    {
        public CodedRecord(int code, string message) : base(code, message)
        {
        }
    }

	internal class DefaultRecord : NamedRecord
	{
		/// <summary>
		/// Supplies a code of 0 and no message to the base constructor.
		/// </summary>
		public DefaultRecord() : base(0) 
		{
		}

		public DefaultRecord(int code, string message) : base(code, message) 
		{
		}

		public DefaultRecord(string message) : base(message) 
		{
		}
	}
}
