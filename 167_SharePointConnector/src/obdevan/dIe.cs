/*
 * Dispatches a named operation. It reads "operationName" from the request, compares it with Lc.Mx
 * against each known name, and runs the matching handler with day as parameters through
 * context.TN. GetOAuthAccessToken uses dYs only when "granttype" is CLIENT and c.gP("") is
 * "SharePointOAuth"; otherwise it uses dYe. An unrecognised name runs nothing and returns without
 * error.
 */
namespace obdevan
{
	internal class dIe : dLa, ce	{

		public string qV(){
			string result = null;
			return result;
		}

		public void iU(Uqm context){
			a(context);
			dIv.J(c, context, day);
			string operationName = context.PY("operationName");
			bool flag = !Lc.Mx(operationName, "GetOAuthAccessToken");
			if(!flag){
				flag = !Lc.Mx(day.PP("granttype"), "CLIENT") || !Lc.Mx(c.gP(""), "SharePointOAuth");
				if(!flag){
					context.TN((ce)new dYs(), day);
				}else{
					context.TN((ce)new dYe(), day);
				}
			}else{
				flag = !Lc.Mx(operationName, "GetOAuthAuthorizationURL");
				if(!flag){
					context.TN((ce)new dYp(), day);
				}else{
					flag = !Lc.Mx(operationName, "RefreshOAuthAccessToken");
					if(!flag){
						// The grant type is overwritten before dYe runs, so any granttype supplied
						// by the caller is ignored for a refresh.
						day.oq("granttype", "REFRESH");
						context.TN((ce)new dYe(), day);
					}else{
						flag = !Lc.Mx(operationName, "DownloadDocument");
						if(!flag){
							context.TN((ce)new dYL(), day);
						}else{
							flag = !Lc.Mx(operationName, "DownloadAttachment");
							if(!flag){
								context.TN((ce)new dYF(), day);
							}else{
								flag = !Lc.Mx(operationName, "GetCurrentUser");
								if(!flag){
									context.TN((ce)new dYT(), day);
								}else{
									flag = !Lc.Mx(operationName, "CreateFolder");
									if(!flag){
										context.TN((ce)new dYg(), day);
									}else{
										flag = !Lc.Mx(operationName, "UploadDocument");
										if(!flag){
											context.TN((ce)new dYI(), day);
										}else{
											flag = !Lc.Mx(operationName, "DeleteDocument");
											if(!flag){
												context.TN((ce)new dYd(), day);
											}else{
												flag = !Lc.Mx(operationName, "CheckInDocument");
												if(!flag){
													context.TN((ce)new dIh(), day);
												}else{
													flag = !Lc.Mx(operationName, "CheckOutDocument");
													if(!flag){
														context.TN((ce)new dIZ(), day);
													}else{
														flag = !Lc.Mx(operationName, "CopyDocument");
														if(!flag){
															context.TN((ce)new dYR(), day);
														}else{
															flag = !Lc.Mx(operationName, "DiscardCheckOutDocument");
															if(!flag){
																context.TN((ce)new dYX(), day);
															}else{
																flag = !Lc.Mx(operationName, "AddAttachment");
																if(!flag){
																	context.TN((ce)new dIJ(), day);
																}else{
																	flag = !Lc.Mx(operationName, "DeleteAttachment");
																	if(!flag){
																		context.TN((ce)new dYU(), day);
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
