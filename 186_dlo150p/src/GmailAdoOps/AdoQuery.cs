/*
 * Copies paging limits and pseudocolumn values from the parsed query node of the language service
 * onto an operation's input, and rejects ORDER BY. Callers pass the table name and the
 * pseudocolumns they accept. Nothing changes when the service has no _query node.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml;
using System.Net.Security;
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
	class AdoQuery
	{
		public static void SetupMaxResultsAndPseudoCols(StoredProcs mp, Xml input, String tableName, String[] pseudocols)
		{
			LanguageService sys = (LanguageService)mp.GetObj("language.service");
			Xml sysQuery = sys.GetNode("_query");

			if (sysQuery != null)
			{
				for (int i = 0; i < pseudocols.Length; i++)
				{
					string pseudoCol = pseudocols[i];

					if (ReBus.EqualsIgnoreCase(pseudoCol, "maxresults"))
					{
						// The query limit is used only when it is below LIMIT; otherwise LIMIT
						// applies. With LIMIT at 100, a limit of 50 gives 50, while a limit of 500
						// or no limit gives 100.
						if (!Global.IsNullOrEmpty(sysQuery.GetAttr("limit")) && Global.ToNumeric(sysQuery.GetAttr("limit")) < LIMIT)
							input.SetAttr("maxresults", sysQuery.GetAttr("limit"));
						else
							input.SetAttr("maxresults", Global.ToString(LIMIT));
					}
					else if (ReBus.EqualsIgnoreCase(pseudoCol, "maxitems"))
					{
						if (!Global.IsNullOrEmpty(sysQuery.GetAttr("limit")))
							input.SetAttr("maxitems", sysQuery.GetAttr("limit"));
						else
						{
							// With no limit and no value given, MailMessages defaults to 100 and
							// other tables default to 0.
							if (Global.IsNullOrEmpty(input.GetAttr("maxitems")))
							{
								if (ReBus.EqualsIgnoreCase(tableName, "MailMessages"))
									input.SetAttr("maxitems", "100");
								else
									input.SetAttr("maxitems", "0");
							}
						}
					}
					else if (ReBus.EqualsIgnoreCase(pseudoCol, "orderby"))
					{
						if (!Global.IsNullOrEmpty(sysQuery.GetAttr("orderby")))
							throw new RSBException("AdoQuery", "Gmail does not support ordering results.");
					}
					else
					{
						// Other pseudocolumns are read from an attribute named after the table
						// plus the column: MailMessages and count give MailMessagescount.
						String pseudoColVal = sysQuery.GetAttr(tableName + pseudoCol);
						if (!Global.IsNullOrEmpty(pseudoColVal))
							input.SetAttr(pseudoCol, pseudoColVal);
					}
				}
			}
		}

		internal static int LIMIT = 100;
	}
}
