/*
 * Exposes the program's user-facing text as static string properties, each of which asks one
 * shared ResourceManager for a single entry of the embedded resource set named by resourceName.
 * The manager is built lazily on first access through the ResourceManager property and reused by
 * every later lookup, so every property depends on that one cached instance. Several helper
 * methods take an integer operation code (0 insert, 1 delete, 2 update, 3 refresh, 4 retrieve or
 * create, 5 revert) and pick the matching message or title, formatting it where needed. Another
 * helper turns a list of row numbers into a short display string using one of four format entries.
 */
#region Using Directives


#endregion Using Directives

#region Base types

using System.Collections.Generic;
using System.Resources;

#endregion Base types

#region NameSpace

namespace SelneVio
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	internal sealed class TextResource
	{
		#region Fields

		/// <summary>
		/// Backing store for the ResourceManager property. It stays null until the first string is
		/// requested, then holds the single instance that all lookups share. Nothing resets it, so
		/// resourceName is read only once.
		/// </summary>
		private static ResourceManager resources;

		/// <summary>
		/// Each getter below calls GetString again on every access instead of caching the text. The
		/// lookup therefore uses the current thread's UI culture at that moment, and switching
		/// culture changes what the next read returns. The key is the literal "TextResource." plus
		/// the entry name, and GetString returns null when the key is absent from the resource set
		/// and its fallbacks.
		/// </summary>
		public static string ButtonOKText
		{
			get { return ResourceManager.GetString("TextResource.ButtonOKText"); }
		}

		public static string ButtonCancelText
		{
			get { return ResourceManager.GetString("TextResource.ButtonCancelText"); }
		}

		public static string ButtonCloseText
		{
			get { return ResourceManager.GetString("TextResource.ButtonCloseText"); }
		}

        /// <summary>
        /// The key is a string literal and is not derived from the property name. Renaming a
        /// property leaves its key unchanged. Changing the literal needs a matching entry in the
        /// resource file.
        /// </summary>
        public static string MelmeTroExcelAddInName
        {
            get { return ResourceManager.GetString("TextResource.MelmeTroExcelAddInName"); }
        }

		/// <summary>
		/// Ribbon entries come in sets that share a stem, such as Text, Description, ScreenTip and
		/// SuperTip for one control. Each member is a separate key, so a missing translation for
		/// one member yields null for that member only.
		/// </summary>
		public static string RibbonGroupText
		{
			get { return ResourceManager.GetString("TextResource.RibbonGroupText"); }
		}

		public static string RibbonButtonGetExtenalDataText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonGetExtenalDataText"); }
		}

		public static string RibbonButtonActionsText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonActionsText"); }
		}

		public static string RibbonButtonRefreshText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRefreshText"); }
		}

		public static string RibbonButtonRefreshDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRefreshDescription"); }
		}

		public static string RibbonButtonRefreshScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRefreshScreenTip"); }
		}

		public static string RibbonButtonRefreshSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRefreshSuperTip"); }
		}

		public static string RibbonContextMenuRefreshAllText
		{
			get { return ResourceManager.GetString("TextResource.RibbonContextMenuRefreshAllText"); }
		}

		public static string RibbonMenuItemRefreshAllText
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshAllText"); }
		}

		public static string RibbonMenuItemRefreshAllDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshAllDescription"); }
		}

		public static string RibbonMenuItemRefreshAllScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshAllScreenTip"); }
		}

		public static string RibbonMenuItemRefreshAllSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshAllSuperTip"); }
		}

		public static string RibbonMenuItemRefreshText
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshText"); }
		}

		public static string RibbonMenuItemRefreshDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshDescription"); }
		}

		public static string RibbonMenuItemRefreshScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshScreenTip"); }
		}

		public static string RibbonMenuItemRefreshSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemRefreshSuperTip"); }
		}

		public static string RibbonButtonUpdateText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonUpdateText"); }
		}

		public static string RibbonButtonUpdateDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonUpdateDescription"); }
		}

		public static string RibbonButtonUpdateScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonUpdateScreenTip"); }
		}

		public static string RibbonButtonUpdateSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonUpdateSuperTip"); }
		}

		/// <summary>
		/// A single SuperTip entry whose name groups insert, update and delete. Unlike its
		/// neighbours, it has no Text, Description or ScreenTip companions in this class.
		/// </summary>
		public static string RibbonButtonInsertUpdateDeleteDisabledSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonInsertUpdateDeleteDisabledSuperTip"); }
		}

		public static string RibbonContextMenuUpdateAllText
		{
			get { return ResourceManager.GetString("TextResource.RibbonContextMenuUpdateAllText"); }
		}

		public static string RibbonMenuItemUpdateText
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateText"); }
		}

		public static string RibbonMenuItemUpdateDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateDescription"); }
		}

		public static string RibbonMenuItemUpdateScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateScreenTip"); }
		}

		public static string RibbonMenuItemUpdateSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateSuperTip"); }
		}

		public static string RibbonMenuItemUpdateAllText
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateAllText"); }
		}

		public static string RibbonMenuItemUpdateAllDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateAllDescription"); }
		}

		public static string RibbonMenuItemUpdateAllScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateAllScreenTip"); }
		}

		public static string RibbonMenuItemUpdateAllSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonMenuItemUpdateAllSuperTip"); }
		}

		public static string RibbonButtonDeleteText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonDeleteText"); }
		}

		public static string RibbonButtonDeleteDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonDeleteDescription"); }
		}

		public static string RibbonButtonDeleteScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonDeleteScreenTip"); }
		}

		public static string RibbonButtonDeleteSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonDeleteSuperTip"); }
		}

		public static string RibbonButtonInsertText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonInsertText"); }
		}

		public static string RibbonButtonInsertDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonInsertDescription"); }
		}

		public static string RibbonButtonInsertScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonInsertScreenTip"); }
		}

		public static string RibbonButtonInsertSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonInsertSuperTip"); }
		}

		public static string RibbonButtonRevertText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRevertText"); }
		}

		public static string RibbonButtonRevertDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRevertDescription"); }
		}

		public static string RibbonButtonRevertScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRevertScreenTip"); }
		}

		public static string RibbonButtonRevertSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonRevertSuperTip"); }
		}

		/// <summary>
		/// The three Provider entries ending in Format are returned raw. This class never passes
		/// them to string.Format, so the caller supplies the placeholder values and must match the
		/// placeholders the resource text contains.
		/// </summary>
		public static string RibbonButtonProviderTextFormat
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonProviderTextFormat"); }
		}

		public static string RibbonButtonProviderScreenTipFormat
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonProviderScreenTipFormat"); }
		}

		public static string RibbonButtonProviderSuperTipFormat
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonProviderSuperTipFormat"); }
		}

		public static string RibbonButtonOtherProviderText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonOtherProviderText"); }
		}

		public static string RibbonButtonOtherProviderDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonOtherProviderDescription"); }
		}

		public static string RibbonButtonOtherProviderScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonOtherProviderScreenTip"); }
		}

		public static string RibbonButtonOtherProviderSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonOtherProviderSuperTip"); }
		}

		/// <summary>
		/// Returned exactly as stored; no validation or formatting of this text happens here.
		/// </summary>
		public static string RibbonButtonOtherProviderOpenURL
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonOtherProviderOpenURL"); }
		}

		public static string RibbonButtonExistConnectionsText
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonExistConnectionsText"); }
		}

		public static string RibbonButtonExistConnectionsDescription
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonExistConnectionsDescription"); }
		}

		public static string RibbonButtonExistConnectionsScreenTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonExistConnectionsScreenTip"); }
		}

		public static string RibbonButtonExistConnectionsSuperTip
		{
			get { return ResourceManager.GetString("TextResource.RibbonButtonExistConnectionsSuperTip"); }
		}

		/// <summary>
		/// A suffix returned without any separator added, so any leading space or punctuation has
		/// to be part of the resource text itself.
		/// </summary>
		public static string ReadonlyTitleSuffix
		{
			get { return ResourceManager.GetString("TextResource.ReadonlyTitleSuffix"); }
		}

		/// <summary>
		/// A format entry returned raw, like the other Format properties that the helper methods
		/// below do not use.
		/// </summary>
		public static string ConnectionWizardFormTitleTextFormat
		{
			get { return ResourceManager.GetString("TextResource.ConnectionWizardFormTitleTextFormat"); }
		}

		public static string ConnectionWizardFormConnectionInfo
		{
			get { return ResourceManager.GetString("TextResource.ConnectionWizardFormConnectionInfo"); }
		}

		public static string ConnectionNameText
		{
			get { return ResourceManager.GetString("TextResource.ConnectionNameText"); }
		}

		public static string SuppertOperationText
		{
			get { return ResourceManager.GetString("TextResource.SuppertOperationText"); }
		}

		/// <summary>
		/// The three check box captions use keys separate from the ribbon captions for the same
		/// operations, so translating one does not change the other.
		/// </summary>
		public static string CheckBoxDeleteText
		{
			get { return ResourceManager.GetString("TextResource.CheckBoxDeleteText"); }
		}

		public static string CheckBoxInsertText
		{
			get { return ResourceManager.GetString("TextResource.CheckBoxInsertText"); }
		}

		public static string CheckBoxUpdateText
		{
			get { return ResourceManager.GetString("TextResource.CheckBoxUpdateText"); }
		}

		public static string ConnectionWizardFormTitle
		{
			get { return ResourceManager.GetString("TextResource.ConnectionWizardFormTitle"); }
		}

		public static string ButtonTestText
		{
			get { return ResourceManager.GetString("TextResource.ButtonTestText"); }
		}

		/// <summary>
		/// The Trial and Free message triples are plain per-operation properties. Unlike the
		/// offline-mode messages, no helper here maps an operation code onto them.
		/// </summary>
		public static string TrialVersionInsertMessage
		{
			get { return ResourceManager.GetString("TextResource.TrialVersionInsertMessage"); }
		}

		public static string TrialVersionUpdateMessage
		{
			get { return ResourceManager.GetString("TextResource.TrialVersionUpdateMessage"); }
		}

		public static string TrialVersionDeleteMessage
		{
			get { return ResourceManager.GetString("TextResource.TrialVersionDeleteMessage"); }
		}

		public static string FreeVersionInsertMessage
		{
			get { return ResourceManager.GetString("TextResource.FreeVersionInsertMessage"); }
		}

		public static string FreeVersionUpdateMessage
		{
			get { return ResourceManager.GetString("TextResource.FreeVersionUpdateMessage"); }
		}

		public static string FreeVersionDeleteMessage
		{
			get { return ResourceManager.GetString("TextResource.FreeVersionDeleteMessage"); }
		}

		/// <summary>
		/// Tree node captions, returned as stored.
		/// </summary>
		public static string TreeNodeTablesName
		{
			get { return ResourceManager.GetString("TextResource.TreeNodeTablesName"); }
		}

		public static string TreeNodeViewsName
		{
			get { return ResourceManager.GetString("TextResource.TreeNodeViewsName"); }
		}

		public static string TreeViewLoadingText
		{
			get { return ResourceManager.GetString("TextResource.TreeViewLoadingText"); }
		}

        /// <summary>
        /// Format entries for tree view failure messages. They are returned unformatted for the
        /// caller to fill.
        /// </summary>
        public static string TreeViewCannotGetColumnFormat
		{
            get { return ResourceManager.GetString("TextResource.TreeViewCannotGetColumnFormat"); }
		}

        public static string TreeViewCannotGetSchemaFormat
		{
            get { return ResourceManager.GetString("TextResource.TreeViewCannotGetSchemaFormat"); }
		}

		public static string CreateNewDataSourceItem
		{
			get { return ResourceManager.GetString("TextResource.CreateNewDataSourceItem"); }
		}

		public static string SelectQueryStringFormTitle
		{
			get { return ResourceManager.GetString("TextResource.SelectQueryStringFormTitle"); }
		}

		public static string LabelChooseDataObjectLabelText
		{
			get { return ResourceManager.GetString("TextResource.LabelChooseDataObjectLabelText"); }
		}

		public static string ButtonEditText
		{
			get { return ResourceManager.GetString("TextResource.ButtonEditText"); }
		}

		public static string LabelConnectionComboBoxLabelText
		{
			get { return ResourceManager.GetString("TextResource.LabelConnectionComboBoxLabelText"); }
		}

		public static string LabelMaxRowCountLabelText
		{
			get { return ResourceManager.GetString("TextResource.LabelMaxRowCountLabelText"); }
		}

		public static string LabelTreeViewLabelText
		{
			get { return ResourceManager.GetString("TextResource.LabelTreeViewLabelText"); }
		}

        public static string LabelColumnText
        {
            get { return ResourceManager.GetString("TextResource.LabelColumnText"); }
        }

		public static string LabelProviderTitleText
		{
			get { return ResourceManager.GetString("TextResource.LabelProviderTitleText"); }
		}

		public static string LabelQueryStringTitleText
		{
			get { return ResourceManager.GetString("TextResource.LabelQueryStringTitleText"); }
		}

		public static string LabelSheetNameText
		{
			get { return ResourceManager.GetString("TextResource.LabelSheetNameText"); }
		}

		public static string CreateSchemaItemText
		{
			get { return ResourceManager.GetString("TextResource.CreateSchemaItemText"); }
		}

		/// <summary>
		/// Suffix entries returned as stored. The caller decides how they are joined to a table or
		/// view name.
		/// </summary>
		public static string TableSelectorSuffix
		{
			get { return ResourceManager.GetString("TextResource.TableSelectorSuffix"); }
		}

		public static string ViewSelectorSuffix
		{
			get { return ResourceManager.GetString("TextResource.ViewSelectorSuffix"); }
		}

		public static string ComboBoxAllConnectionsItemText
		{
			get { return ResourceManager.GetString("TextResource.ComboBoxAllConnectionsItemText"); }
		}

		public static string ButtonOpenText
		{
			get { return ResourceManager.GetString("TextResource.ButtonOpenText"); }
		}

		public static string ButtonBrowseText
		{
			get { return ResourceManager.GetString("TextResource.ButtonBrowseText"); }
		}

		public static string ButtonDeleteText
		{
			get { return ResourceManager.GetString("TextResource.ButtonDeleteText"); }
		}

		public static string LabelSelectConnectionLabelText
		{
			get { return ResourceManager.GetString("TextResource.LabelSelectConnectionLabelText"); }
		}

		public static string LabelShowLabelText
		{
			get { return ResourceManager.GetString("TextResource.LabelShowLabelText"); }
		}

		public static string ExistConnectionsFormTitle
		{
			get { return ResourceManager.GetString("TextResource.ExistConnectionsFormTitle"); }
		}

		/// <summary>
		/// Returned unformatted; the placeholders it holds are filled by the caller.
		/// </summary>
		public static string OpenFileDialogFileFilterTextFormat
		{
			get { return ResourceManager.GetString("TextResource.OpenFileDialogFileFilterTextFormat"); }
		}

		public static string EditContextMenuText
		{
			get { return ResourceManager.GetString("TextResource.EditContextMenuText"); }
		}

		public static string DeleteContextMenuText
		{
			get { return ResourceManager.GetString("TextResource.DeleteContextMenuText"); }
		}

		public static string DeleteConnectionStringMessageTextFormat
		{
			get { return ResourceManager.GetString("TextResource.DeleteConnectionStringMessageTextFormat"); }
		}

		public static string ConnectionProviderCannotBeFoundTextFormat
		{
			get { return ResourceManager.GetString("TextResource.ConnectionProviderCannotBeFoundTextFormat"); }
		}

		/// <summary>
		/// ConnectionNotFound and ConnectionNotExistMessage are distinct keys with independent
		/// texts.
		/// </summary>
		public static string ConnectionNotFound
		{
			get { return ResourceManager.GetString("TextResource.ConnectionNotFound"); }
		}

		public static string ReminderLabelText
		{
			get { return ResourceManager.GetString("TextResource.ReminderLabelText"); }
		}

		public static string TotalTitleLabelText
		{
			get { return ResourceManager.GetString("TextResource.TotalTitleLabelText"); }
		}

		public static string CurrentTitleLabelText
		{
			get { return ResourceManager.GetString("TextResource.CurrentTitleLabelText"); }
		}

		public static string StatusFormCaptionLabeInitText
		{
			get { return ResourceManager.GetString("TextResource.StatusFormCaptionLabeInitText"); }
		}

		/// <summary>
		/// GetTextResourceStatusFormTitleProcessingInsertTextFormat selects one of these six
		/// StatusFormTitleProcessing entries by operation code. It formats the entry with the
		/// worksheet name as the only argument, so a placeholder beyond {0} in any of these
		/// resources makes string.Format throw.
		/// </summary>
		public static string StatusFormTitleProcessingInsertTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleProcessingInsertTextFormat"); }
		}

		public static string StatusFormTitleProcessingDeleteTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleProcessingDeleteTextFormat"); }
		}

		public static string StatusFormTitleProcessingUpdateTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleProcessingUpdateTextFormat"); }
		}

		public static string StatusFormTitleProcessingRefreshTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleProcessingRefreshTextFormat"); }
		}

		public static string StatusFormTitleProcessingRetrieveTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleProcessingRetrieveTextFormat"); }
		}

		public static string StatusFormTitleProcessingRevertTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleProcessingRevertTextFormat"); }
		}

		/// <summary>
		/// Preparing is not reachable through the command switch below; it is returned raw for its
		/// callers to format.
		/// </summary>
		public static string StatusFormTitlePreparingTextFormat
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitlePreparingTextFormat"); }
		}

		/// <summary>
		/// The Finished, Error and Warning titles are plain text, not format patterns.
		/// </summary>
		public static string StatusFormTitleFinishedText
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleFinishedText"); }
		}

		public static string StatusFormTitleErrorText
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleErrorText"); }
		}

		public static string StatusFormTitleWarningText
		{
			get { return ResourceManager.GetString("TextResource.StatusFormTitleWarningText"); }
		}

		/// <summary>
		/// Plain status strings, returned as stored.
		/// </summary>
		public static string StatusNoChangeText
		{
			get { return ResourceManager.GetString("TextResource.StatusNoChangeText"); }
		}

		public static string StatusSubmitText
		{
			get { return ResourceManager.GetString("TextResource.StatusSubmitText"); }
		}

		public static string MessageTitle
		{
			get { return ResourceManager.GetString("TextResource.MessageTitle"); }
		}

		public static string GenericError
		{
			get { return ResourceManager.GetString("TextResource.GenericError"); }
		}

		public static string ADOProviderHelperConnotFindType
		{
			get { return ResourceManager.GetString("TextResource.ADOProviderHelperConnotFindType"); }
		}

		/// <summary>
		/// A format entry returned raw for the caller to fill.
		/// </summary>
		public static string ConnectionNameExistMessageFormat
		{
			get { return ResourceManager.GetString("TextResource.ConnectionNameExistMessageFormat"); }
		}

		public static string ConnectionFileFormatIsInvalid
		{
			get { return ResourceManager.GetString("TextResource.ConnectionFileFormatIsInvalid"); }
		}

		public static string InvalidConnectionString
		{
			get { return ResourceManager.GetString("TextResource.InvalidConnectionString"); }
		}

		public static string ModuleWarningMessageInHiddenSheet
		{
			get { return ResourceManager.GetString("TextResource.ModuleWarningMessageInHiddenSheet"); }
		}

		public static string FirstColumnIsNotPromaryKeyColumnFormat
		{
			get { return ResourceManager.GetString("TextResource.FirstColumnIsNotPromaryKeyColumnFormat"); }
		}

		public static string ProviderCannotFindProviderMessageFormat
		{
			get { return ResourceManager.GetString("TextResource.ProviderCannotFindProviderMessageFormat"); }
		}

		public static string SelectConnectionForOpenMessage
		{
			get { return ResourceManager.GetString("TextResource.SelectConnectionForOpenMessage"); }
		}

		public static string SelectConnectionForDeleteMessage
		{
			get { return ResourceManager.GetString("TextResource.SelectConnectionForDeleteMessage"); }
		}

		public static string OperationRangeIsNotInDataRange
		{
			get { return ResourceManager.GetString("TextResource.OperationRangeIsNotInDataRange"); }
		}

		public static string ModuleIncorrectData
		{
			get { return ResourceManager.GetString("TextResource.ModuleIncorrectData"); }
		}

		public static string QueryStringIsBroken
		{
			get { return ResourceManager.GetString("TextResource.QueryStringIsBroken"); }
		}

		public static string IncorrectBackupData
		{
			get { return ResourceManager.GetString("TextResource.IncorrectBackupData"); }
		}

		/// <summary>
		/// These four address formats feed GetAddressDisplayString. One receives one argument and
		/// Two receives two. Three and MoreThanThree both receive three, so the MoreThanThree text
		/// may use only {0} through {2}.
		/// </summary>
		public static string OneAddressDisplayFormat
		{
			get { return ResourceManager.GetString("TextResource.OneAddressDisplayFormat"); }
		}

		public static string TwoAddressDisplayFormat
		{
			get { return ResourceManager.GetString("TextResource.TwoAddressDisplayFormat"); }
		}

		public static string ThreeAddressDisplayFormat
		{
			get { return ResourceManager.GetString("TextResource.ThreeAddressDisplayFormat"); }
		}

		public static string MoreThanThreeAddressDisplayFormat
		{
			get { return ResourceManager.GetString("TextResource.MoreThanThreeAddressDisplayFormat"); }
		}

		/// <summary>
		/// GetServerErrorMessage picks one of these six OperationFailed entries and appends the
		/// error text directly, with no separator. Any spacing or colon must therefore be in the
		/// resource text.
		/// </summary>
		public static string InsertOperationFailedString
		{
			get { return ResourceManager.GetString("TextResource.InsertOperationFailedString"); }
		}

		public static string DeleteOperationFailedString
		{
			get { return ResourceManager.GetString("TextResource.DeleteOperationFailedString"); }
		}

		public static string UpdateOperationFailedString
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationFailedString"); }
		}

		public static string RefreshOperationFailedString
		{
			get { return ResourceManager.GetString("TextResource.RefreshOperationFailedString"); }
		}

		public static string CreateOperationFailedString
		{
			get { return ResourceManager.GetString("TextResource.CreateOperationFailedString"); }
		}

		public static string RevertOperationFailedString
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationFailedString"); }
		}

		/// <summary>
		/// Confirmation messages chosen by GetTextResourceOperationComfirmMessage. There is no
		/// retrieve counterpart, which matches the empty result that method gives for code 4.
		/// </summary>
		public static string InsertOperationConfirmMessage
		{
			get { return ResourceManager.GetString("TextResource.InsertOperationConfirmMessage"); }
		}

		public static string DeleteOperationConfirmMessage
		{
			get { return ResourceManager.GetString("TextResource.DeleteOperationConfirmMessage"); }
		}

		public static string RevertOperationConfirmMessage
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationConfirmMessage"); }
		}

		public static string UpdateOperationConfirmMessage
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationConfirmMessage"); }
		}

		public static string RefreshOperationConfirmMessage
		{
			get { return ResourceManager.GetString("TextResource.RefreshOperationConfirmMessage"); }
		}

		public static string UpdateColumnHeaderChangeMessage
		{
			get { return ResourceManager.GetString("TextResource.UpdateColumnHeaderChangeMessage"); }
		}

		public static string InsertColumnHeaderChangeMessage
		{
			get { return ResourceManager.GetString("TextResource.InsertColumnHeaderChangeMessage"); }
		}

		/// <summary>
		/// Offline-mode refusals that GetTextResourceDoesNotAllowCommitDataInOfflineMode returns
		/// for codes 1, 2 and 0 respectively.
		/// </summary>
		public static string DoesNotAllowDeleteDataInOfflineMode
		{
			get { return ResourceManager.GetString("TextResource.DoesNotAllowDeleteDataInOfflineMode"); }
		}

		public static string DoesNotAllowUpdateDataInOfflineMode
		{
			get { return ResourceManager.GetString("TextResource.DoesNotAllowUpdateDataInOfflineMode"); }
		}

		public static string DoesNotAllowInsertDataInOfflineMode
		{
			get { return ResourceManager.GetString("TextResource.DoesNotAllowInsertDataInOfflineMode"); }
		}

		public static string InsertExistRow
		{
			get { return ResourceManager.GetString("TextResource.InsertExistRow"); }
		}

		public static string LocalDataIsIncorrect
		{
			get { return ResourceManager.GetString("TextResource.LocalDataIsIncorrect"); }
		}

		public static string InvalidQueryString
		{
			get { return ResourceManager.GetString("TextResource.InvalidQueryString"); }
		}

		public static string GetValueFromExcelFailed
		{
			get { return ResourceManager.GetString("TextResource.GetValueFromExcelFailed"); }
		}

		public static string SetValueToExcelFailed
		{
			get { return ResourceManager.GetString("TextResource.SetValueToExcelFailed"); }
		}

		/// <summary>
		/// The update, insert, revert and delete error entries follow. Each operation has a general
		/// message plus more specific ones, and all are returned as stored.
		/// </summary>
		public static string UpdateOperationError
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationError"); }
		}

		public static string UpdateOperationErrorSetResultToExcel
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationErrorSetResultToExcel"); }
		}

		public static string UpdateOperationErrorGetUpdatingRow
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationErrorGetUpdatingRow"); }
		}

		public static string UpdateOperationErrorGetUpdatingRowValue
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationErrorGetUpdatingRowValue"); }
		}

		/// <summary>
		/// Update, revert and delete each have their own NoBackupRow entry under a separate key.
		/// </summary>
		public static string UpdateOperationErrorNoBackupRow
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationErrorNoBackupRow"); }
		}

		public static string UpdateOperationErrorUpdatePrimaryKey
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationErrorUpdatePrimaryKey"); }
		}

		public static string UpdateOperationErrorUpdateReadonly
		{
			get { return ResourceManager.GetString("TextResource.UpdateOperationErrorUpdateReadonly"); }
		}

		public static string InsertOperationError
		{
			get { return ResourceManager.GetString("TextResource.InsertOperationError"); }
		}

		public static string InsertOperationErrorSetResultToExcel
		{
			get { return ResourceManager.GetString("TextResource.InsertOperationErrorSetResultToExcel"); }
		}

		public static string InsertOperationErrorGetUpdatingRow
		{
			get { return ResourceManager.GetString("TextResource.InsertOperationErrorGetUpdatingRow"); }
		}

		public static string InsertOperationErrorInsertReadonly
		{
			get { return ResourceManager.GetString("TextResource.InsertOperationErrorInsertReadonly"); }
		}

		public static string RevertOperationError
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationError"); }
		}

		public static string RevertOperationErrorGetRevertingRow
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationErrorGetRevertingRow"); }
		}

		public static string RevertOperationErrorGetRevertingRowValue
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationErrorGetRevertingRowValue"); }
		}

		public static string RevertOperationErrorNoBackupRow
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationErrorNoBackupRow"); }
		}

		public static string RevertOperationErrorGetBackupRowValue
		{
			get { return ResourceManager.GetString("TextResource.RevertOperationErrorGetBackupRowValue"); }
		}

		public static string DeleteOperationError
		{
			get { return ResourceManager.GetString("TextResource.DeleteOperationError"); }
		}

		public static string DeleteOperationErrorGetDeletingRow
		{
			get { return ResourceManager.GetString("TextResource.DeleteOperationErrorGetDeletingRow"); }
		}

		public static string DeleteOperationErrorGetDeletingRowValue
		{
			get { return ResourceManager.GetString("TextResource.DeleteOperationErrorGetDeletingRowValue"); }
		}

		public static string DeleteOperationErrorNoBackupRow
		{
			get { return ResourceManager.GetString("TextResource.DeleteOperationErrorNoBackupRow"); }
		}

		public static string DoesNotSupportThisVersionExcelMessage
		{
			get { return ResourceManager.GetString("TextResource.DoesNotSupportThisVersionExcelMessage"); }
		}

		public static string UnknownError
		{
			get { return ResourceManager.GetString("TextResource.UnknownError"); }
		}


        public static string PromptOverwriteDialogMessage
        {
            get { return ResourceManager.GetString("TextResource.PromptOverwriteDialogMessage"); }
        }
        
        public static string CannotDoOperationInProtectionMode
        {
            get { return ResourceManager.GetString("TextResource.CannotDoOperationInProtectionMode"); }
        }

        public static string ConnectionNotExistMessage
        {
            get { return ResourceManager.GetString("TextResource.ConnectionNotExistMessage"); }
        }

        public static string ConnectionNameIsInvalidMessage
        {
            get { return ResourceManager.GetString("TextResource.ConnectionNameIsInvalidMessage"); }
        }

        public static string WorksheetNameIsInvalidMessage
        {
            get { return ResourceManager.GetString("TextResource.WorksheetNameIsInvalidMessage"); }
        }

        public static string CannotSetDataInWorksheetMessageTextFormat
        {
            get { return ResourceManager.GetString("TextResource.CannotSetDataInWorksheetMessageTextFormat"); }
        }

        public static string CopyConnectionMessageText
        {
            get { return ResourceManager.GetString("TextResource.CopyConnectionMessageText"); }
        }

        public static string TestConnectionFailedMessage
        {
            get { return ResourceManager.GetString("TextResource.TestConnectionFailedMessage"); }
        }

        public static string DoYouWantTestMessage
        {
            get { return ResourceManager.GetString("TextResource.DoYouWantTestMessage"); }
        }

        public static string CannotGetInsertedRow
        {
            get { return ResourceManager.GetString("TextResource.CannotGetInsertedRow"); }
        }

        public static string TestConnectionSucceeded
        {
            get { return ResourceManager.GetString("TextResource.TestConnectionSucceeded"); }
        }

        public static string LoadConnectionStringFailed
        {
            get { return ResourceManager.GetString("TextResource.LoadConnectionStringFailed"); }
        }

        public static string TableNotHavePrimaryKey
        {
            get { return ResourceManager.GetString("TextResource.TableNotHavePrimaryKey"); }
        }

        /// <summary>
        /// The only property that does not map straight to one key. It places two
        /// Environment.NewLine values before MaxLengthInformationMore and one after it. Where
        /// NewLine is "\r\n" and the resource holds "Limit is 50", the result is "\r\n\r\nLimit is
        /// 50\r\n". If the key is missing, the null concatenates as empty and only the three line
        /// breaks remain.
        /// </summary>
        public static string MaxLengthInformation
        {
            get { return global::System.Environment.NewLine + global::System.Environment.NewLine + MaxLengthInformationMore + global::System.Environment.NewLine; }
        }

        /// <summary>
        /// Read directly and also through MaxLengthInformation, so a culture change affects both on
        /// the next read.
        /// </summary>
        public static string MaxLengthInformationMore
        {
            get { return ResourceManager.GetString("TextResource.MaxLengthInformationMore"); }
        }

        public static string UpdateCellGreaterThanMaxLength
        {
            get { return ResourceManager.GetString("TextResource.UpdateCellGreaterThanMaxLength"); }
        }

        /// <summary>
        /// Two separate entries keyed by a version in their names. This class does not choose
        /// between them.
        /// </summary>
        public static string ActiveTabFailedInOffice2007
        {
            get { return ResourceManager.GetString("TextResource.ActiveTabFailedInOffice2007"); }
        }


        public static string ActiveTabFailedInOffice2010Above
         {
             get { return ResourceManager.GetString("TextResource.ActiveTabFailedInOffice2010Above"); }
         }

        /// <summary>
        /// Description entries returned as stored, one per operation named in the key.
        /// </summary>
        public static string RSSBUSQUERYDescription
        {
            get { return ResourceManager.GetString("TextResource.RSSBUSQUERYDescription"); }
        }

        public static string RSSBUSUPDATEDescription
        {
            get { return ResourceManager.GetString("TextResource.RSSBUSUPDATEDescription"); }
        }

        public static string RSSBUSINSERTDescription
        {
            get { return ResourceManager.GetString("TextResource.RSSBUSINSERTDescription"); }
        }

        public static string RSSBUSDELETEDescription
        {
            get { return ResourceManager.GetString("TextResource.RSSBUSDELETEDescription"); }
        }

        /// <summary>
        /// Parameter description entries, returned as stored.
        /// </summary>
        public static string ParamConnectionDescrition
        {
            get { return ResourceManager.GetString("TextResource.ParamConnectionDescrition"); }
        }

        public static string ParamCommandDescription
        {
            get { return ResourceManager.GetString("TextResource.ParamCommandDescription"); }
        }

        public static string ParamProviderDescription
        {
            get { return ResourceManager.GetString("TextResource.ParamProviderDescription"); }
        }

        public static string ParamRangeDescription
        {
            get { return ResourceManager.GetString("TextResource.ParamRangeDescription"); }
        }

        public static string CannotGetFormulaLocation
        {
            get { return ResourceManager.GetString("TextResource.CannotGetFormulaLocation"); }
        }

        public static string CannotFindWorksheet
        {
            get { return ResourceManager.GetString("TextResource.CannotFindWorksheet"); }
        }

        public static string DataLocationContainsWorksheetName
        {
            get { return ResourceManager.GetString("TextResource.DataLocationContainsWorksheetName"); }
        }


        public static string InvalidDataLocationParameter
        {
            get { return ResourceManager.GetString("TextResource.InvalidDataLocationParameter"); }
        }

        public static string NotSetCommand
        {
            get { return ResourceManager.GetString("TextResource.NotSetCommand"); }
        }

        public static string NotSetConnection
        {
            get { return ResourceManager.GetString("TextResource.NotSetConnection"); }
        }

        public static string InvalidConnectionName
        {
            get { return ResourceManager.GetString("TextResource.InvalidConnectionName"); }
        }

        public static string CannotDisplayInFunctionWizard
        {
            get { return ResourceManager.GetString("TextResource.CannotDisplayInFunctionWizard"); }
        }

        public static string FormulaExecuteSouccess
        {
            get { return ResourceManager.GetString("TextResource.FormulaExecuteSouccess"); }
        }

        /// <summary>
        /// Four input prompts, one per query kind, returned as stored.
        /// </summary>
        public static string InputInsertQuery
        {
            get { return ResourceManager.GetString("TextResource.InputInsertQuery"); }
        }

        public static string InputDeleteQuery
        {
            get { return ResourceManager.GetString("TextResource.InputDeleteQuery"); }
        }

        public static string InputUpdateQuery
        {
            get { return ResourceManager.GetString("TextResource.InputUpdateQuery"); }
        }

        public static string InputSelectQuery
        {
            get { return ResourceManager.GetString("TextResource.InputSelectQuery"); }
        }

        /// <summary>
        /// A prefix returned without any separator appended.
        /// </summary>
        public static string FormulaErrorPrefix
        {
            get { return ResourceManager.GetString("TextResource.FormulaErrorPrefix"); }
        }


        public static string CheckColumnHeadersParameter
        {
            get { return ResourceManager.GetString("TextResource.CheckColumnHeadersParameter"); }
        }

        public static string CannotGetTableName
        {
            get { return ResourceManager.GetString("TextResource.CannotGetTableName"); }
        }

        public static string IncorrectParameterSelection
        {
            get { return ResourceManager.GetString("TextResource.IncorrectParameterSelection"); }
        }

        public static string ParameterNameNotValid
        {
            get { return ResourceManager.GetString("TextResource.ParameterNameNotValid"); }
        }

        /// <summary>
        /// Singular and plural row-count formats are separate entries. This class returns both
        /// unformatted and does not choose between them.
        /// </summary>
        public static string ReturnRowFormat
        {
            get { return ResourceManager.GetString("TextResource.ReturnRowFormat"); }
        }

        public static string InsertRowFormat
        {
            get { return ResourceManager.GetString("TextResource.InsertRowFormat"); }
        }

        public static string UpdateRowFormat
        {
            get { return ResourceManager.GetString("TextResource.UpdateRowFormat"); }
        }

        public static string DeleteRowFormat
        {
            get { return ResourceManager.GetString("TextResource.DeleteRowFormat"); }
        }


        public static string ReturnRowsFormat
        {
            get { return ResourceManager.GetString("TextResource.ReturnRowsFormat"); }
        }

        public static string InsertRowsFormat
        {
            get { return ResourceManager.GetString("TextResource.InsertRowsFormat"); }
        }

        public static string UpdateRowsFormat
        {
            get { return ResourceManager.GetString("TextResource.UpdateRowsFormat"); }
        }

        public static string DeleteRowsFormat
        {
            get { return ResourceManager.GetString("TextResource.DeleteRowsFormat"); }
        }

        public static string IncorrectDataParameter
        {
            get { return ResourceManager.GetString("TextResource.IncorrectDataParameter"); }
        }

        public static string IncorrectColumnHeadersParameter
        {
            get { return ResourceManager.GetString("TextResource.IncorrectColumnHeadersParameter"); }
        }

        public static string SelectOneRowOrColumnForColumnHeaders
        {
            get { return ResourceManager.GetString("TextResource.SelectOneRowOrColumnForColumnHeaders"); }
        }


        public static string DataColumnIsNotEqualWithColumnHeaders
        {
            get { return ResourceManager.GetString("TextResource.DataColumnIsNotEqualWithColumnHeaders"); }
        }

        public static string PleaseSelectMoreThanOneRow
        {
            get { return ResourceManager.GetString("TextResource.PleaseSelectMoreThanOneRow"); }
        }

        #endregion Fields

        #region Methods

		/// <summary>
		/// trans command to DoesNotAllowCommit string.
		/// </summary>
		public static string GetTextResourceDoesNotAllowCommitDataInOfflineMode(int command)
		{
            // Starts as the empty string, which is the result for any code other than 0, 1 or 2,
            // such as 3 or -1. A missing resource for a listed code gives null instead.
            string doesNotAllowCommit = string.Empty;

			// Follows the same code mapping as the other helpers: 0 insert, 1 delete, 2 update.
			// For example, command 2 yields DoesNotAllowUpdateDataInOfflineMode.
			switch (command)
			{
                case 2:
					doesNotAllowCommit = DoesNotAllowUpdateDataInOfflineMode;
					break;

                case 0:
					doesNotAllowCommit = DoesNotAllowInsertDataInOfflineMode;
					break;

				case 1:
					doesNotAllowCommit = DoesNotAllowDeleteDataInOfflineMode;
					break;

			}

			return doesNotAllowCommit;
		}

		/// <summary>
		/// Maps an operation code to its confirmation prompt. Codes 0, 1, 2, 3 and 5 have a
		/// message; 4 and any unlisted value leave the empty string.
		/// </summary>
		public static string GetTextResourceOperationComfirmMessage(int command)
		{
			string comfirmMessage = string.Empty;

			switch (command)
			{
				case 2:
					comfirmMessage = UpdateOperationConfirmMessage;
					break;

				case 0:
					comfirmMessage = InsertOperationConfirmMessage;
					break;

				case 1:
					comfirmMessage = DeleteOperationConfirmMessage;
					break;

				case 3:
					comfirmMessage = RefreshOperationConfirmMessage;
					break;

				// Code 4 is listed explicitly but assigns nothing, so it returns the same empty
				// string as an unknown code.
				case 4:
					break;

				case 5:
					comfirmMessage = RevertOperationConfirmMessage;
					break;
			}

			return comfirmMessage;
		}

		/// <summary>
		/// Picks the processing-title format for the operation code and fills {0} with
		/// worksheetName. For code 3 and worksheet "Sheet1", the result is the refresh format with
		/// Sheet1 substituted.
		/// </summary>
		public static string GetTextResourceStatusFormTitleProcessingInsertTextFormat(int command, string worksheetName)
		{
			// Empty default: an unknown code formats an empty pattern, so the method returns an
			// empty string and ignores worksheetName.
			string format = string.Empty;

			switch (command)
			{
				case 2:
					format = StatusFormTitleProcessingUpdateTextFormat;
					break;

				case 0:
					format = StatusFormTitleProcessingInsertTextFormat;
					break;

				case 1:
					format = StatusFormTitleProcessingDeleteTextFormat;
					break;

				case 3:
					format = StatusFormTitleProcessingRefreshTextFormat;
					break;

				case 4:
					format = StatusFormTitleProcessingRetrieveTextFormat;
					break;

				case 5:
					format = StatusFormTitleProcessingRevertTextFormat;
					break;
			}

			// string.Format throws ArgumentNullException when GetString returned null for a
			// missing key. It throws FormatException if the text references an index above {0}. A
			// null worksheetName is formatted as empty.
			return string.Format(format, worksheetName);
		}

		/// <summary>
		/// Builds a failure message by prefixing errorMessage with the text for the operation code.
		/// Unlike the status-title switch, code 4 maps to the Create entry rather than Retrieve.
		/// </summary>
		public static string GetServerErrorMessage(int command, string errorMessage)
		{
            // Empty default: for an unknown code the result is errorMessage alone. For example,
            // code 1 with "timeout" gives DeleteOperationFailedString followed immediately by
            // "timeout".
            string serverMessage = string.Empty;

			switch (command)
			{
				case 3:
					serverMessage = RefreshOperationFailedString;
					break;


				case 4:
					serverMessage = CreateOperationFailedString;
					break;

				case 2:
					serverMessage = UpdateOperationFailedString;
					break;

				case 0:
					serverMessage = InsertOperationFailedString;
					break;

				case 1:
					serverMessage = DeleteOperationFailedString;
					break;

				case 5:
					serverMessage = RevertOperationFailedString;
					break;
			}

			// String concatenation treats null as empty on both sides, so a null errorMessage or a
			// missing resource does not throw here. If both are null the result is the empty
			// string.
			return serverMessage + errorMessage;
		}

		/// <summary>
		/// Renders up to three row numbers through the matching format entry. Longer lists still
		/// show only their first three values.
		/// </summary>
		public static string GetAddressDisplayString(List<int> rowIndexList)
		{
			// A null or empty list returns an empty string rather than formatting with no
			// arguments.
			if (rowIndexList == null || rowIndexList.Count == 0)
			{
				return string.Empty;
			}

			if (rowIndexList.Count == 1)
			{
				// For a list holding 7, the One format receives 7 as {0}. Integers are formatted
				// with the current culture.
				return string.Format(OneAddressDisplayFormat, rowIndexList[0]);
			}
			
            if (rowIndexList.Count == 2)
			{
				return string.Format(TwoAddressDisplayFormat, rowIndexList[0], rowIndexList[1]);
			}
			
            if (rowIndexList.Count == 3)
			{
				return string.Format(ThreeAddressDisplayFormat, rowIndexList[0], rowIndexList[1], rowIndexList[2]);
			}

			// Four or more rows: only indexes 0 to 2 are passed. For [5, 9, 12, 20] the format
			// receives 5, 9 and 12, and neither the fourth value nor the total count reaches it.
			return string.Format(MoreThanThreeAddressDisplayFormat, rowIndexList[0], rowIndexList[1], rowIndexList[2]);
		}
		#endregion Methods

        #region Properties


		/// <summary>
		/// Returns the cached ResourceManager instance.
		/// </summary>
		internal static ResourceManager ResourceManager
		{
			// Creates the manager on first use from resourceName and this class's assembly, then
			// returns that same instance on every later call. Every string property reaches its
			// text through here.
			get
			{
				if ((resources == null))
				{
					// ResourceManager looks for the base name in this assembly's manifest and in
					// satellite assemblies for other cultures. If no usable resource set exists,
					// the failure surfaces as MissingManifestResourceException at the first
					// GetString call, not at construction.
					resources = new ResourceManager(resourceName, typeof(TextResource).Assembly);
				}
				return resources;
			}
		}

		#endregion Properties

        #region Constructors

		/// <summary>
		/// Public parameterless constructor with an empty body. Every other member is static, so an
		/// instance carries no state.
		/// </summary>
		public TextResource()
		{
		}

		#endregion Constructors

        /// <summary>
        /// Base name of the embedded resources. As a static field initializer, it is assigned
        /// before any static member runs, even though it is declared after ResourceManager. It is
        /// read only when the cached manager is first built, so assigning it later does not change
        /// lookups.
        /// </summary>
        public static string resourceName = "SelneVio.Resources";
    }
}
#endregion NameSpace
