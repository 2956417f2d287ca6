/*
 * Chooses a handler object for a procedure from its "Operation" parameter and refuses write
 * operations that the connection's flags do not allow. It then prepares the procedure's settings
 * and passes the handler, the settings and this instance to the procedure's Px call. Subclasses
 * change the settings in Yx before that call and read a result in YA. sb runs YA and then T.Yi, so
 * EF must have stored T first.
 */
using garroDex;
namespace garroDex
{
	internal class EYl : fj, ggD
	{
		protected internal DuC T;
		
		protected internal string v;
		
		protected internal fj dgw;
		
		public string sG()
		{
			string result = "";
			return result;
		}
		
		public void EF(DuC procedure)
		{
			v = "";
			 T = procedure;
			Sv connection = (Sv) procedure.kG("connection");
			Epu settings = procedure.YD();
			settings.Ju(procedure.Yl());
			v = procedure.ki("Operation");
			bool optionEnabled;
			bool allowWrite;
			bool allowMove;
			string deniedOperation;
			// Each branch compares v with one operation name through EEX.e. The first match
			// chooses the handler kept in dgw, and a name with no match throws through EYg.L.
			bool skip = !EEX.e(v, "ldapAuthenticate");
			object[] formatArgs;
			if ((!skip))
			{
				dgw = new ECf();
			}
			else
			{
				skip = !EEX.e(v, "ldapChangePassword");
				if ((!skip))
				{
					dgw = new ECu();
				}
				else
				{
					skip = !EEX.e(v, "ldapSearchEntries");
					if ((!skip))
					{
						dgw = new EYi();
					}
					else
					{
						skip = !EEX.e(v, "ldapResetPassword");
						if ((!skip))
						{
							dgw = new EYv();
						}
						else
						{
							skip = !EEX.e(v, "ldapMove");
							if ((!skip))
							{
								dgw = new EYn();
							}
							else
							{
								skip = !EEX.e(v, "ldapAddMembersToGroup");
								if ((!skip))
								{
									dgw = new ECj();
								}
								else
								{
									skip = !EEX.e(v, "ldapRemoveMembersFromGroup");
									if ((!skip))
									{
										dgw = new EYR();
									}
									else
									{
										string source = "LDAP ADO StoredProcedures";
										string message = "The operation {0} has not been mapped.";
										formatArgs = new object[1];
										formatArgs[0] = v;
										throw EYg.L(source, message, formatArgs);
									}
								}
							}
						}
					}
				}
			}
			optionEnabled = connection.hI(zn.r);
			allowWrite = connection.hI(zn.c);
			allowMove = connection.hI(zn.Y);
			deniedOperation = "";
			// ChangePassword and ResetPassword are refused without flag zn.c, and MoveToDN needs
			// both zn.c and zn.Y. So allowWrite true with allowMove false still refuses a move.
			skip = !(dgw is ECu) ? true : allowWrite;
			if ((!skip))
			{
				deniedOperation = "ChangePassword";
			}
			else
			{
				skip = !(dgw is EYv) ? true : allowWrite;
				if ((!skip))
				{
					deniedOperation = "ResetPassword";
				}
				else
				{
					skip = !(dgw is EYn) || (!allowWrite ? false : allowMove);
					if ((!skip))
					{
						deniedOperation = "MoveToDN";
					}
				}
			}
			// Unless lA.jw holds for the recorded name, zq.c raises the error before EYk.L or Px
			// run.
			skip = lA.jw(deniedOperation);
			if ((!skip))
			{
				string operationName = deniedOperation;
				string message = "The provider does not allow the \"{0}\" operation.";
				formatArgs = new object[1];
				formatArgs[0] = deniedOperation;
				throw zq.c(operationName, message, formatArgs);
			}
			EYk.L(procedure, settings);
			// The admin user and user values are copied to the admindn and dn keys before Yx
			// adjusts the settings.
			skip = lA.jw(settings.kH("AdminUser"));
			if ((!skip))
			{
				settings.@is("admindn", settings.kH("adminuser"));
			}
			skip = lA.jw(settings.kH("user"));
			if ((!skip))
			{
				settings.@is("dn", settings.kH("user"));
			}
			Yx(settings);
			procedure.Px(dgw, settings, this);
		}
		
		public void sb(Epu result)
		{
			this.YA(result);
			T.Yi();
		}
		
		protected internal virtual void Yx(Epu settings)
		{
		}
		
		protected internal virtual void YA(Epu result)
		{
		}
	}
}
