/*
 * Exception that carries an integer code taken from a wrapped SNa, readable through TR and written
 * as "code" when serialized.
 */
using System;
using System.Security;
using System.Runtime.Serialization;

namespace dxo200P
{
	class MvF : System.SystemException
	{
		internal MvF(SNa inner) : this(inner.NU(), (System.Exception) inner)
		{
		}
		
		public MvF(System.String message, System.Exception innerException) : base(message, innerException)
		{
			if (innerException is SNa)
				code = ((SNa) innerException).ND();
		}
		
		[SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("code", code);
		}

        public int TR()
		{
			return code;
		}
		/// <summary>
		/// Stays -1 unless the inner exception is an SNa.
		/// </summary>
		private int code = - 1;

        public MvF()
        {
        }
    }
}
