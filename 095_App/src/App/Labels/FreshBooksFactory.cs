/*
 * Supplies connector commands: CreateCommand builds a new FreshBooksDefaultCommand on every call,
 * so callers never share a command instance through this factory.
 */
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Data.Common;
using System.Management;
using System.Security;
using System.Web;
using System.Web.Security;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace App.Labels
{
	internal sealed class FreshBooksFactory : ConnectorFactoryBase
	{
		public override IConnectorCommand CreateCommand()
		{
			IConnectorCommand command = new FreshBooksDefaultCommand();
			return command;
		}
	}
}
