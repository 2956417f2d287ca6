/*
 * Lists the fields of one list with a REST GET and emits one output item per field. Exec requires
 * the list input and builds a .../lists/getbytitle('{0}')/Fields URL from client.e() and the name
 * passed through client.fZ. A VAY handler collects errors from the VAh client, and Exec throws
 * them after the call. fP turns one parsed entry into outputs: type, size, display name, internal
 * name with an iskey flag, required, hidden, read-only and base-type flags. It also adds term
 * store, term set and anchor ids for taxonomy fields and an output type for calculated fields.
 */
using System.Web;

using MelmeTro;

using dwo240f;




namespace dwo240f {
	internal class VOY : RSBOperation, VOM {

		/// <summary>
		/// Set in Exec; fP writes to it and pushes items on it.
		/// </summary>
		private RSBContext context;
		public void Exec (RSBContext ctx) {
			context = ctx;
			VAY handler = new VAY (this, false);
			VAh client = new VAh (ctx, handler);
			client.U ();
			string listName = ctx.GetInput ("list");
			string url;
			if (LA.Gh (listName))
			
			{
				throw VAB.y ("SharePointException", "A list name must be specified.");
			}
			// For example, list "Tasks" gives the client.e() base followed by
			// /lists/getbytitle('Tasks')/Fields.
			string format = client.e () + "/lists/getbytitle('{0}')/Fields";
			string[] args = new string[1];
			args[0] = listName;
			url = LA.EV (format, client.fZ (args));
			client.i (ctx, url, "GET", null);
			if (handler.b () != null)
			
			{
				throw handler.b ();
			}
		}

		public string Info () {
			string info = "";
			return info;
		}

		public void fP (VAX entry) {
			// These values are collected over the whole loop and used only after it, because
			// TypeAsString may come after them in the entry.
			string termStoreId = null;
			string termSetId = null;
			string anchorId = null;
			string fieldType = null;
			string outputType = null;
			for (int index = 0; index < entry.d.m (); index++)
			{
				string internalName;
				if (LA.NL ("TypeAsString", (string)entry.d.m (index)))
				
				{
					fieldType = (string)entry.v.m (index);
					context.SetOutput ("type", (string)entry.v.m (index));
				}
				else 
				{
					if (LA.NL ("MaxLength", (string)entry.d.m (index)))
					
					{
						context.SetOutput ("columnsize", (string)entry.v.m (index));
					}
					else 
					{
						if (LA.NL ("Title", (string)entry.d.m (index)))
						
						{
							context.SetOutput ("displayname", (string)entry.v.m (index));
						}
						else 
						{
							if (LA.NL ("InternalName", (string)entry.d.m (index)))
							
							{
								internalName = (string)entry.v.m (index);
								context.SetOutput ("name", internalName);
								// Only an internal name that matches "id" under LA.NL is flagged
								// as the key; every other field gets iskey "false".
								if (LA.NL ("id", internalName))
								
								{
									context.SetOutput ("iskey", "true");
								}
								else 
								{
									context.SetOutput ("iskey", "false");
								}
							}
							else 
							{
								if (LA.NL ("Required", (string)entry.d.m (index)))
								
								{
									context.SetOutput ("isrequired", (string)entry.v.m (index));
								}
								else 
								{
									if (LA.NL ("Hidden", (string)entry.d.m (index)))
									
									{
										context.SetOutput ("hidden", (string)entry.v.m (index));
									}
									else 
									{
										if (LA.NL ("ReadOnlyField", (string)entry.d.m (index)))
										
										{
											context.SetOutput ("readonly", (string)entry.v.m (index));
										}
										else 
										{
											if (LA.NL ("FromBaseType", (string)entry.d.m (index)))
											
											{
												context.SetOutput ("frombasetype", (string)entry.v.m (index));
											}
											else 
											{
												// SspId, TermSetId, AnchorId and OutputType are held
												// back rather than written, because whether they are
												// output depends on the field type.
												if (LA.NL ("SspId", (string)entry.d.m (index)))
												
												{
													termStoreId = (string)entry.v.m (index);
												}
												else 
												{
													if (LA.NL ("TermSetId", (string)entry.d.m (index)))
													
													{
														termSetId = (string)entry.v.m (index);
													}
													else 
													{
														if (LA.NL ("AnchorId", (string)entry.d.m (index)))
														
														{
															anchorId = (string)entry.v.m (index);
														}
														else 
														{
															if (LA.NL ("OutputType", (string)entry.d.m (index)))
															
															{
																outputType = (string)entry.v.m (index);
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
			// For taxonomy fields all three ids are output, even those that stayed null.
			if (LA.NL (fieldType, "TaxonomyFieldType"))
			
			{
				context.SetOutput ("termstoreid", termStoreId);
				context.SetOutput ("termsetid", termSetId);
				context.SetOutput ("anchorid", anchorId);
			}
			else 
			{
				if (LA.NL (fieldType, "Calculated"))
				
				{
					// A calculated field's type becomes "Calculated(" + VAZ.w(...) + ")". This
					// replaces the plain type set in the loop, and LA.LQ is given the OutputType
					// text with 2 as its second argument.
					context.SetOutput ("type", fieldType + "(" + VAZ.w (LA.LQ (outputType, 2)) + ")");
				}
			}
			// One push per entry, made after every output, including the corrected type, has been
			// set.
			context.PushItem ();
		}
	
	}

}
