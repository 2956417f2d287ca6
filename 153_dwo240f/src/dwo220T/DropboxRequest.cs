/*
 * Builds Dropbox API requests for the operations in this namespace, adding headers and choosing
 * how replies are read. ov adds impersonation, content-type and team path-root settings from the
 * inputs, oX returns the reply reader for the current operation, and id turns known error texts
 * into specific exceptions before falling back to the base handling.
 */
using System;
using MelmeTro;

using slahdb.utils;

namespace dwo220T
{
   /**
   * @brief Dropbox API Configurations
   */
	class DropboxRequest : QCv
	{

		public DropboxRequest()
		{
		}

		public DropboxRequest(MelmeTro.RSBContext context) : base(context)
		{
		}

		override
		public void ov()
		{
			// canImpersonate defaults to true; only ImpersonateUserMode admin or user adds a
			// header, and any other mode adds none.
			if (Wv.wv(D.GetInput("canImpersonate"), true))
			{
				if (Wv.wq(D.GetInputItem().GetAttr("ImpersonateUserMode"), "admin"))
				{
					s.r("Dropbox-API-Select-Admin", D.GetInputItem().GetAttr("ImpersonateUserId"));
				}
				else if (Wv.wq(D.GetInputItem().GetAttr("ImpersonateUserMode"), "user"))
				{
					s.r("Dropbox-API-Select-User", D.GetInputItem().GetAttr("ImpersonateUserId"));
				}
			}

			if (Wv.wv(D.GetInput("isTeamNamespaceCall"), false))
			{
				s.SO("");
			}
			else
			{
				s.SO("application/json");
			}
			// The path root header needs all three inputs, supportsTeams, IncludeTeamResources and
			// a TeamNamespaceID, and embeds the ID in a namespace_id JSON object.
			if (Wv.wv(D.GetInput("supportsTeams"), false) && Wv.wv(D.GetInput("IncludeTeamResources"), false) && !Wv.gm(D.GetInput("TeamNamespaceID")))
			{
				s.r("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + D.GetInput("TeamNamespaceID") + "\"}");
			}
		}

		override
		public QCM oX()
		{
			string operationname = D.GetInput("operationname");

			// Conditions are checked in order, so a delete-links call on dropboxadoDelete gets QiW
			// whatever the operation name.
			if (Wv.wv(D.GetInput("isDeleteLinks"), false) && Wv.wq(D.GetInput("_op"), "dropboxadoDelete"))
			{
				return new QiW(D);
			}
			else if (Wv.gm(operationname) || Wv.wv(D.GetInput("isTeamNamespaceCall"), false) || (!Wv.wq(operationname, "downloadfile") && !Wv.wq(operationname, "deletepermanently")))
			{
				Qij Q = new Qij(D, false);
				// The reply's cursor and has_more fields are mapped to rows@next and hasMore for
				// paging.
				Q.did.U("/json/cursor", "rows@next");
				Q.did.U("/json/has_more", "hasMore");
				Q.U.lE("application/json");
				Q.od();
				return Q;
			}
			else
			{
				return new QiW(D);
			}
		}

		override
		public void id(Exception e)
		{
			if (e != null)
			{
				string response = oE();
				// Texts are tested in order and the first match throws, so a reply containing both
				// not_found and Dropbox Business reports not found.
				if (response.Contains("not_found") || response.Contains("invalid_file"))
				{
					throw new gPP("The resource you tried to " + D.GetInput("callingoperation") + " was not found");
				}
				if (response.Contains("did not match pattern"))
				{
					throw new gPP(response);
				}
				if (response.Contains("Dropbox Business"))
				{
					throw OperationsExceptions.CreateException(string.Concat(dih.j()), response);
				}
			}
			// Replies that match none of the texts, and a null exception, go on to the base
			// handling.
			base.id(e);
		}
	}
}
