/*
 * Exception that copies ND() from an inner SNa into an integer code, read back through X() and
 * added as "code" during serialization.
 */
using System;
using System.Security;
using System.Runtime.Serialization;

namespace dxo200P
{
	class MvI : System.SystemException
	{
        internal MvI(SNa inner) : this(inner.NU(), (System.Exception) inner)
		{
		}
		
		public MvI(System.String message, System.Exception innerException) : base(message, innerException)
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

        public int X()
		{
			return code;
		}
		/// <summary>
		/// Remains -1 when no SNa was supplied, including for the parameterless constructor.
		/// </summary>
		private int code = - 1;

        public MvI()
        { }
	}
}
