/*
 * Holds numeric error codes as static int fields, each equal to the number in its name.
 */
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Windows.Forms;



namespace rxo220u
{
	internal sealed class ErrorCodes
	{
	    /// <summary>
	    /// These fields are static but not readonly, so any code can reassign them and change the
	    /// value every later reader sees.
	    /// </summary>
	    public static int 							Code101	= 101;
	    public static int 							Code102	= 102;
	    public static int 						Code103	= 103;
	    public static int 								Code104	= 104;
	    public static int 						Code106	= 106;
	    public static int 						Code107	= 107;
	    public static int 								Code109	= 109;
		public static int 							Code111	= 111;
	    public static int 							Code112	= 112;
	    public static int 							Code113	= 113;
		public static int 							Code117	= 117;
	    public static int 								Code118	= 118;

	    /// <summary>
	    /// Initialize has an empty body, so constructing an instance has no effect on the static
	    /// codes.
	    /// </summary>
	    public ErrorCodes()
	    {
			Initialize();
		}

		public void Initialize()
		{
		}
	}
}
