/*
 * Lists custom record types. The types are either drawn from a customization list or taken from
 * given internalid and scriptid values; each is then fetched with its ten list fields and its
 * attributes are mapped to output names. When context.qn gives 0 for both internalid and scriptid,
 * an h call with cuG gathers customization references, and their ids are copied into '#'-suffixed
 * attributes on g. Otherwise the given ids are kept on g, with empty defaults for a missing one.
 * Both paths then call h with cuR, and each entry that LZ placed in cjp is written through tt
 * calls followed by one qt.
 */
namespace dno150L {
    internal class cTc : cdL, Lc, hd {
        /// <summary>
        /// Returns a fixed rsb:info block declaring that any input name and any output name may
        /// appear, since the operation and the returned values vary.
        /// </summary>
        public string tO() {
            cOi sb = new cOi();
            sb.eG("<rsb:info                     desc='Lists custom record information for one or many custom record types.'>");
            sb.eG("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.eG("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.eG("</rsb:info>");
            return sb.ToString();
        }

        public void LO(cQc context) {
            W(context);
            // All custom record types are enumerated only when neither filter value is supplied;
            // that lookup asks for customRecordType with includeinactives set to 'false'.
            if (context.qn("internalid") == 0 && context.qn("scriptid") == 0) {
                g.SetAttr("customizationtype", "customRecordType");
                g.SetAttr("includeinactives", "false");
                // Cleared so the loop below sees only the customization entries added after this
                // point.
                cjp.Clear();
                h(new cuG(), context, g, this);
                // The four plain attribute names are cleared so no earlier value under them
                // remains once the per-record '#' names are set.
                g.ClearAttrs("basereftype");
                g.ClearAttrs("type");
                g.ClearAttrs("internalid");
                g.ClearAttrs("scriptid");
                // Each customization record gets a fixed basereftype# and type#, and its
                // customizationref ids as internalid# and scriptid#. With no records, the four
                // plain names are left cleared and no '#' value is set.
                for (int i = 0; i < cjp.g(); ++i) {
                    cPv customizationRecord = (cPv)cjp.T(i);
                    g.SetAttr("basereftype#", "CustomizationRef");
                    g.SetAttr("type#", "customRecordType");
                    g.SetAttr("internalid#", customizationRecord.GetAttr("customizationref_internalid"));
                    g.SetAttr("scriptid#", customizationRecord.GetAttr("customizationref_scriptid"));
                }
            } else {
                // Values already given are kept. A missing internalid or scriptid is set to the
                // empty string, so both attributes exist before the h call with cuR.
                if (g.GetAttrCount("internalid") == 0) {
                    g.SetAttr("internalid", "");
                }
                if (g.GetAttrCount("scriptid") == 0) {
                    g.SetAttr("scriptid", "");
                }
                g.SetAttr("basereftype", "CustomizationRef");
                g.SetAttr("type", "customRecordType");
            }
            // These ten names match the ten ListAggregate outputs written in the loop below.
            g.SetAttr("listnames", "childrenList,formsList,linksList,managersList,onlineFormsList,parentsList,permissionsList,sublistsList,tabsList,translationsList");
            // Cleared again, dropping the customization entries of the first path, so the loop
            // reads only what follows the cuR call.
            cjp.Clear();
            h(new cuR(), context, g, this);
            // Each entry becomes one output through qt. Most attribute names pass through
            // unchanged, but record_internalid becomes internalid, recordName becomes Name and
            // enableDle becomes enableInlineEditing. Each list gets an Aggregate suffix, for
            // example formsList becomes formsListAggregate.
            for (int j = 0; j < cjp.g(); ++j) {
                cPv customRecord = (cPv)cjp.T(j);
                context.tt("internalid", customRecord.GetAttr("record_internalid"));
                context.tt("scriptid", customRecord.GetAttr("scriptid"));
                context.tt("Name", customRecord.GetAttr("recordName"));
                context.tt("accessType", customRecord.GetAttr("accessType"));
                context.tt("allowAttachments", customRecord.GetAttr("allowAttachments"));
                context.tt("allowNumberingOverride", customRecord.GetAttr("allowNumberingOverride"));
                context.tt("allowQuickSearch", customRecord.GetAttr("allowQuickSearch"));
                context.tt("description", customRecord.GetAttr("description"));
                context.tt("disclaimer", customRecord.GetAttr("disclaimer"));
                context.tt("enableInlineEditing", customRecord.GetAttr("enableDle"));
                context.tt("enableMailMerge", customRecord.GetAttr("enableMailMerge"));
                context.tt("enableNameTranslation", customRecord.GetAttr("enableNameTranslation"));
                context.tt("enableNumbering", customRecord.GetAttr("enableNumbering"));
                context.tt("includeName", customRecord.GetAttr("includeName"));
                context.tt("isAvailableOffline", customRecord.GetAttr("isAvailableOffline"));
                context.tt("isInactive", customRecord.GetAttr("isInactive"));
                context.tt("isNumberingUpdateable", customRecord.GetAttr("isNumberingUpdateable"));
                context.tt("isOrdered", customRecord.GetAttr("isOrdered"));
                context.tt("numberingCurrentNumber", customRecord.GetAttr("numberingCurrentNumber"));
                context.tt("numberingInit", customRecord.GetAttr("numberingInit"));
                context.tt("numberingMinDigits", customRecord.GetAttr("numberingMinDigits"));
                context.tt("numberingPrefix", customRecord.GetAttr("numberingPrefix"));
                context.tt("numberingSuffix", customRecord.GetAttr("numberingSuffix"));
                context.tt("owner_internalid", customRecord.GetAttr("owner_internalid"));
                context.tt("owner_name", customRecord.GetAttr("owner_name"));
                context.tt("showCreationDate", customRecord.GetAttr("showCreationDate"));
                context.tt("showCreationDateOnList", customRecord.GetAttr("showCreationDateOnList"));
                context.tt("showId", customRecord.GetAttr("showId"));
                context.tt("showLastModified", customRecord.GetAttr("showLastModified"));
                context.tt("showLastModifiedOnList", customRecord.GetAttr("showLastModifiedOnList"));
                context.tt("showNotes", customRecord.GetAttr("showNotes"));
                context.tt("showOwner", customRecord.GetAttr("showOwner"));
                context.tt("childrenListAggregate", customRecord.GetAttr("childrenList"));
                context.tt("formsListAggregate", customRecord.GetAttr("formsList"));
                context.tt("linksListAggregate", customRecord.GetAttr("linksList"));
                context.tt("managersListAggregate", customRecord.GetAttr("managersList"));
                context.tt("onlineFormsListAggregate", customRecord.GetAttr("onlineFormsList"));
                context.tt("parentsListAggregate", customRecord.GetAttr("parentsList"));
                context.tt("permissionsListAggregate", customRecord.GetAttr("permissionsList"));
                context.tt("sublistsListAggregate", customRecord.GetAttr("sublistsList"));
                context.tt("tabsListAggregate", customRecord.GetAttr("tabsList"));
                context.tt("translationsListAggregate", customRecord.GetAttr("translationsList"));
                context.qt();
            }
        }

        /// <summary>
        /// Stores the record unchanged, which matches the cPv casts in both loops of LO.
        /// </summary>
        public void LZ(cPv record) {
            cjp.Add(record);
        }
    }
}
