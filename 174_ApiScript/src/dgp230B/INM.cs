  /*
   * Variant of INs whose constructor calls b(7) after the INs constructor has already called b(5),
   * so it carries 7 instead of 5; INs.Ve accepts either number.
   */
  using global::System;
  using global::System.Configuration;
  using global::System.Data;
  using global::System.Data.Common;
  using global::System.Data.Odbc;
  using global::System.Diagnostics;
  using global::System.Collections;
  using global::System.Collections.Generic;
  using global::System.Security.Cryptography;
  using global::System.Security.Policy;
  using global::System.Text;
  using global::System.Transactions;
  using global::System.Web.Security;
namespace dgp230B
{
	using dgp230B;

	internal sealed class INM : INs
	{
		public INM()
		{
			this.b(7);
		}
	}
}
