/*
 * Builds and sends list-item requests: reading items, versions and attachments, adding and
 * deleting attachments, uploading files, and writing items as one batch of queued methods. Its
 * state lives in fields that Reset restores and that callers change through setters and the named
 * settings in ResolveValue. Item writes queue BatchMethod entries and fill their fields by index.
 * They then call CreateItem, UpdateItem, DeleteItem or MoveItem, each passing a command word to
 * SubmitBatch. Most requests call t with the operation name and a path builder, pass values to f,
 * W or C, then hand dwl's text to d, o or U.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal class ListItemService : ServiceBase {
      public ListItemService(object list) : this(list, null) {
      }
    
      /// <summary>
      /// Only a ListContext is kept; any other object, null included, leaves listContext null.
      /// Reset then brings every setting to its default.
      /// </summary>
      public ListItemService(object list, object options) : base(options) {
         bool notList = !(list is ListContext);
         if (!notList) {
            this.listContext = (ListContext)list;
         }
         this.Reset();
         return;
      }
    
      public string GetItemId() {
         string value = this.itemId.t();
         return value;
      }
    
      public void SetItemId(string value) {
         this.itemId.M(value);
         return;
      }
    
      public void SetHandler(ResultHandler value) {
         this.handler = value;
         return;
      }
    
      /// <summary>
      /// After Reset, returnItems, includeUnspecifiedFields, continueOnError and useRawTagNames are
      /// on. Moderate, expandRecurrence, includeFieldsWithViewId, escapeXml, allowLocalFile and
      /// dateInUtc are off. All text settings are given empty strings, the queued batch methods are
      /// cleared and no handler is set.
      /// </summary>
      public override void Reset() {
         base.Reset();
         this.itemId.M("");
         this.listName.M("");
         this.query.M("");
         this.pagingPosition.M("");
         this.viewScope.M("");
         this.rawEntry.M("");
         this.rowLimit.M("");
         this.subfolder.M("");
         this.queryOptions.M("");
         this.methods.Clear();
         this.viewId.M("");
         this.returnItems = true;
         this.moderate = false;
         this.expandRecurrence = false;
         this.includeUnspecifiedFields = true;
         this.includeFieldsWithViewId = false;
         this.continueOnError = true;
         this.escapeXml = false;
         this.useRawTagNames = true;
         this.allowLocalFile = false;
         this.dateInUtc = false;
         this.handler = null;
         return;
      }
    
      /// <summary>
      /// Only forwards to UploadAttachment.
      /// </summary>
      public void AddAttachment(string listItemId, string fileName) {
         this.UploadAttachment(listItemId, fileName);
         return;
      }
    
      public void UploadAttachment(string listItemId, string fileName) {
         TextBuilder path = new TextBuilder();
         TextBuilder name = new TextBuilder();
         AttachmentInfo attachment = new AttachmentInfo();
         base.t();
         this.EnsureListName();
         bool skip = this.handler == null;
         if (!skip) {
            this.G(this.handler, attachment);
         }
         else {
            skip = !this.allowLocalFile || !(this.itemId.r() > 0);
            if (!skip) {
               this.I(this.itemId.t(), attachment);
            }
            else {
               this.I(fileName, attachment);
            }
         }
         // Separately, the text sent as fileName is derived from fileName: when Ft reports a '/'
         // position of zero or more, Z is applied at the position after it.
         name.M(fileName);
         skip = name.Ft('/') < 0;
         if (!skip) {
            name.Z(name.Ft('/') + 1);
         }
         this.t("AddAttachment", path);
         this.f("listName", this.listName.t());
         this.f("listItemID", listItemId);
         this.f("fileName", name.t());
         this.C("attachment", attachment.H(), attachment.f());
         // The local reference is dropped once C has taken its H and f values; U then gets dwl's
         // text with true as its second argument.
         attachment = null;
         this.U(this.dwl.t(), true);
         return;
      }
    
      /// <summary>
      /// Each queued BatchMethod becomes one Method element in the next SubmitBatch. Entries stay
      /// queued until Reset, or until GetListItems runs without a paging position.
      /// </summary>
      public void AddAttachmentEntry() {
         this.methods.Add(new BatchMethod());
         return;
      }
    
      public void RemoveFieldAt(int index, int field) {
         ((BatchMethod)this.methods.L(index)).RemoveFieldAt(field);
         return;
      }
    
      /// <summary>
      /// index picks the queued batch method and field picks the position inside it; the name and
      /// value accessors below act on that selected position, so select before reading or writing.
      /// </summary>
      public void SelectField(int index, int field) {
         ((BatchMethod)this.methods.L(index)).SelectField(field);
         return;
      }
    
      public void SetFieldName(int index, string value) {
         ((BatchMethod)this.methods.L(index)).SetFieldName(value);
         return;
      }
    
      public void SetFieldValue(int index, string value) {
         ((BatchMethod)this.methods.L(index)).SetFieldValue(value);
         return;
      }
    
      public int GetFieldCount(int index) {
         int count = ((BatchMethod)this.methods.L(index)).GetFieldCount();
         return count;
      }
    
      public string GetFieldName(int index) {
         string value = ((BatchMethod)this.methods.L(index)).GetFieldName();
         return value;
      }
    
      public string GetFieldValue(int index) {
         string value = ((BatchMethod)this.methods.L(index)).GetFieldValue();
         return value;
      }
    
      public int GetBatchCount() {
         int count = this.methods.S();
         return count;
      }
    
      /// <summary>
      /// Only forwards to PrepareNewItem, which submits the queued methods with the New command.
      /// </summary>
      public void CreateItem() {
         this.PrepareNewItem();
         return;
      }
    
      /// <summary>
      /// base.t runs before the list-name check, and the check throws error 903 before any batch
      /// text is built.
      /// </summary>
      public void PrepareNewItem() {
         base.t();
         this.EnsureListName();
         this.SubmitBatch("New");
         return;
      }
    
      public void RemoveAttachment(string listItemId, string url) {
         this.DeleteAttachment(listItemId, url);
         return;
      }
    
      public void DeleteAttachment(string listItemId, string url) {
         TextBuilder path = new TextBuilder();
         base.t();
         this.EnsureListName();
         this.t("DeleteAttachment", path);
         this.f("listName", this.listName.t());
         this.f("listItemID", listItemId);
         this.f("url", url);
         // Unlike the reading calls, this one hands dwl's text to o and names the attachment by
         // url.
         this.o(this.dwl.t());
         return;
      }
    
      /// <summary>
      /// Delete, Update and Move follow the same path as PrepareNewItem, differing only in the
      /// command word.
      /// </summary>
      public void DeleteItem() {
         base.t();
         this.EnsureListName();
         this.SubmitBatch("Delete");
         return;
      }
    
      public void GetAttachments(string listItemId) {
         TextBuilder path = new TextBuilder();
         base.t();
         this.EnsureListName();
         this.t("GetAttachmentCollection", path);
         this.f("listName", this.listName.t());
         this.f("listItemID", listItemId);
         this.d(this.dwl.t(), path.t() + "/Attachments/*/");
         return;
      }
    
      /// <summary>
      /// Unlike the other request methods, this one does not require a list name; the list is named
      /// by listId, and CO(true) is called before d.
      /// </summary>
      public void GetVersions(string listId, string listItemId, string fieldName) {
         TextBuilder path = new TextBuilder();
         base.t();
         this.t("GetVersionCollection", path);
         this.f("strlistID", listId);
         this.f("strlistItemID", listItemId);
         this.f("strFieldName", fieldName);
         this.CO(true);
         this.d(this.dwl.t(), path.t() + "/Versions/*/");
         return;
      }
    
      public void GetListItems() {
         TextBuilder path = new TextBuilder();
         TextBuilder viewFields = new TextBuilder();
         base.t();
         this.EnsureListName();
         this.t("GetListItems", path);
         this.f("listName", this.listName.t());
         this.f("viewName", this.viewId.t());
         base.W("query", this.query.t());
         TextBuilder options;
         // A query without a paging position clears the queued batch methods; a continuation with
         // a paging position keeps them.
         bool skip = !(this.pagingPosition.r() == 0);
         if (!skip) {
            this.methods.Clear();
         }
         this.n(viewFields, this.useRawTagNames);
         // When includeFieldsWithViewId is on, the fields built by n are always sent. When it is
         // off, a viewId with r() above zero sends an empty viewFields value, and no viewId sends
         // the built fields.
         base.W("viewFields", this.includeFieldsWithViewId ? viewFields.t() : this.viewId.r() > 0 ? "" : viewFields.t());
         this.f("rowLimit", this.rowLimit.t());
         options = new TextBuilder();
         options.M("<QueryOptions>");
         // A queryOptions setting with r() above zero goes in as-is and replaces every built
         // option, so subfolder, recurrence, paging, scope and DateInUtc are all left out in that
         // case.
         skip = this.queryOptions.r() <= 0;
         if (!skip) {
            options.p(this.queryOptions.t());
         }
         else {
            // The built options go in a fixed order: Folder, ExpandRecurrence, Paging,
            // ViewAttributes, then DateInUtc. Each fragment but DateInUtc appears only when its
            // switch is on or its text has r() above zero.
            skip = this.subfolder.r() <= 0;
            if (!skip) {
               options.p("<Folder>");
               options.p(this.subfolder.t());
               options.p("</Folder>");
            }
            skip = !this.expandRecurrence;
            if (!skip) {
               options.p("<ExpandRecurrence>TRUE</ExpandRecurrence>");
            }
            // The paging fragment carries the position through FH, and d is then called on
            // pagingPosition; with queryOptions set, this branch does not run.
            skip = this.pagingPosition.r() <= 0;
            if (!skip) {
               options.p("<Paging ListItemCollectionPositionNext=\"");
               options.FH(this.pagingPosition.t());
               options.p("\" />");
               this.pagingPosition.d();
            }
            skip = this.viewScope.r() <= 0;
            if (!skip) {
               options.p("<ViewAttributes Scope=\"");
               options.p(this.viewScope.t());
               options.p("\" />");
            }
            // DateInUtc is always written in the built options, as TRUE or FALSE.
            options.p("<DateInUtc>");
            options.p(this.dateInUtc ? "TRUE" : "FALSE");
            options.p("</DateInUtc>");
         }
         options.p("</QueryOptions>");
         base.W("queryOptions", options.t());
         // webID always goes out with an empty value.
         this.f("webID", "");
         this.d(this.dwl.t(), path.t() + "/listitems/rs:data/*/");
         return;
      }
    
      public void UpdateItem() {
         base.t();
         this.EnsureListName();
         this.SubmitBatch("Update");
         return;
      }
    
      public void MoveItem() {
         base.t();
         this.EnsureListName();
         this.SubmitBatch("Move");
         return;
      }
    
      /// <summary>
      /// Only a remote name of length 0 is rejected, with error 908; a null name throws
      /// NullReferenceException when Length is read.
      /// </summary>
      public void UploadFile(string remoteName) {
         bool skip = !(remoteName.Length == 0);
         if (!skip) {
            throw new ServiceException(908, "The remote filename you provided is invalid.");
         }
         this.k();
         this.Ct(1);
         this.W(base.W());
         this.a(this.S());
         this.tY();
         this.Z();
         // When wH() returns null, GetItemId()'s text goes to Cx; otherwise wH()'s value goes to
         // Ce.
         skip = this.wH() == null;
         if (!skip) {
            this.Ce(this.wH());
         }
         else {
            this.Cx(this.GetItemId());
         }
         this.r(remoteName);
         this.CY(1);
         return;
      }
    
      /// <summary>
      /// Throws error 903 when listName's r() is 0. Every request method except GetVersions and
      /// UploadFile runs this first.
      /// </summary>
      private void EnsureListName() {
         bool hasName = !(this.listName.r() == 0);
         if (!hasName) {
            throw new ServiceException(903, "No ListName has been specified.");
         }
         return;
      }
    
      /// <summary>
      /// Builds the Batch XML for every queued method with the given command and sends it as the
      /// updates value of UpdateListItems. continueOnError picks OnError Continue (the default) or
      /// Return. A subfolder adds RootFolder, and dateInUtc adds DateInUtc.
      /// </summary>
      private void SubmitBatch(string command) {
         TextBuilder batch = new TextBuilder();
         TextBuilder fieldName = new TextBuilder();
         TextBuilder mappedName = new TextBuilder();
         TextBuilder path = new TextBuilder();
         int methodIndex;
         BatchMethod method;
         int fieldIndex;
         bool skip = !this.continueOnError;
         if (!skip) {
            batch.M("<Batch OnError=\"Continue\"");
         }
         else {
            batch.M("<Batch OnError=\"Return\"");
         }
         skip = this.subfolder.r() <= 0;
         if (!skip) {
            batch.p(" RootFolder=\"");
            batch.p(this.subfolder.t());
            batch.p("\"");
         }
         skip = !this.dateInUtc;
         if (!skip) {
            batch.p(" DateInUtc=\"True\"");
         }
         batch.p(">");
         methodIndex = 0;
         // Each Method ID text begins with the method's zero-based position in the queue.
         while (methodIndex < this.methods.S()) {
            batch.p("<Method ID=\"");
            batch.B(methodIndex);
            batch.p("");
            // With moderate on, "Moderate" is written in place of the command for every method,
            // whatever command the caller passed.
            skip = !this.moderate;
            if (!skip) {
               batch.p("Moderate");
            }
            else {
               batch.p(command);
            }
            batch.p("\">");
            method = (BatchMethod)this.methods.p(methodIndex);
            fieldIndex = 0;
            while (fieldIndex < method.GetFieldCount()) {
               // Selecting each field moves that method's cursor, so after a submit it rests on
               // its last field; a method with no fields keeps its cursor unchanged.
               method.SelectField(fieldIndex);
               // A field whose raw entry gives 0 from H is written as a Field element. Any other
               // raw entry is copied into the batch as it is, in place of a Field element.
               skip = !(this.H(method.GetRawEntry()) == 0);
               if (!skip) {
                  // The Field element is named from mappedName after y has been given both
                  // builders.
                  fieldName.M(method.GetFieldName());
                  this.y(fieldName, mappedName);
                  batch.p("<Field Name=\"");
                  batch.p(mappedName.t());
                  batch.p("\">");
                  // escapeXml picks FH for the value instead of p.
                  skip = !this.escapeXml;
                  if (!skip) {
                     batch.FH(method.GetFieldValue());
                  }
                  else {
                     batch.p(method.GetFieldValue());
                  }
                  batch.p("</Field>");
               }
               else {
                  batch.p(method.GetRawEntry());
               }
               fieldIndex++;
            }
            batch.p("</Method>");
            methodIndex++;
         }
         batch.p("</Batch>");
         this.t("UpdateListItems", path);
         this.f("listName", this.listName.t());
         base.W("updates", batch.t());
         // The second argument to d holds three result path patterns separated by ';'.
         this.d(this.dwl.t(), path.t() + "/Results/Result/z:row/;/soap:Envelope/soap:Body/UpdateListItems/Response/UpdateListItems/Result/Results/;/soap:Envelope/soap:Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/");
         return;
      }
    
      public void SetListName(string value) {
         this.listName.M(value);
         return;
      }
    
      public void SetPagingPosition(string value) {
         this.pagingPosition.M(value);
         return;
      }
    
      public void SetQuery(string value) {
         this.query.M(value);
         return;
      }
    
      public string GetSetting(string name) {
         string value = this.ResolveValue(new SettingRequest(name));
         return value;
      }
    
      /// <summary>
      /// Each known setting name has two branches. When request.H() is true, the current value is
      /// returned, with booleans as bool.ToString() text such as "True". Otherwise the value is
      /// stored, from request.Z() for text settings or request.RM() for booleans, and an empty
      /// string is returned. Names are checked one by one in this order, and any name not listed
      /// falls through to the base class.
      /// </summary>
      protected internal override string ResolveValue(SettingRequest request) {
         string result;
         bool other = !request.M("RowLimit");
         if (!other) {
            other = !request.H();
            if (!other) {
               result = this.rowLimit.t();
            }
            else {
               // The stored text is sent unchanged as rowLimit by GetListItems.
               this.rowLimit.M(request.Z());
               result = "";
            }
         }
         else {
            other = !request.M("RawEntry");
            if (!other) {
               other = !request.H();
               if (!other) {
                  result = this.rawEntry.t();
               }
               else {
                  this.rawEntry.M(request.Z());
                  result = "";
               }
            }
            else {
               other = !request.M("Subfolder");
               if (!other) {
                  other = !request.H();
                  if (!other) {
                     result = this.subfolder.t();
                  }
                  else {
                     this.subfolder.M(request.Z());
                     result = "";
                  }
               }
               else {
                  other = !request.M("ExpandRecurrence");
                  if (!other) {
                     other = !request.H();
                     if (!other) {
                        result = this.expandRecurrence.ToString();
                     }
                     else {
                        this.expandRecurrence = request.RM();
                        result = "";
                     }
                  }
                  else {
                     other = !request.M("IncludeUnspecifiedFields");
                     if (!other) {
                        other = !request.H();
                        if (!other) {
                           result = this.includeUnspecifiedFields.ToString();
                        }
                        else {
                           this.includeUnspecifiedFields = request.RM();
                           result = "";
                        }
                     }
                     else {
                        other = !request.M("Scope");
                        if (!other) {
                           other = !request.H();
                           if (!other) {
                              result = this.viewScope.t();
                           }
                           else {
                              // Scope feeds the ViewAttributes Scope fragment in GetListItems.
                              this.viewScope.M(request.Z());
                              result = "";
                           }
                        }
                        else {
                           other = !request.M("QueryOptions");
                           if (!other) {
                              other = !request.H();
                              if (!other) {
                                 result = this.queryOptions.t();
                              }
                              else {
                                 this.queryOptions.M(request.Z());
                                 result = "";
                              }
                           }
                           else {
                              other = !request.M("ViewId");
                              if (!other) {
                                 other = !request.H();
                                 if (!other) {
                                    result = this.viewId.t();
                                 }
                                 else {
                                    // ViewId is sent as viewName and also decides whether
                                    // viewFields goes out empty.
                                    this.viewId.M(request.Z());
                                    result = "";
                                 }
                              }
                              else {
                                 other = !request.M("ReturnItems");
                                 if (!other) {
                                    other = !request.H();
                                    if (!other) {
                                       result = this.returnItems.ToString();
                                    }
                                    else {
                                       this.returnItems = request.RM();
                                       result = "";
                                    }
                                 }
                                 else {
                                    other = !request.M("Moderate");
                                    if (!other) {
                                       other = !request.H();
                                       if (!other) {
                                          result = this.moderate.ToString();
                                       }
                                       else {
                                          // Moderate replaces the command word in SubmitBatch.
                                          this.moderate = request.RM();
                                          result = "";
                                       }
                                    }
                                    else {
                                       other = !request.M("IncludeFieldsWithViewId");
                                       if (!other) {
                                          other = !request.H();
                                          if (!other) {
                                             result = this.includeFieldsWithViewId.ToString();
                                          }
                                          else {
                                             this.includeFieldsWithViewId = request.RM();
                                             result = "";
                                          }
                                       }
                                       else {
                                          other = !request.M("continueonerror");
                                          if (!other) {
                                             other = !request.H();
                                             if (!other) {
                                                result = this.continueOnError.ToString();
                                             }
                                             else {
                                                this.continueOnError = request.RM();
                                                result = "";
                                             }
                                          }
                                          else {
                                             other = !request.M("EscapeXML");
                                             if (!other) {
                                                other = !request.H();
                                                if (!other) {
                                                   result = this.escapeXml.ToString();
                                                }
                                                else {
                                                   // EscapeXML decides whether SubmitBatch passes field
                                                   // values through FH.
                                                   this.escapeXml = request.RM();
                                                   result = "";
                                                }
                                             }
                                             else {
                                                other = !request.M("UseRawTagNames");
                                                if (!other) {
                                                   other = !request.H();
                                                   if (!other) {
                                                      result = this.useRawTagNames.ToString();
                                                   }
                                                   else {
                                                      // UseRawTagNames is passed to n when GetListItems
                                                      // builds the view fields.
                                                      this.useRawTagNames = request.RM();
                                                      result = "";
                                                   }
                                                }
                                                else {
                                                   other = !request.M("AllowLocalFile");
                                                   if (!other) {
                                                      other = !request.H();
                                                      if (!other) {
                                                         result = this.allowLocalFile.ToString();
                                                      }
                                                      else {
                                                         this.allowLocalFile = request.RM();
                                                         result = "";
                                                      }
                                                   }
                                                   else {
                                                      other = !request.M("DateInUtc");
                                                      if (!other) {
                                                         other = !request.H();
                                                         if (!other) {
                                                            result = this.dateInUtc.ToString();
                                                         }
                                                         else {
                                                            // DateInUtc affects both the DateInUtc query option
                                                            // and the Batch attribute.
                                                            this.dateInUtc = request.RM();
                                                            result = "";
                                                         }
                                                      }
                                                      else {
                                                         result = base.ResolveValue(request);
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
         return result;
      }
      
      /// <summary>
      /// Ten boolean switches, each set through the setting of matching name in ResolveValue and
      /// given its default in Reset.
      /// </summary>
      private bool returnItems;
      private bool moderate;
      private bool expandRecurrence;
      private bool includeUnspecifiedFields;
      private bool includeFieldsWithViewId;
      private bool continueOnError;
      private bool escapeXml;
      private bool useRawTagNames;
      private bool allowLocalFile;
      private bool dateInUtc;
      /// <summary>
      /// Queued BatchMethod entries, one per Method element in the batch.
      /// </summary>
      private ItemList methods = new ItemList();
      private ListContext listContext = null;
      private TextBuilder listName = new TextBuilder();
      private TextBuilder query = new TextBuilder();
      /// <summary>
      /// Set by SetPagingPosition; a value with r() above zero marks GetListItems as a paged
      /// continuation.
      /// </summary>
      private TextBuilder pagingPosition = new TextBuilder();
      private TextBuilder viewScope = new TextBuilder();
      private TextBuilder rawEntry = new TextBuilder();
      private TextBuilder rowLimit = new TextBuilder();
      private TextBuilder subfolder = new TextBuilder();
      private TextBuilder queryOptions = new TextBuilder();
      /// <summary>
      /// Read by UploadAttachment when allowLocalFile is on, and by UploadFile when wH() returns
      /// null.
      /// </summary>
      private TextBuilder itemId = new TextBuilder();
      private TextBuilder viewId = new TextBuilder();
      /// <summary>
      /// When set, the handler takes priority as the attachment source in UploadAttachment; Reset
      /// clears it.
      /// </summary>
      private ResultHandler handler = null;
   }

}
