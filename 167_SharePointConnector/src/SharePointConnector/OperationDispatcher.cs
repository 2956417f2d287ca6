/*
 * Routes a request to a handler by its operationName. Execute first calls y and configures the
 * connection. It then compares the name through Ko against each supported operation in turn and
 * passes a new handler instance, together with dlg, to context.bT. Only the first match runs. A
 * name that matches none dispatches nothing and returns without error.
 */
namespace SharePointConnector
{
	class OperationDispatcher : FeedReaderBase, ICommand
	{
		/// <summary>
		/// Returns null, while the list-schema commands return an empty string.
		/// </summary>
		public string GetSchema()
		{
			string schema = null;
			return (schema);
		}
		public void Execute(IRequestContext context)
		{
			// y and ConfigureConnection run before dispatch for every operation, including names
			// that match nothing.
			this.y(context);
			SharePointAuthHelper.ConfigureConnection((IDataContext)this.N, context, this?.dlg);
			string operation = context.YY("operationName");
			bool check = !ODataHelper.Ko(operation, "GetOAuthAccessToken");
			if(!check)
			{
				// OAuthAuthentication is used when granttype matches CLIENT or the connection's
				// wR("") value matches SharePointOAuth. Any other case gets
				// AccessTokenAuthentication.
				check = !ODataHelper.Ko(this.dlg.vR("granttype"), "CLIENT") && !ODataHelper.Ko(this.N.wR(""), "SharePointOAuth");
				if(!check)
				{
					context.bT(new OAuthAuthentication(), this?.dlg);
				}
				else
				{
					context.bT(new AccessTokenAuthentication(), this?.dlg);
				}
			}
			else
			{
				check = !ODataHelper.Ko(operation, "GetOAuthAuthorizationURL");
				if(!check)
				{
					context.bT(new AuthUrlAuthentication(), this?.dlg);
				}
				else
				{
					check = !ODataHelper.Ko(operation, "RefreshOAuthAccessToken");
					if(!check)
					{
						// A refresh reuses the access-token handler. granttype on dlg is
						// overwritten with REFRESH before dlg is passed, so the change stays on
						// dlg afterward.
						this.dlg.bl("granttype", "REFRESH");
						context.bT(new AccessTokenAuthentication(), this?.dlg);
					}
					else
					{
						// Document and attachment operations each map onto their own handler type.
						// For example, DownloadAttachment goes to DownloadFileOperation and
						// DiscardCheckOutDocument goes to UndoCheckOutOperation.
						check = !ODataHelper.Ko(operation, "DownloadDocument");
						if(!check)
						{
							context.bT(new DownloadDocumentAction(), this?.dlg);
						}
						else
						{
							check = !ODataHelper.Ko(operation, "DownloadAttachment");
							if(!check)
							{
								context.bT(new DownloadFileOperation(), this?.dlg);
							}
							else
							{
								check = !ODataHelper.Ko(operation, "GetCurrentUser");
								if(!check)
								{
									context.bT(new CurrentUserLookup(), this?.dlg);
								}
								else
								{
									check = !ODataHelper.Ko(operation, "CreateFolder");
									if(!check)
									{
										context.bT(new CreateFolderOperation(), this?.dlg);
									}
									else
									{
										check = !ODataHelper.Ko(operation, "UploadDocument");
										if(!check)
										{
											context.bT(new UploadDocumentOperation(), this?.dlg);
										}
										else
										{
											check = !ODataHelper.Ko(operation, "DeleteDocument");
											if(!check)
											{
												context.bT(new DeleteFileOperation(), this?.dlg);
											}
											else
											{
												check = !ODataHelper.Ko(operation, "CheckInDocument");
												if(!check)
												{
													context.bT(new CheckInFileOperation(), this?.dlg);
												}
												else
												{
													check = !ODataHelper.Ko(operation, "CheckOutDocument");
													if(!check)
													{
														context.bT(new CheckOutFileOperation(), this?.dlg);
													}
													else
													{
														check = !ODataHelper.Ko(operation, "CopyDocument");
														if(!check)
														{
															context.bT(new CopyFileOperation(), this?.dlg);
														}
														else
														{
															check = !ODataHelper.Ko(operation, "DiscardCheckOutDocument");
															if(!check)
															{
																context.bT(new UndoCheckOutOperation(), this?.dlg);
															}
															else
															{
																check = !ODataHelper.Ko(operation, "AddAttachment");
																if(!check)
																{
																	context.bT(new AddAttachmentOperation2(), this?.dlg);
																}
																else
																{
																	check = !ODataHelper.Ko(operation, "DeleteAttachment");
																	if(!check)
																	{
																		context.bT(new DeleteAttachmentOperation(), this?.dlg);
																	}
																	else
																	{
																		// Move and rename requests share
																		// MoveDocumentOperation and receive the same
																		// arguments.
																		check = !ODataHelper.Ko(operation, "MoveAttachmentOrDocument") && !ODataHelper.Ko(operation, "RenameAttachmentOrDocument");
																		if(!check)
																		{
																			context.bT(new MoveDocumentOperation(), this?.dlg);
																		}
																		else
																		{
																			check = !ODataHelper.Ko(operation, "AddListColumn");
																			if(!check)
																			{
																				context.bT(new AddFieldOperation(), this?.dlg);
																			}
																			else
																			{
																				check = !ODataHelper.Ko(operation, "DeleteList");
																				if(!check)
																				{
																					context.bT(new DeleteListOperation(), this?.dlg);
																				}
																				else
																				{
																					check = !ODataHelper.Ko(operation, "DeleteListColumn");
																					if(!check)
																					{
																						context.bT(new DeleteColumnOperation(), this?.dlg);
																					}
																					else
																					{
																						// AddList is handed to GetListsOperation.
																						check = !ODataHelper.Ko(operation, "AddList");
																						if(!check)
																						{
																							context.bT(new GetListsOperation(), this?.dlg);
																						}
																						else
																						{
																							// BreakRoleInheritance, AddRoleAssignment and
																							// RemoveRoleAssignment each get a new
																							// RoleAssignmentOperation with the same arguments.
																							check = !ODataHelper.Ko(operation, "BreakRoleInheritance");
																							if(!check)
																							{
																								context.bT(new RoleAssignmentOperation(), this?.dlg);
																							}
																							else
																							{
																								check = !ODataHelper.Ko(operation, "AddRoleAssignment");
																								if(!check)
																								{
																									context.bT(new RoleAssignmentOperation(), this?.dlg);
																								}
																								else
																								{
																									check = !ODataHelper.Ko(operation, "RemoveRoleAssignment");
																									if(!check)
																									{
																										context.bT(new RoleAssignmentOperation(), this?.dlg);
																									}
																									else
																									{
																										// AddImage is the last name checked. Anything else
																										// falls through with no handler called.
																										check = !ODataHelper.Ko(operation, "AddImage");
																										if(!check)
																										{
																											context.bT(new AddImageOperation(), this?.dlg);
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
						}
					}
				}
			}
		}
	}
}
