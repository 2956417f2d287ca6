/*
 * Prepares and sends one named operation, then copies the reply back into the request. Wf stores
 * the request in query, lets PrepareOperation put the entries each operation needs into the shared
 * set R, and passes the object from j, together with R and this instance, to request.IH. Nf copies
 * the non-empty "ews:" values of the reply into the stored request and then calls query.mW().
 * Since query is set only by Wf, Wf has to run before Nf.
 */
using System;

using ceo;
using cs;

namespace belmelia
{
	internal class AUM : AUI, Yl, zY
	{
		private QQU query;

		/// <summary>
		/// Names are matched exactly and case-sensitively. Each call creates a new operation
		/// object, and an unmapped name throws an OW that names it.
		/// </summary>
		public static Yl j(string operationName)
		{
			Yl operation = null;
			bool notMatched = !operationName.Equals("ewsSendItem");
			Yl result;
			if (!notMatched)
			{
				operation = new Avl();
			}
			else
			{
				notMatched = !operationName.Equals("ewsMoveItem");
				if (!notMatched)
				{
					operation = new AvK();
				}
				else
				{
					notMatched = !operationName.Equals("ewsCreateFolder");
					if (!notMatched)
					{
						operation = new AvA();
					}
					else
					{
						notMatched = !operationName.Equals("ewsUpdateFolder");
						if (!notMatched)
						{
							operation = new AvJ();
						}
						else
						{
							notMatched = !operationName.Equals("ewsDeleteFolder");
							if (!notMatched)
							{
								operation = new AvI();
							}
							else
							{
								notMatched = !operationName.Equals("ewsGetFolder");
								if (!notMatched)
								{
									operation = new AvM();
								}
								else
								{
									notMatched = !operationName.Equals("ewsGetUserOofSettings");
									if (!notMatched)
									{
										operation = new AvN();
									}
									else
									{
										notMatched = !operationName.Equals("ewsGetAttachment");
										if (!notMatched)
										{
											operation = new Avr();
										}
										else
										{
											notMatched = !operationName.Equals("ewsSendMail");
											if (!notMatched)
											{
												operation = new AvS();
											}
											else
											{
												notMatched = !operationName.Equals("ewsCreateAttachment");
												if (!notMatched)
												{
													operation = new AvQ();
												}
												else
												{
													throw new OW("operation", "The operation [" + operationName + "] has not been mapped.");
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			result = operation;
			return result;
		}

		public void Wf(QQU request)
		{
			query = request;
			L(query, true);
			// PrepareOperation ignores names it does not handle, so an unmapped name fails only
			// when j is called at the end of this method, after R has been filled.
			string operationName = query.OO("operationname");
			eaw.L(request.OO("constraintType"), operationName);
			PrepareOperation(operationName);
			// This runs after PrepareOperation, so it replaces any url entry that PrepareOperation
			// wrote.
			R.gx("url", query.OO("server"));
			U.Clear();
			request.IH(j(operationName), R, this);
		}

		/// <summary>
		/// Extra entries are added only for the create, update and delete folder operations,
		/// GetUserOofSettings and GetAttachment. The other mapped operations get only what Wf sets.
		/// </summary>
		private void PrepareOperation(string operationName)
		{
			bool skip = !operationName.Equals("ewsCreateFolder");
			if (! skip)
			{
				QdM parameters = query.mU();
				parameters.gx("query:table", eay);
				parameters.gx("connectionobject", eaw.aI("connectionobject"));
				vvU[] columns = ez.w(query, eay);
				R.gx("url", query.OO("server"));
				R.gx("foldername", eay);
				string updates = K.s();
				// This throws whenever rH.Le holds for the update string, so the split below never
				// runs on such a value.
				skip = !rH.Le(updates);
				if (! skip)
				{
					throw new OW("ExchangeError", "You must specify column(s) to update");
				}
				// The update string is read as names|values, with comma-separated lists aligned by
				// position. For example, "displayname,class|Projects,Mail" gives names[1]="class"
				// and values[1]="Mail".
				string[] names = rH.Co(rH.Co(updates, false, "|")[0], false, ",");
				string[] values = rH.Co(rH.Co(updates, false, "|")[1], false, ",");
				foreach (vvU column in columns)
				{
					// Only schema columns that appear in the names list add an entry group. A
					// column without other:XPath gets a path built from AUI.i for the table plus
					// the name.
					int index = V(names, column.w());
					skip = index <= -1;
					if (! skip)
					{
						string xpath = column.dE("other:XPath");
						xpath = rH.Le(xpath) ? AUI.i(eay) + "/" + names[index] : xpath;
						R.gx("fieldotherxpath#", xpath);
						R.gx("fieldotherindex#", rH.Do(column.dE("other:FieldIndex"), ""));
						R.gx("fieldname#", names[index]);
						R.gx("fieldvalue#", values[index]);
					}
				}
			}
			else
			{
				skip = !operationName.Equals("ewsUpdateFolder");
				if (! skip)
				{
					QdM parameters = query.mU();
					parameters.gx("query:table", eay);
					parameters.gx("connectionobject", eaw.aI("connectionobject"));
					// The update string is read before K.c applies the statement's criteria.
					string updates = K.n();
					skip = !rH.Le(updates);
					if (! skip)
					{
						throw new OW("ExchangeError", "You must specify column(s) to update");
					}
					K.c(eax.s().PS());
					vvU[] columns = ez.w(query, eay);
					R.gx("url", R.BI("server"));
					R.gx("foldername", eay.ToLower());
					string folderId = (string)K.D().w("folderid");
					R.gx("folderid", folderId);
					string changeKey = (string)K.D().w("folderchangekey");
					// When rH.Le holds for the change key taken from the criteria, o fetches it
					// for this table and folder id before it is sent.
					skip = !rH.Le(changeKey);
					if (! skip)
					{
						changeKey = o(eay, folderId);
					}
					R.gx("folderchangekey", changeKey);
					string[] names = rH.Co(rH.Co(updates, false, "|")[0], false, ",");
					string[] values = rH.Co(rH.Co(updates, false, "|")[1], false, ",");
					foreach (vvU column in columns)
					{
						int index = V(names, column.w());
						skip = index <= -1;
						if (! skip)
						{
							string xpath = column.dE("other:XPath");
							xpath = rH.Le(xpath) ? AUI.i(eay) + "/" + names[index] : xpath;
							R.gx("fieldotherxpath#", xpath);
							R.gx("fieldotherindex#", rH.Do(column.dE("other:FieldIndex"), ""));
							// Updates also pass each column's other:FieldURI, which the create
							// branch does not.
							R.gx("fieldotheruri#", column.dE("other:FieldURI"));
							R.gx("fieldname#", names[index]);
							R.gx("fieldvalue#", values[index]);
						}
					}
				}
				else
				{
					skip = !operationName.Equals("ewsDeleteFolder");
					if (! skip)
					{
						K.c(eax.s().PS());
						R.gx("url", query.OO("server"));
						R.gx("foldername", eay.ToLower());
						R.gx("parentfoldername", K.e());
						string folderId = (string)K.D().w("folderid");
						R.gx("folderid", folderId);
						string changeKey = (string)K.D().w("folderchangekey");
						// Uses the same change-key fallback as the update branch.
						skip = !rH.Le(changeKey);
						if (! skip)
						{
							changeKey = o(eay, folderId);
						}
						R.gx("folderchangekey", changeKey);
					}
					else
					{
						skip = !operationName.Equals("ewsGetUserOofSettings");
						if (! skip)
						{
							R.gx("OofUser", query.OO("User"));
							R.gx("ImpersonationUser", query.OO("ImpersonationUser"));
						}
						else
						{
							skip = !operationName.Equals("ewsGetAttachment");
							if (! skip)
							{
								R.gx("AttachmentIds", query.OO("AttachmentIds"));
								R.gx("IncludeMimeContent", query.OO("IncludeMimeContent"));
								R.gx("BodyType", query.OO("BodyType"));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string WI()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Example: the key "ews:FolderId" with a value is written under QTA.M(key, 4), where 4 is
		/// the length of the "ews:" prefix. Keys whose value rH.Le accepts are skipped.
		/// </summary>
		public void Nf(QdM response)
		{
			string[] keys = response.BU("ews:*");
			int index = 0;
			string key;
			bool proceed;
			for (;;)
			{
				proceed = index < keys.Length;
				if (!proceed)
				{
					break;
				}
				key = keys[index];
				proceed = rH.Le(response.BI(key));
				if (!proceed)
				{
					query.gC(QTA.M(key, 4), response.BI(key));
				}
				index++;
			}
			// Runs once after the loop, even when no key was copied.
			query.mW();
		}
	}

}
