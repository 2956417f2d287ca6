/*
 * Runs the drive-schema listing in one or more passes through DriveSchemaProvider, using the
 * request's rows@next value to tell which pass this call is. When rows@next is
 * ListingSharedDocuments or RetrievePersonalDrive, the matching request flag is set, rows@next is
 * cleared and the provider runs once. Otherwise the first pass runs. When shared documents are
 * shown, it is then followed by a personal-drive pass, or a marker is queued on the page provider,
 * or the personal drive id is saved in the connection settings.
 */
using System;

namespace ExcelOnline.Settings {
    using System;

    internal class DriveSchemaBase : WorkbookReader, IExecutor {
        public void Execute(ConnectorContext c) {
            this.Initialize(c);
            // These literals are also the values the branches below hand to the page provider's
            // vU. rows@next is cleared before each rerun because DriveSchemaProvider chooses
            // between rows@next and its own built URL.
            string NextLinkValue = RequestNode.lB("rows@next");
            if (ValueHelper.Iv(NextLinkValue, "ListingSharedDocuments")) {
                RequestNode.FT("ListingSharedDocuments", "true");
                RequestNode.FT("rows@next", "");
                c.DK(new DriveSchemaProvider(), RequestNode);
                return;
            }
            if (ValueHelper.Iv(NextLinkValue, "RetrievePersonalDrive")) {
                RequestNode.FT("RetrievePersonalDrive", "true");
                RequestNode.FT("rows@next", "");
                c.DK(new DriveSchemaProvider(), RequestNode);
                return;
            }
            // The tracker is put in the context before the provider runs, so the new provider
            // instance adopts this same list. The drive ids it records in ProcessPage then stay
            // visible here and in the personal-drive pass.
            c.DO("driveidtracker", this.DriveIdTracker);
            c.DK(new DriveSchemaProvider(), RequestNode);
            if (base.ShowSharedDocuments) {
                if (this.HasDriveTarget && (!this.IsQueryPrepared || ValueHelper.Iv(this.LowerSourceName, "Drives"))) {
                    // Without a prepared query, the personal drive is listed straight away as a
                    // second provider pass over the same request node.
                    if (!this.IsQueryPrepared) {
                        RequestNode.FT("RetrievePersonalDrive", "true");
                        c.DK(new DriveSchemaProvider(), RequestNode);
                    }else{
                        if (ValueHelper.Iv(this.LowerSourceName, "Drives")) {
                            if (ValueHelper.kV(NextLinkValue)) {
                                // For a prepared Drives query, the personal-drive pass is queued
                                // on the page provider as a marker instead of being run here.
                                PageProvider pageProvider = (PageProvider)c.lv("PageProvider");
                                pageProvider.vU("RetrievePersonalDrive");
                            }
                        }
                    }
                } else if (ValueHelper.Iv(this.LowerSourceName, "Drives") || ValueHelper.Iv(this.LowerSourceName, "Workbooks")) {
                    ConnectionSettings jsonConfig = Connection.OP();
                    // On the Drives path this branch is reached only when HasDriveTarget is false,
                    // so an identifier created here always has IsPersonal false. It is saved only
                    // when no PersonalDriveId exists yet.
                    DriveIdentifier driveid = (DriveIdentifier)jsonConfig.IZ("PersonalDriveId");
                    if (ValueHelper.Iv(this.LowerSourceName, "Drives")) {
                        string driveid_value = this.DriveIdTracker.BU(0);
                        if((driveid == null)){
                            jsonConfig.Kl("PersonalDriveId", 
                                new DriveIdentifier(driveid_value, this.HasDriveTarget));
                        }
                    }else if(ValueHelper.Iv(this.LowerSourceName, "Workbooks")){
                        if (ValueHelper.kV(NextLinkValue)) {
                            PageProvider pageProvider = (PageProvider)c.lv("PageProvider");
                            pageProvider.vU("ListingSharedDocuments");
                        }
                    }
                }
            }
        }

        public string GetLabel() {
            String str = null;
            return str;
        }
        protected internal IssueList<string> DriveIdTracker = new IssueList<string>();
    } 
}
