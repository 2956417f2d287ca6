/*
 * Extends JYL with the Dropbox header setup and reply handling that the operations here share. fk
 * adds user-selection and path-root headers from the impersonation and team inputs, and picks the
 * content type. fP chooses between a plain reader and a paged one that maps the cursor and
 * has_more. TW turns some error texts into specific exceptions before deferring to the base class.
 */
using System;
using MelmeTro;

namespace dwo240f
{
	internal class JZO : JYL
{
	public JZO()
	{
	}

	public JZO(RSBContext context)
            : base(context)
        {
	}
	
	public override void fk()
		{
			// Impersonation applies only when canImpersonate is true. Admin mode sends the id as
			// Dropbox-API-Select-Admin when supportsAdminMode is set, and as Select-User
			// otherwise. User mode always uses Select-User.
			if (LA.LS(((JYE)this).O.GetInput("canImpersonate"), false))
			{
                if (LA.NL(((JYE)this).O.GetInputItem().GetAttr("ImpersonateUserMode"), "admin"))
                {
					if (LA.LS(((JYE)this).O.GetInput("supportsAdminMode"), false))
					{
						this.O.G( "Dropbox-API-Select-Admin", ((JYE)this).O.GetInputItem().GetAttr("ImpersonateUserId"));
					}
					else
					{
						this.O.G( "Dropbox-API-Select-User", ((JYE)this).O.GetInputItem().GetAttr("ImpersonateUserId"));
					}
				}
                else if (LA.NL(((JYE)this).O.GetInputItem().GetAttr("ImpersonateUserMode"), "user"))
                {					
					this.O.G( "Dropbox-API-Select-User", ((JYE)this).O.GetInputItem().GetAttr("ImpersonateUserId"));
				}
			}

			if (LA.LS(((JYE)this).O.GetInput("isTeamNamespaceCall"), false))
			{
				// O.Wv gets an empty value for team-namespace calls and application/json
				// otherwise.
				this.O.Wv("");
			} else
			{
				this.O.Wv("application/json");
			}

			if (LA.LS(((JYE)this).O.GetInput("supportsTeams"), false) &&
                LA.LS(((JYE)this).O.GetInput("IncludeTeamResources"), false) &&
				!LA.Gh(((JYE)this).O.GetInput("TeamNamespaceID")))
			{
				// The namespace id is inserted as is, so id 123 gives {".tag": "namespace_id",
				// "namespace_id": "123"}.
				this.O.G( "Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + ((JYE)this).O.GetInput("TeamNamespaceID") + "\"}");
			}		
		}
		
		public override JYA fP()
		{
			System.String funcName = ((JYE)this).O.GetInput("operationname");
			
			bool isDeleteLinks = LA.LS(((JYE)this).O.GetInput("isDeleteLinks"), false) && LA.NL(((JYE)this).O.GetInput("_op"), "dropboxadoDelete");
			
            // Downloads, permanent deletes and link deletion get the plain response reader; all
            // other calls use the paged reader.
            if (isDeleteLinks || !LA.Gh(funcName) && !LA.LS(((JYE)this).O.GetInput("isTeamNamespaceCall"), false)
                && (LA.NL(funcName, "downloadfile") || LA.NL(funcName, "deletepermanently")))
            {
				return new JYh(((JYE)this).O);
			} else
			{
				JYP h = new JYP(((JYE)this).O, false);
				
				// The reply's cursor is mapped to rows@next and has_more to hasMore.
				h.X.j("/json/cursor", "rows@next");
				h.X.j("/json/has_more", "hasMore");
				
				h.M.p("application/json");
                h.M.uS(this.BuildFieldMap());
				h.fu();
                return h;
			}			
		}

        private JAC BuildFieldMap()
        {
            JAC jContent = new JAC();
            
			jContent.j("/json/links/link_permissions/visibility_policies","links_link_permissions_visibility_policies");
			jContent.j("/json/links/link_permissions/audience_options","links_link_permissions_audience_options");

            return jContent;
        }	
	
		public override void TW(System.Exception e)
		{
            	
            	if (e != null)
                {
					System.String exMsg = o();	                    

					// The checks run in order. not_found or invalid_file gives a not-found message
					// naming the operation, and a pattern mismatch keeps its text. Dropbox
					// Business texts and a K.BB() of 400 go through JZV.U. Everything else falls
					// through to base.TW.
					if (exMsg.Contains("not_found") || exMsg.Contains("invalid_file"))
					{						
						throw new gJT("The resource you tried to "+((JYE)this).O.GetInput("operationname")+" was not found");
					} else if (exMsg.Contains("did not match pattern")) {
						throw new gJT(exMsg);
					} else if (exMsg.Contains("Dropbox Business")) {
						throw JZV.U("" + this.K.BB(), exMsg);
					} else if (this.K.BB() == 400) {
						throw JZV.U("" + this.K.BB(), exMsg);
					}
                }
			
			base.TW(e);
		}
}
}
