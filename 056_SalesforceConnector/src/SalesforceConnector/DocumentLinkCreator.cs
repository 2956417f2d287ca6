/*
 * Creates a ContentVersion from fullpath and fileContent, queries its ContentDocumentId, and links
 * that document to the objectid record through a ContentDocumentLink. Id is written only when the
 * link insert returns an id. Each step throws SalesforceJobException when its AddRecordStep or
 * query returns no rows.
 */
using System;

namespace SalesforceConnector
{
	internal class DocumentLinkCreator : IOperation
	{
		public void Process(IExecutionContext act)
		{
		  // The three calls must run in this order, since each needs the id the previous one
		  // returned. The Id written out is the ContentDocumentId, not the link id.
		  string cvId = createContentVersion(act, act.IY());
            string cdId = getContentDocId(act, act.IY(), cvId);
            bool isSuccessful = createDocumentLink(act, act.IY(), cdId);
            if (isSuccessful)
            {
                act.su("Id", cdId);
                act.IM();
            }
		}


		/// <summary>
		/// An empty result array throws. When Pd holds for the first row's id, the method returns
		/// false, and Process then writes nothing.
		/// </summary>
		private static Boolean createDocumentLink(IExecutionContext act, IOptionBag fileType, string conDocId)
		{
		    IOptionBag inp = copyInput(act, fileType);
            String linkedEntId = fileType.Gk("objectid");
            inp.Ts("objectname", "ContentDocumentLink");
            inp.Ts("new:ContentDocumentId", conDocId);
            inp.Ts("new:LinkedEntityId", linkedEntId);
            inp.Ts("new:ShareType", "I");
            IOptionBag[] query = act.sF(new AddRecordStep(), inp);
            if (query.Length == 0)
            {
                throw new SalesforceJobException("Unexpected error. Could not create the documentLink. Please make sure you specified correct inputs, otherwise contact our support team.");
            }
            String docLinkId = query[0].Gk("id");
            Boolean isSuccessful = !SafeStringUtil.Pd(docLinkId);
            return isSuccessful;
		  
		}


		/// <summary>
		/// Queries by the escaped version id and uses only the first row.
		/// </summary>
		private static string getContentDocId(IExecutionContext act, IOptionBag fileType, string conVersionId)
        {
            IOptionBag inp = copyInput(act, fileType);
            inp.Ts("query", SafeStringUtil.kP("SELECT ContentDocumentId FROM ContentVersion WHERE (Id = '{0}')", escapeQueryValue(conVersionId)));
            IOptionBag[] query = act.sF(new QueryOperation2(), inp);
            if (query.Length == 0)
            {
                throw new SalesforceJobException("Unexpected error. Could not get the contentDocumentId. Please make sure you specified correct inputs, otherwise contact our support team.");
            }
            string retVal = query[0].Gk("contentdocumentid");
            return retVal;

        }

		/// <summary>
		/// Escapes backslashes before quotes, so a'b becomes a\'b and existing backslashes are
		/// doubled once; null passes through.
		/// </summary>
		private static string escapeQueryValue(string value)
		{
			if (value == null)
				return null;
			return value.Replace("\\", "\\\\").Replace("'", "\\'");
		}
		  

		/// <summary>
		/// fullpath is required, and ErrorMessages.CreateException is thrown without it.
		/// fileContent supplies VersionData and fullpath doubles as PathOnClient, so the input must
		/// carry both, as the Lightning branch of AttachmentUploader sets fileContent.
		/// </summary>
		private static string createContentVersion(IExecutionContext act, IOptionBag fileType)
        {
            if (SafeStringUtil.Pd(fileType.Gk("fullpath"))) 
            {
                throw ErrorMessages.CreateException("500", "", new object[0]);
            }

            ConfigProvider connection = (ConfigProvider)act.Ar("connection");
            connection.y(ConfigKeys.dwh, "UploadFile");
            IOptionBag qcToInsert = copyInput(act, fileType);
            qcToInsert.Ts("new:VersionData", fileType.Gk("fileContent"));
            qcToInsert.Ts("new:PathOnClient", fileType.Gk("fullpath"));
            qcToInsert.Ts("objectname", "ContentVersion");
            IOptionBag[] query = act.sF(new AddRecordStep(), qcToInsert);
            if (query.Length == 0)
            {
                throw new SalesforceJobException("Unexpected error. Could not create the contentVersion. Please make sure you specified correct inputs, otherwise contact our support team.");
            }
            string str2 = query[0].Gk("id");
            return str2;
        }


		/// <summary>
		/// Each step starts from a new bag from act.Ih(), passed to yz with the input. Its own keys
		/// are then set on that bag rather than on act.IY().
		/// </summary>
		private static IOptionBag copyInput(IExecutionContext act, IOptionBag inp)
        {
            IOptionBag act2 = act.Ih();
            SafeStringUtil.yz(inp, act2, false);
            IOptionBag inpResult = act2;
            return inpResult;
		  
		}
		  
		public string GetDescription() {
		return null;
		}


		
	}
}
