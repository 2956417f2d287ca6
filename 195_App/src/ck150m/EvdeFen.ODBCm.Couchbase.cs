/*
 * Holds lowercase string keys for credentials, roles, tokens, scripts, methods, permission and
 * error fields, as static fields that need no instance.
 */
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Permissions;
using System.Web;

namespace ck150m{
	internal sealed class AuthKeys{
		/// <summary>
		/// The constructor does nothing, because every member is static.
		/// </summary>
		public AuthKeys(){
		}
		
		/// <summary>
		/// The fields are static but not readonly, so assigning one changes its value for every
		/// reader.
		/// </summary>
		public static string User = @"user";
		 
		public static string Password = @"password";
		 
		public static string AuthMethod = @"authmethod";
		 
		public static string Roles = @"roles";
		 
		public static string AuthToken = @"authtoken";
		 
		public static string AuthTokenHeader = @"x-melmetro-authtoken";
		 
		public static string Script = @"script";
		 
		public static string Method = @"method";
		 
		public static string Allow = @"allow";
		 
		public static string ErrorMessage = @"errormessage";
		 
		public static string ErrorCode = @"errorcode";
		
	}
}
