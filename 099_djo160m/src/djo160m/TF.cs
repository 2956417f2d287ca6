/*
 * Declares a sealed CB subclass whose constructor hands an integer code and text to CB unchanged.
 */
using System.Web;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Management;
using System.Windows.Forms;
namespace djo160m
{
	internal sealed class TF : CB
	{

		public TF(int code, string text) : base(code, text)
		{
		}
	}
}
