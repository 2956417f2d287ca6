/*
 * Dispatches stored procedure calls by the Operation value, compared without regard to case, to
 * one of five operation objects; an unknown name throws with the name in the message. Execute
 * copies the input, initialises global settings, passes the input through the input hook and runs
 * the operation with this object as the handler. ProcessResults passes each result through the
 * output hook and pushes it. Both hooks do nothing here; the OAuth subclass overrides them.
 */
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml;
using System.Net.Security;
using System.Web.UI;
using System.Web;

using System.IO.Compression;
using System.Windows.Forms;
using System.Drawing.Imaging;

using EvdeFen.Java;
using MelmeTro;
using Microsoft.Win32;
using System.IO.IsolatedStorage;

namespace GmailAdoOps
{
	class StoredProcedures : BusObject, ISource
	{
		/// <summary>
		/// Kept from Execute so ProcessResults can push results.
		/// </summary>
		protected internal StoredProcs obj;
		protected internal string operation;
		protected internal BusObject mp;

		public string GetDescription()
		{
			StringBuilder rsbDescription = new StringBuilder();

			rsbDescription.Append("<rsb:info                     desc='Performs the desired stored procedure, after first setting up the connection.'>");

			rsbDescription.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			rsbDescription.Append("<output name='id'             desc='Id of the returned entity.' />");
			rsbDescription.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			rsbDescription.Append("</rsb:info>");

			string description = rsbDescription.ToString();
			return (description);
		}

		public new void Execute(StoredProcs so)
		{
			operation = "";

			obj = so;
			Xml input = so.NewXml();
			input.CopyFrom(so.GetInput());

            operation = so.Get("Operation");
			if (ReBus.EqualsIgnoreCase(operation, "gmailadoMailboxes"))
				mp = new StoredProceduresGetMailboxes();
			else if (ReBus.EqualsIgnoreCase(operation, "googleAuth"))
				mp = new StoredProceduresOAuthExchange();
			else if (ReBus.EqualsIgnoreCase(operation, "googleGetUserAuthorizationURL"))
				mp = new StoredProceduresOAuthGetAuthorizationUri();
            else if (ReBus.EqualsIgnoreCase(operation, "gmailMailGetPart"))
				mp = new StoredProceduresGetMessagePart();
            else if (ReBus.EqualsIgnoreCase(operation, "gmailMailDisconnect"))
                mp = new StoredProceduresDisconnectGmail();
            else
                throw new RSBException("AdoStoredProcedures", "The operation {0} has not been mapped.", operation);

            Global.Init(so, input);

            // The input hook runs after Global.Init and just before the operation, so renamed
            // parameters reach the operation.
            ConvertOAuthInputIfOAuthExchange(input);
            so.Execute(mp, input, this);
		}

		public void ProcessResults(Xml output)
		{
			ProcessOAuthOutputIfOAuthExchange(output);

            obj.Push();
		}

		protected internal virtual void ProcessOAuthOutputIfOAuthExchange(Xml output) { }
        protected internal virtual void ConvertOAuthInputIfOAuthExchange(Xml input) { }
    }
}
