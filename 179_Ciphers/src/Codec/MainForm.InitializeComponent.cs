/*
 * Builds the whole control tree of MainForm in one pass. It creates the buttons, tab pages, group
 * boxes, list views, combo boxes, text boxes and column headers, and hands the containers to
 * suspend calls before any child is configured. It then gives each control its anchor, location,
 * size, tab index and strings, nests children into their parents and attaches event handlers.
 * Finally it calls ResumeLayout from the tab control inward and the form last. Controls are split
 * between fields of the form itself and fields reached through this.converter, so both owners are
 * filled here. Up to the timeoutGroup caption, settings go through static helper methods that take
 * the control, the value and two extra arguments; from there on, the same kinds of settings are
 * assigned directly to WinForms properties.
 */
using System;

namespace Codec
{
	internal partial class MainForm : System.Windows.Forms.Form, IBatchWriter
	{
		/// <summary>
		/// Must run before the form is shown and after this.converter has been assigned. Many
		/// controls are stored on that object, so a null converter makes the first such assignment
		/// throw NullReferenceException before any control is placed. No strings are written as
		/// literals here; every name, caption, column title and font name is the return value of a
		/// decode call.
		/// </summary>
		private void InitializeLayout()
		{
			// All controls are created before any is configured because later blocks
			// cross-reference them. Each group box adds children that must already exist, the
			// column arrays reference the header objects, and the form block points AcceptButton
			// and CancelButton at two of these buttons.
			this.saveButton = new System.Windows.Forms.Button();
			// Fields written as this.converter.X belong to the converter object, not to the form.
			// The rest of the method treats both kinds the same way, so moving a control between
			// owners only changes which field the later lines reference.
			this.converter.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.applyButton = new System.Windows.Forms.Button();
			this.converter.publicKeyButton = new System.Windows.Forms.Button();
			// The file dialog is a component rather than a control. It is never added to a
			// Controls collection and takes no layout or position settings in this method.
			this.converter.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.mainTabs = new System.Windows.Forms.TabControl();
			this.advancedTab = new System.Windows.Forms.TabPage();
			this.resultsGroup = new System.Windows.Forms.GroupBox();
			this.statusLabel = new System.Windows.Forms.Label();
			this.testButton = new System.Windows.Forms.Button();
			this.converter.listGroup = new System.Windows.Forms.GroupBox();
			this.converter.entryList = new System.Windows.Forms.ListView();
			// Column headers are not controls and have no parent yet. They are attached to their
			// list views later through the column collections, where the array order decides the
			// left-to-right column order.
			this.hostColumn = new System.Windows.Forms.ColumnHeader();
			this.nameColumn2 = new System.Windows.Forms.ColumnHeader();
			this.dateColumn = new System.Windows.Forms.ColumnHeader();
			this.converter.selectorGroup = new System.Windows.Forms.GroupBox();
			this.converter.targetCombo = new System.Windows.Forms.ComboBox();
			this.generalTab = new System.Windows.Forms.TabPage();
			this.connectionGroup = new System.Windows.Forms.GroupBox();
			this.converter.connectionList = new System.Windows.Forms.ListView();
			this.converter.connectionNameColumn = new System.Windows.Forms.ColumnHeader();
			this.nameColumn = new System.Windows.Forms.ColumnHeader();
			this.converter.connectionDateColumn = new System.Windows.Forms.ColumnHeader();
			this.converter.profileGroup = new System.Windows.Forms.GroupBox();
			this.profileCombo = new System.Windows.Forms.ComboBox();
			this.converter.certificatesTab = new System.Windows.Forms.TabPage();
			this.converter.certificateGroup = new System.Windows.Forms.GroupBox();
			this.certificateList = new System.Windows.Forms.ListView();
			this.dateColumn2 = new System.Windows.Forms.ColumnHeader();
			this.converter.certificateNameColumn = new System.Windows.Forms.ColumnHeader();
			this.converter.certificateDateColumn = new System.Windows.Forms.ColumnHeader();
			this.converter.certificateFileGroup = new System.Windows.Forms.GroupBox();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.converter.certificatePathBox = new System.Windows.Forms.TextBox();
			this.converter.certificatePasswordBox = new System.Windows.Forms.TextBox();
			this.addButton = new System.Windows.Forms.Button();
			this.converter.certificateFileLabel = new System.Windows.Forms.Label();
			this.deleteButton = new System.Windows.Forms.Button();
			this.detailTab = new System.Windows.Forms.TabPage();
			this.proxyGroup = new System.Windows.Forms.GroupBox();
			this.pathLabel = new System.Windows.Forms.Label();
			this.converter.keyPasswordBox = new System.Windows.Forms.TextBox();
			this.converter.keyFileLabel = new System.Windows.Forms.Label();
			this.convertButton = new System.Windows.Forms.Button();
			this.descriptionBox = new System.Windows.Forms.TextBox();
			this.openButton = new System.Windows.Forms.Button();
			this.optionsGroup = new System.Windows.Forms.GroupBox();
			this.converter.keyTextBox = new System.Windows.Forms.TextBox();
			this.logTab = new System.Windows.Forms.TabPage();
			this.converter.exportGroup = new System.Windows.Forms.GroupBox();
			this.converter.exportFileLabel = new System.Windows.Forms.Label();
			this.converter.exportPasswordBox = new System.Windows.Forms.TextBox();
			this.converter.exportPathLabel = new System.Windows.Forms.Label();
			this.importButton = new System.Windows.Forms.Button();
			this.dateBox = new System.Windows.Forms.TextBox();
			this.exportButton = new System.Windows.Forms.Button();
			this.timeoutGroup = new System.Windows.Forms.GroupBox();
			this.linkBox = new System.Windows.Forms.TextBox();
			this.summaryTab = new System.Windows.Forms.TabPage();
			this.retryGroup = new System.Windows.Forms.GroupBox();
			this.converter.summaryBox = new System.Windows.Forms.TextBox();
			this.loginGroup = new System.Windows.Forms.GroupBox();
			this.converter.generateButton = new System.Windows.Forms.Button();
			this.converter.loginPathBox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.converter.sourceTab = new System.Windows.Forms.TabPage();
			this.optionsGroup2 = new System.Windows.Forms.GroupBox();
			this.contentBox = new System.Windows.Forms.TextBox();
			this.converter.sourceGroup = new System.Windows.Forms.GroupBox();
			this.browseButton2 = new System.Windows.Forms.Button();
			this.fileNameBox = new System.Windows.Forms.TextBox();
			this.converter.sourceBrowseButton = new System.Windows.Forms.Button();
			// Each container is passed here before its children are configured: the tab control,
			// the tab pages and the group boxes, each with two extra integers. The ResumeLayout
			// calls at the end walk the containers in the same order, starting with mainTabs.
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.mainTabs, 25, 57);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.advancedTab, 809, 777);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.resultsGroup, 356, 324);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.listGroup, 320, 352);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.selectorGroup, 606, 638);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.generalTab, 825, 793);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.connectionGroup, 721, 753);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.profileGroup, 949, 917);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.certificatesTab, 907, 939);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.certificateGroup, 150, 182);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 2, 34);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.detailTab, 187, 155);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.proxyGroup, 525, 557);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.optionsGroup, 624, 592);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.logTab, 375, 343);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.exportGroup, 152, 184);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.timeoutGroup, 562, 530);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.summaryTab, 27, 59);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.retryGroup, 871, 839);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.loginGroup, 165, 133);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.converter.sourceTab, 766, 734);
			DelegateHelper.SuspendUpdate<System.Windows.Forms.Control>(this.optionsGroup2, 992, 960);
			// The form itself goes through a separate suspend helper after its containers. It is
			// the last to be resumed (ResumeLayout(false) on this), so the form's own layout is
			// finished only after every child container has been resumed.
			ListViewFlagSetter.Suspend<System.Windows.Forms.Control>(this, 462, 429);
			// saveButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.saveButton, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right, 'ŧ', 256);
			// DialogResult.Cancel goes with this button. The form block later assigns this same
			// button to CancelButton, so pressing Escape is routed to it as well as clicking it.
			CompositeHandler.SetDialogResult<System.Windows.Forms.Button>(this.saveButton, System.Windows.Forms.DialogResult.Cancel, 208, 'û');
			// Placement example: x 525 plus width 75 ends at 600, the same right edge as mainTabs
			// (12 + 588). y 334 plus height 23 ends at 357, leaving 12 pixels to the client height
			// of 369.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.saveButton, new System.Drawing.Point(525, 334), 244, '©');
			// Two string values pass through SetValue for this button. In the directly assigned
			// blocks further down, Name is set in this position and Text comes last, and the
			// second SetValue call sits in that last position here.
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.saveButton, NumberHelper.Decode(4, 0, 1108394896), 686, 704);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.saveButton, new System.Drawing.Size(75, 23), 611, 595);
			// The integer 6 is passed in the slot where the direct blocks below assign TabIndex.
			// Tab order among the form's bottom buttons therefore follows these values.
			Block96.SetIndex<System.Windows.Forms.Control>(this.saveButton, 6, '\u0383', 971);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.saveButton, NodeWriter.DecryptString(typeof(AccessRuleProvider), 6, 2032561054, '\u008B'), 873, 774);
			// okButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.okButton, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right, 'Ȣ', 581);
			// DialogResult.OK goes with okButton, and the form block makes it the AcceptButton.
			// Pressing Enter in the dialog and clicking this button therefore lead to the same OK
			// result.
			CompositeHandler.SetDialogResult<System.Windows.Forms.Button>(this.converter.okButton, System.Windows.Forms.DialogResult.OK, 731, '˰');
			// Spacing example: 444 + 75 = 519, which leaves a 6-pixel gap before saveButton at x
			// 525. The two buttons form a right-aligned pair on the bottom row.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.okButton, new System.Drawing.Point(444, 334), 121, '$');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.okButton, CollectionVisitor.DecodeString(1539191463, 11, 8, '¼'), 131, 237);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.okButton, new System.Drawing.Size(75, 23), 29, 45);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.okButton, 5, 'ɂ', 522);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.okButton, NumberHelper.Decode(8, 1, 1108394901), 1002, 901);
			// The same false flag is passed to StyleHelper.SetStyleFlag for cancelButton further
			// on. Keep the two calls alike if the look of the bottom buttons is changed.
			StyleHelper.SetStyleFlag<System.Windows.Forms.Control>(this.converter.okButton, false, 551, 547);
			// cancelButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.cancelButton, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right, 'Ǝ', 489);
			// x 12 lines this button up with the left edge of mainTabs. It is the first of the
			// left-hand group on the bottom row, which continues with applyButton and
			// publicKeyButton.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.cancelButton, new System.Drawing.Point(12, 334), 371, 'Į');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.cancelButton, StringResolver.Decode(0, typeof(Block16), 2007796423, null), 631, 537);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.cancelButton, new System.Drawing.Size(75, 23), 919, 935);
			Block96.SetIndex<System.Windows.Forms.Control>(this.cancelButton, 6, 'ȱ', 633);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.cancelButton, StringResolver.Decode(7, typeof(Block32), 2007796444, null), 432, 479);
			// Clicking this button runs ResetView. Unlike saveButton and okButton, it gets no
			// DialogResult, so a click only runs the handler and does not end a modal dialog by
			// itself.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.cancelButton, new System.EventHandler(this.ResetView), 290, 'Ę');
			StyleHelper.SetStyleFlag<System.Windows.Forms.Control>(this.cancelButton, false, 56, 60);
			// applyButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.applyButton, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right, 'Ś', 317);
			// Layout example: x 93 = 12 + 75 + 6, directly after cancelButton with a 6-pixel gap.
			// This button is wider, 125 pixels, so it ends at 218.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.applyButton, new System.Drawing.Point(93, 334), 1021, 'Π');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.applyButton, StringResolver.Decode(5, typeof(NameValuePair), 2007796438, null), 30, 112);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.applyButton, new System.Drawing.Size(125, 23), 345, 361);
			Block96.SetIndex<System.Windows.Forms.Control>(this.applyButton, 6, 'x', 48);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.applyButton, StringResolver.Decode(8, typeof(PathHelper.ResourceLabelA), 2007796448, null), 17, 126);
			// Clicking this button runs HandleCertificateClick. No other control in this method
			// uses that handler.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.applyButton, new System.EventHandler(this.HandleCertificateClick), 8, '2');
			// publicKeyButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.publicKeyButton, System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right, '\u0085', 226);
			// Layout example: x 224 = 218 + 6, continuing the 6-pixel spacing after applyButton.
			// Width 100 ends the left-hand button group at 324.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.publicKeyButton, new System.Drawing.Point(224, 334), 627, 'Ȯ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.publicKeyButton, AssemblyLoader.DecodeSecondary(' ', 695922845, 6, 8), 328, 294);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.publicKeyButton, new System.Drawing.Size(100, 23), 113, 65);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.publicKeyButton, 6, 'Ġ', 360);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.publicKeyButton, BlockTransformer.DecodeString(208576564, null, 17, 6), 556, 579);
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.converter.publicKeyButton, new System.EventHandler(this.HandlePublicKeyClick), 782, '̴');
			// False is passed to SetVisible, so this button starts hidden. Its position, caption
			// and HandlePublicKeyClick handler are still set above, so showing it later needs no
			// further setup.
			ServiceStatusMonitor.SetVisible<System.Windows.Forms.Control>(this.converter.publicKeyButton, false, 'ē', 346);
			// mainTabs
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.mainTabs, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ζ', 977);
			// The seven pages are added to mainTabs in this order: general, advanced,
			// certificates, detail, log, summary, source. The index 0 passed to SetSelectedIndex
			// below refers to a position in this sequence.
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, 'ι', 985).Add(this.generalTab);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, '̤', 836).Add(this.advancedTab);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, 'ʐ', 752).Add(this.converter.certificatesTab);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, '^', 62).Add(this.detailTab);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, 'Į', 334).Add(this.logTab);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, 'Ǒ', 433).Add(this.summaryTab);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.mainTabs, 'ɝ', 573).Add(this.converter.sourceTab);
			// Geometry: (12,12) with size 588x316 puts the right edge at 600 and the bottom at
			// 328. That leaves a 6-pixel strip above the button row at y 334 and 12-pixel margins
			// to the client size of 612x369.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.mainTabs, new System.Drawing.Point(12, 12), 406, 'ǋ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.mainTabs, NodeWriter.DecryptString(typeof(ListInserter), 5, 2032560937, 'L'), 218, 180);
			// Index 0 selects the first page added above, generalTab, when the form opens.
			MelmeTro.core.ConfigSetting.SetSelectedIndex<System.Windows.Forms.TabControl>(this.mainTabs, 0, 188, 152);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.mainTabs, new System.Drawing.Size(588, 316), 245, 197);
			Block96.SetIndex<System.Windows.Forms.Control>(this.mainTabs, 7, 'ȏ', 583);
			// UpdateTabState is attached through a selection-specific helper rather than the
			// generic handler helper used for buttons, so it reacts to page changes of the tab
			// control rather than to clicks.
			GraphicsPainter.AttachSelectionHandler<System.Windows.Forms.TabControl, System.EventHandler>(this.mainTabs, new System.EventHandler(this.UpdateTabState), 706, 727);
			// generalTab
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.generalTab, 'ω', 937).Add(this.connectionGroup);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.generalTab, 'Ŗ', 310).Add(this.converter.profileGroup);
			// Every tab page gets location (4,22) and size 580x290. 4 + 580 + 4 = 588 and 22 + 290
			// + 4 = 316, which are the width and height given to mainTabs.
			ScaleFactor.SetTabLocation<System.Windows.Forms.TabPage>(this.generalTab, new System.Drawing.Point(4, 22), 'ʎ', 'ʨ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.generalTab, ConstantLookup.Decode(0, 824807839, 24), 610, 524);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.generalTab, new System.Drawing.Size(580, 290), 409, 425);
			// The tab index of this page is 0, matching its position as the first page added to
			// mainTabs.
			RegexPattern.SetTabIndex<System.Windows.Forms.TabPage>(this.generalTab, 0, 515, 598);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.generalTab, ConstantLookup.Decode(6, 824807836, 16), 664, 759);
			// connectionGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.connectionGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '̟', 888);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.connectionGroup, '\u0383', 995).Add(this.converter.connectionList);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.connectionGroup, new System.Drawing.Point(3, 55), 601, 'Ȅ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.connectionGroup, ErrorFormatter.Decode(6, 1143084911, null, 3), 14, 96);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.connectionGroup, new System.Drawing.Size(574, 232), 594, 610);
			Block96.SetIndex<System.Windows.Forms.Control>(this.connectionGroup, 1, 'ύ', 901);
			// False is passed to ConfigureGroupBox for every group box in this method. The direct
			// blocks further down set TabStop = false at the same step, so Tab moves into a
			// group's children rather than stopping on the group frame.
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.connectionGroup, false, 1019, 992);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.connectionGroup, ErrorFormatter.Decode(10, 1143084880, null, 7), 983, 952);
			// connectionList
			ListViewHelper.SetAllowColumnReorder<System.Windows.Forms.ListView>(this.converter.connectionList, true, 'Ǵ', 394);
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.connectionList, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ƪ', 461);
			// The array order fixes the columns from left to right: connectionNameColumn,
			// nameColumn, connectionDateColumn. Any code that reads subitems by index depends on
			// this order.
			ListViewHelper.GetColumns<System.Windows.Forms.ListView>(this.converter.connectionList, 604, 619).AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.converter.connectionNameColumn,
				this.nameColumn,
				this.converter.connectionDateColumn});
			// Inner margin example: (6,19) with size 562x207 ends at x 568 and y 226. That leaves
			// 6 pixels to the 574-pixel group width and 6 pixels to its 232-pixel height.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.connectionList, new System.Drawing.Point(6, 19), 430, 'ǳ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.connectionList, MelmeTro.core.ConfigSetting.ResolveString(2, 233230429, typeof(MelmeTro.core.j2cs.JavaHashtable<,>)), 743, 649);
			// The same three flags are set on each list view: false for SetListOption, false for
			// SetHideSelection and true for SetListFlag. Changing them on one list alone makes the
			// lists behave differently.
			RecordStore.SetListOption<System.Windows.Forms.ListView>(this.converter.connectionList, false, 264, 'Ž');
			ListViewHelper2.SetHideSelection<System.Windows.Forms.ListView>(this.converter.connectionList, false, 765, 'ˋ');
			ListViewFlagSetter.SetListFlag<System.Windows.Forms.ListView>(this.converter.connectionList, true, 22, 115);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.connectionList, new System.Drawing.Size(562, 207), 318, 270);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.connectionList, 0, 'ŉ', 257);
			// View.Details is the ListView mode that shows column headers and subitems. Without it
			// the three columns added above would not be displayed.
			AssemblyLoader.SetListViewMode<System.Windows.Forms.ListView>(this.converter.connectionList, System.Windows.Forms.View.Details, 'ϐ', 'Κ');
			// OnListSelectionChanged is shared by connectionList, entryList and certificateList.
			// Any behavior that differs between the lists has to be based on the sender argument.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.converter.connectionList, new System.EventHandler(this.OnListSelectionChanged), 6, '<');
			// connectionNameColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.converter.connectionNameColumn, ConstantLookup.Decode(4, 824807855, 20), 465, 'ƛ');
			// Width 204 here, 204 for nameColumn and 150 for the date column add up to 558, which
			// fits inside the 562-pixel list.
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.converter.connectionNameColumn, 204, 126, 48);
			// nameColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.nameColumn, NodeWriter.DecryptString(typeof(ControlBinding), 3, 2032560938, '\u0001'), 1015, 'ν');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.nameColumn, 204, 299, 357);
			// connectionDateColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.converter.connectionDateColumn, MelmeTro.core.ConfigSetting.ResolveString(8, 233230378, typeof(ConfigSettingReader)), 103, '-');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.converter.connectionDateColumn, 150, 648, 710);
			// profileGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.profileGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '͓', 820);
			// profileCombo is the only child of this group. It sits at (6,19), is 562 wide and
			// ends at 568, 6 pixels from the group's right edge.
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.profileGroup, 'ϡ', 897).Add(this.profileCombo);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.profileGroup, new System.Drawing.Point(3, 3), 78, '\u0013');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.profileGroup, AssemblyLoader.DecodeSecondary('ê', 695922834, 4, 2), 878, 768);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.profileGroup, new System.Drawing.Size(574, 46), 803, 787);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.profileGroup, 0, 'ȿ', 631);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.converter.profileGroup, false, 1008, 1003);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.profileGroup, ErrorFormatter.Decode(2, 1143084888, null, 0), 1006, 897);
			// profileCombo
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.profileCombo, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ø', 159);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.profileCombo, new System.Drawing.Point(6, 19), 486, 'ƻ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.profileCombo, ErrorFormatter.Decode(9, 1143084865, null, 1), 693, 731);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.profileCombo, new System.Drawing.Size(562, 21), 377, 329);
			Block96.SetIndex<System.Windows.Forms.Control>(this.profileCombo, 0, '˒', 666);
			// DropDownList is passed as the combo style, which limits the box to choosing one of
			// its items; typing free text is not possible.
			CipherEncryptor2.SetComboBoxStyle<System.Windows.Forms.ComboBox>(this.profileCombo, System.Windows.Forms.ComboBoxStyle.DropDownList, 747, 725);
			// HandleSourceChanged is attached through the combo selection helper, so it runs when
			// the chosen profile changes rather than on clicks.
			Block11.AttachSelectionHandler<System.EventHandler, System.Windows.Forms.ComboBox>(this.profileCombo, new System.EventHandler(this.HandleSourceChanged), 952, 997);
			// advancedTab
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.advancedTab, '̎', 878).Add(this.resultsGroup);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.advancedTab, '̟', 895).Add(this.converter.listGroup);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.advancedTab, 'ϡ', 897).Add(this.converter.selectorGroup);
			// Same page geometry as the other tabs: (4,22) and 580x290.
			ScaleFactor.SetTabLocation<System.Windows.Forms.TabPage>(this.advancedTab, new System.Drawing.Point(4, 22), 'ϟ', 'Ϲ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.advancedTab, NumberHelper.Decode(15, 0, 1108394963), 863, 817);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.advancedTab, new System.Drawing.Size(580, 290), 60, 12);
			RegexPattern.SetTabIndex<System.Windows.Forms.TabPage>(this.advancedTab, 1, 332, 281);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.advancedTab, NumberHelper.Decode(15, 8, 1108394972), 775, 872);
			// resultsGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.resultsGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, 'Ǯ', 393);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.resultsGroup, 'Ό', 1004).Add(this.statusLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.resultsGroup, 'ƛ', 507).Add(this.testButton);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.resultsGroup, new System.Drawing.Point(329, 3), 62, 'c');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.resultsGroup, MelmeTro.core.ConfigSetting.ResolveString(6, 233230390, typeof(ParserState)), 700, 722);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.resultsGroup, new System.Drawing.Size(248, 46), 877, 861);
			Block96.SetIndex<System.Windows.Forms.Control>(this.resultsGroup, 1, 'υ', 909);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.resultsGroup, false, 905, 914);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.resultsGroup, MelmeTro.core.ConfigSetting.ResolveString(6, 233230397, typeof(SignatureWriter)), 920, 1015);
			// statusLabel
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.statusLabel, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '˩', 654);
			// statusLabel spans x 6 to 161. testButton starts at 167 (6 pixels later), is 75 wide
			// and ends at 242, 6 pixels inside the 248-pixel group.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.statusLabel, new System.Drawing.Point(6, 22), 381, 'Ġ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.statusLabel, MelmeTro.core.ConfigSetting.ResolveString(1, 233230341, typeof(WideKeyEncryptor)), 390, 488);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.statusLabel, new System.Drawing.Size(155, 18), 693, 645);
			Block96.SetIndex<System.Windows.Forms.Control>(this.statusLabel, 0, 'U', 29);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.statusLabel, MelmeTro.core.ConfigSetting.ResolveString(7, 233230344, typeof(PathHelper.ResourceLabelT)), 287, 368);
			// testButton
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.testButton, new System.Drawing.Point(167, 17), 11, 'V');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.testButton, MelmeTro.core.ConfigSetting.ResolveString(8, 233230352, typeof(ResourceLabelF)), 974, 928);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.testButton, new System.Drawing.Size(75, 23), 164, 148);
			Block96.SetIndex<System.Windows.Forms.Control>(this.testButton, 1, 'ŀ', 264);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.testButton, MelmeTro.core.ConfigSetting.ResolveString(0, 233230563, typeof(BitReader)), 563, 604);
			// Clicking testButton runs HandleConfigClick. It is the only control wired to that
			// handler here.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.testButton, new System.EventHandler(this.HandleConfigClick), 530, 'Ȩ');
			// listGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.listGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '̀', 871);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.listGroup, 'Ȓ', 626).Add(this.converter.entryList);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.listGroup, new System.Drawing.Point(3, 55), 971, 'Ζ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.listGroup, AssemblyLoader.DecodeSecondary('*', 695922831, 2, 11), 145, 255);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.listGroup, new System.Drawing.Size(574, 232), 89, 105);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.listGroup, 2, 'Α', 985);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.converter.listGroup, false, 904, 915);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.listGroup, ErrorFormatter.Decode(13, 1143084881, null, 6), 722, 701);
			// entryList
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.entryList, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '\u000B', 108);
			// entryList columns from left to right are hostColumn, nameColumn2, dateColumn. Their
			// widths are 204, 204 and 150, the same as on connectionList.
			ListViewHelper.GetColumns<System.Windows.Forms.ListView>(this.converter.entryList, 103, 80).AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.hostColumn,
				this.nameColumn2,
				this.dateColumn});
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.entryList, new System.Drawing.Point(6, 19), 236, '±');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.entryList, NumberHelper.Decode(8, 2, 1108394979), 247, 153);
			// Same flag set as connectionList: SetListOption false, SetHideSelection false and
			// SetListFlag true. Keep these three calls matching across the lists.
			RecordStore.SetListOption<System.Windows.Forms.ListView>(this.converter.entryList, false, 774, 'ͳ');
			ListViewHelper2.SetHideSelection<System.Windows.Forms.ListView>(this.converter.entryList, false, 876, '͚');
			ListViewFlagSetter.SetListFlag<System.Windows.Forms.ListView>(this.converter.entryList, true, 640, 741);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.entryList, new System.Drawing.Size(562, 207), 192, 240);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.entryList, 0, '̡', 873);
			// Details mode is what makes the three columns added above visible.
			AssemblyLoader.SetListViewMode<System.Windows.Forms.ListView>(this.converter.entryList, System.Windows.Forms.View.Details, 'ĸ', 'Ų');
			// This list shares OnListSelectionChanged with the other two lists, so the handler
			// tells them apart by its sender argument.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.converter.entryList, new System.EventHandler(this.OnListSelectionChanged), 936, 'Β');
			// hostColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.hostColumn, ConstantLookup.Decode(8, 824807843, 3), 469, 'Ɵ');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.hostColumn, 204, 999, 937);
			// nameColumn2
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.nameColumn2, NodeWriter.DecryptString(typeof(AssemblyResourceReader), 5, 2032560940, '\u0008'), 368, 'ĺ');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.nameColumn2, 204, 292, 362);
			// dateColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.dateColumn, MelmeTro.core.ConfigSetting.ResolveString(6, 233230372, typeof(TimestampWriter)), 521, 'Ƀ');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.dateColumn, 150, 215, 153);
			// selectorGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.selectorGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'Š', 263);
			// targetCombo is 308 wide, which is the 320-pixel group width minus 6 pixels of margin
			// on each side.
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.selectorGroup, '\u0378', 792).Add(this.converter.targetCombo);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.selectorGroup, new System.Drawing.Point(3, 3), 527, 'ɒ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.selectorGroup, ErrorFormatter.Decode(14, 1143084873, null, 2), 795, 885);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.selectorGroup, new System.Drawing.Size(320, 46), 15, 63);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.selectorGroup, 0, 'ʜ', 724);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.converter.selectorGroup, false, 727, 716);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.selectorGroup, ErrorFormatter.Decode(2, 1143084892, null, 4), 640, 751);
			// targetCombo
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.targetCombo, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'Ŀ', 344);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.targetCombo, new System.Drawing.Point(6, 19), 750, 'ʳ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.targetCombo, AssemblyLoader.DecodeString(127055025, 4, null), 276, 378);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.targetCombo, new System.Drawing.Size(308, 21), 543, 559);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.targetCombo, 0, '̿', 887);
			// HandleTargetChanged runs when the target selection changes. No combo style is passed
			// for targetCombo, so it keeps the ComboBox default DropDown style, while profileCombo
			// is set to DropDownList.
			Block11.AttachSelectionHandler<System.EventHandler, System.Windows.Forms.ComboBox>(this.converter.targetCombo, new System.EventHandler(this.HandleTargetChanged), 565, 616);
			// certificatesTab
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificatesTab, 'Ϋ', 971).Add(this.converter.certificateGroup);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificatesTab, 'Q', 49).Add(this.converter.certificateFileGroup);
			ScaleFactor.SetTabLocation<System.Windows.Forms.TabPage>(this.converter.certificatesTab, new System.Drawing.Point(4, 22), 'Ô', 'ò');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificatesTab, BlockTransformer.DecodeString(208576554, null, 15, 4), 901, 1003);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.certificatesTab, new System.Drawing.Size(580, 290), 681, 665);
			// Tab index 2 matches this page's third position among the pages added to mainTabs.
			RegexPattern.SetTabIndex<System.Windows.Forms.TabPage>(this.converter.certificatesTab, 2, 145, 196);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificatesTab, AssemblyLoader.DecodeString(127055033, 7, null), 289, 334);
			// certificateGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.certificateGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '̑', 886);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateGroup, '\u009A', 250).Add(this.certificateList);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.certificateGroup, new System.Drawing.Point(3, 83), 651, '˖');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificateGroup, ConstantLookup.Decode(8, 824807863, 1), 885, 795);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.certificateGroup, new System.Drawing.Size(574, 204), 78, 126);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.certificateGroup, 1, '͜', 788);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.converter.certificateGroup, false, 437, 430);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificateGroup, ErrorFormatter.Decode(5, 1143084887, null, 0), 232, 135);
			// certificateList
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.certificateList, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ɾ', 537);
			// Column order in certificateList is dateColumn2 first, then certificateNameColumn,
			// then certificateDateColumn. Widths are again 204, 204 and 150.
			ListViewHelper.GetColumns<System.Windows.Forms.ListView>(this.certificateList, 423, 400).AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.dateColumn2,
				this.converter.certificateNameColumn,
				this.converter.certificateDateColumn});
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.certificateList, new System.Drawing.Point(6, 19), 264, 'ŕ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.certificateList, AssemblyLoader.DecodeSecondary('(', 695922828, 4, 13), 428, 450);
			RecordStore.SetListOption<System.Windows.Forms.ListView>(this.certificateList, false, 16, 'e');
			ListViewHelper2.SetHideSelection<System.Windows.Forms.ListView>(this.certificateList, false, 831, '̉');
			ListViewFlagSetter.SetListFlag<System.Windows.Forms.ListView>(this.certificateList, true, 28, 121);
			// The list is 179 tall here because its group is 204 tall: 19 + 179 = 198, leaving 6
			// pixels at the bottom.
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.certificateList, new System.Drawing.Size(562, 179), 436, 388);
			Block96.SetIndex<System.Windows.Forms.Control>(this.certificateList, 0, '͈', 768);
			AssemblyLoader.SetListViewMode<System.Windows.Forms.ListView>(this.certificateList, System.Windows.Forms.View.Details, 'ό', 'Ά');
			// The third list view wired to OnListSelectionChanged.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.certificateList, new System.EventHandler(this.OnListSelectionChanged), 393, 'Ƴ');
			// dateColumn2
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.dateColumn2, ConstantLookup.Decode(0, 824807851, 29), 544, 'ɪ');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.dateColumn2, 204, 484, 426);
			// certificateNameColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.converter.certificateNameColumn, NodeWriter.DecryptString(typeof(KeyMaterial), 5, 2032560940, '?'), 563, 'ɹ');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.converter.certificateNameColumn, 204, 34, 108);
			// certificateDateColumn
			CipherTransform.SetColumnText<System.Windows.Forms.ColumnHeader, string>(this.converter.certificateDateColumn, MelmeTro.core.ConfigSetting.ResolveString(8, 233230378, typeof(MelmeTro.core.j2cs.MD2CryptoServiceProvider)), 363, 'ġ');
			ControlFormatter.SetWidth<System.Windows.Forms.ColumnHeader>(this.converter.certificateDateColumn, 150, 654, 704);
			// certificateFileGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.certificateFileGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'Ϣ', 901);
			// The file group holds two rows. The first row is certificateFileLabel,
			// certificatePathBox and addButton near y 18. The second row is passwordLabel,
			// certificatePasswordBox and deleteButton near y 47.
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 'ʯ', 719).Add(this.passwordLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 'Φ', 966).Add(this.converter.certificatePathBox);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 'Ǆ', 420).Add(this.converter.certificatePasswordBox);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 'ʵ', 725).Add(this.addButton);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 'ǥ', 389).Add(this.converter.certificateFileLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 'ʱ', 721).Add(this.deleteButton);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.certificateFileGroup, new System.Drawing.Point(3, 3), 376, 'ĥ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificateFileGroup, AssemblyLoader.DecodeSecondary('r', 695922819, 4, 11), 804, 842);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.certificateFileGroup, new System.Drawing.Size(574, 74), 638, 590);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.certificateFileGroup, 0, 'ȝ', 597);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.converter.certificateFileGroup, false, 920, 899);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificateFileGroup, ErrorFormatter.Decode(7, 1143084848, null, 6), 53, 90);
			// passwordLabel
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.passwordLabel, new System.Drawing.Point(6, 50), 960, 'Ν');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.passwordLabel, ErrorFormatter.Decode(13, 1143084851, null, 8), 814, 832);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.passwordLabel, new System.Drawing.Size(120, 13), 301, 285);
			Block96.SetIndex<System.Windows.Forms.Control>(this.passwordLabel, 3, 'ɨ', 544);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.passwordLabel, ErrorFormatter.Decode(13, 1143084838, null, 0), 687, 704);
			// certificatePathBox
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.certificatePathBox, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'Ş', 313);
			// The path box spans x 132 to 487. The buttons at x 493 start 6 pixels later and end
			// at 568, 6 pixels from the 574-pixel group edge.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.certificatePathBox, new System.Drawing.Point(132, 18), 113, ',');
			// Text boxes get a single SetValue string, in the step where the direct blocks below
			// assign Name. Labels and buttons get a second one at the end.
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificatePathBox, StringResolver.Decode(6, typeof(EncoderValue), 2007796471, null), 3, 109);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.certificatePathBox, new System.Drawing.Size(355, 20), 745, 729);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.certificatePathBox, 1, '͟', 791);
			// certificatePasswordBox
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.certificatePasswordBox, new System.Drawing.Point(132, 47), 850, '̏');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificatePasswordBox, AssemblyLoader.DecodeString(127055023, 5, null), 706, 684);
			// '*' is passed as the password character, so the typed password is shown masked with
			// asterisks.
			DialogHelper.SetPasswordChar<System.Windows.Forms.TextBox>(this.converter.certificatePasswordBox, '*', 396, 'ƒ');
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.certificatePasswordBox, new System.Drawing.Size(200, 20), 46, 30);
			// Tab index 4 on the password box, after the path box at 1 and addButton at 2. The
			// label at 3 comes between them in tab order.
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.certificatePasswordBox, 4, 'æ', 174);
			// addButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.addButton, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, 'ɰ', 535);
			// addButton is anchored top-right at (493,16) on the first row. The button below it,
			// deleteButton, uses the same x at y 45.
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.addButton, new System.Drawing.Point(493, 16), 932, 'Ϲ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.addButton, ErrorFormatter.Decode(15, 1143084823, null, 8), 176, 222);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.addButton, new System.Drawing.Size(75, 23), 190, 142);
			Block96.SetIndex<System.Windows.Forms.Control>(this.addButton, 2, 'Ġ', 360);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.addButton, ErrorFormatter.Decode(13, 1143084825, null, 3), 52, 91);
			// OnBrowseClick is shared by addButton, openButton, exportButton, browseButton and
			// sourceBrowseButton. Behavior that depends on which button was pressed has to use the
			// sender argument.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.addButton, new System.EventHandler(this.OnBrowseClick), 166, '\u009C');
			// certificateFileLabel
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.certificateFileLabel, new System.Drawing.Point(6, 21), 141, 'Ð');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificateFileLabel, AssemblyLoader.DecodeString(127055022, 1, null), 393, 487);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.certificateFileLabel, new System.Drawing.Size(120, 13), 723, 739);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.certificateFileLabel, 0, 'Ω', 993);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.certificateFileLabel, ErrorFormatter.Decode(2, 1143084811, null, 5), 100, 11);
			// deleteButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.deleteButton, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, 'ȶ', 593);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.deleteButton, new System.Drawing.Point(493, 45), 73, '\u0014');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.deleteButton, ErrorFormatter.Decode(4, 1143085050, null, 3), 372, 282);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.deleteButton, new System.Drawing.Size(75, 23), 138, 186);
			Block96.SetIndex<System.Windows.Forms.Control>(this.deleteButton, 5, 'ɛ', 531);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.deleteButton, ErrorFormatter.Decode(10, 1143085025, null, 5), 623, 512);
			// HandleGenerateClick is shared by deleteButton, convertButton, importButton,
			// generateButton and browseButton2, so one handler serves buttons on four different
			// tabs.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.deleteButton, new System.EventHandler(this.HandleGenerateClick), 724, 'ˮ');
			// detailTab
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.detailTab, 'l', 12).Add(this.proxyGroup);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.detailTab, 'Ȓ', 626).Add(this.optionsGroup);
			ScaleFactor.SetTabLocation<System.Windows.Forms.TabPage>(this.detailTab, new System.Drawing.Point(4, 22), 'Ă', 'Ĥ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.detailTab, StringResolver.Decode(4, typeof(DialogHelper), 2007796466, null), 812, 834);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.detailTab, new System.Drawing.Size(580, 290), 834, 882);
			RegexPattern.SetTabIndex<System.Windows.Forms.TabPage>(this.detailTab, 3, 781, 856);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.detailTab, StringResolver.Decode(3, typeof(ResourceLabelK), 2007796360, null), 150, 249);
			// proxyGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.proxyGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ɒ', 565);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.proxyGroup, 'Ũ', 264).Add(this.pathLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.proxyGroup, '̏', 879).Add(this.converter.keyPasswordBox);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.proxyGroup, '\u0014', 116).Add(this.converter.keyFileLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.proxyGroup, 'ʗ', 759).Add(this.convertButton);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.proxyGroup, 'Ĩ', 328).Add(this.descriptionBox);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.proxyGroup, 'Ć', 358).Add(this.openButton);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.proxyGroup, new System.Drawing.Point(3, 3), 490, 'Ʒ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.proxyGroup, BlockTransformer.DecodeString(208576533, null, 22, 0), 873, 775);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.proxyGroup, new System.Drawing.Size(574, 74), 918, 934);
			Block96.SetIndex<System.Windows.Forms.Control>(this.proxyGroup, 0, 'Ű', 312);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.proxyGroup, false, 405, 398);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.proxyGroup, BlockTransformer.DecodeString(208576534, null, 19, 6), 524, 611);
			// pathLabel
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.pathLabel, new System.Drawing.Point(6, 50), 1023, '\u03A2');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.pathLabel, BlockTransformer.DecodeString(208576513, null, 17, 4), 842, 804);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.pathLabel, new System.Drawing.Size(120, 13), 643, 691);
			Block96.SetIndex<System.Windows.Forms.Control>(this.pathLabel, 3, '̶', 894);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.pathLabel, ErrorFormatter.Decode(7, 1143084837, null, 3), 1002, 901);
			// keyPasswordBox
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.keyPasswordBox, new System.Drawing.Point(132, 47), 791, '͊');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.keyPasswordBox, AssemblyLoader.DecodeSecondary('p', 695922818, 0, 11), 316, 338);
			// The key password box is masked with '*' in the same way as certificatePasswordBox.
			DialogHelper.SetPasswordChar<System.Windows.Forms.TextBox>(this.converter.keyPasswordBox, '*', 570, 'Ȥ');
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.keyPasswordBox, new System.Drawing.Size(200, 20), 20, 36);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.keyPasswordBox, 4, 'ƾ', 502);
			// keyFileLabel
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.keyFileLabel, new System.Drawing.Point(6, 21), 676, '˹');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.keyFileLabel, AssemblyLoader.DecodeSecondary('\u0098', 695922873, 0, 0), 153, 247);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.keyFileLabel, new System.Drawing.Size(120, 13), 156, 172);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.keyFileLabel, 0, 'ʞ', 726);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.keyFileLabel, BlockTransformer.DecodeString(208576519, null, 6, 7), 125, 18);
			// convertButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.convertButton, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, 'ɳ', 532);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.convertButton, new System.Drawing.Point(493, 45), 366, 'ĳ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.convertButton, BlockTransformer.DecodeString(208576764, null, 0, 3), 12, 98);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.convertButton, new System.Drawing.Size(75, 23), 347, 363);
			Block96.SetIndex<System.Windows.Forms.Control>(this.convertButton, 5, 'Ɓ', 457);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.convertButton, ErrorFormatter.Decode(3, 1143085036, null, 8), 73, 38);
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.convertButton, new System.EventHandler(this.HandleGenerateClick), 562, 'Ȉ');
			// descriptionBox
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.descriptionBox, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'Γ', 1012);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.descriptionBox, new System.Drawing.Point(132, 18), 285, 'ŀ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.descriptionBox, BlockTransformer.DecodeString(208576744, null, 20, 8), 285, 371);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.descriptionBox, new System.Drawing.Size(355, 20), 987, 1003);
			Block96.SetIndex<System.Windows.Forms.Control>(this.descriptionBox, 1, 'ɠ', 552);
			// openButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.openButton, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, 'ʤ', 707);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.openButton, new System.Drawing.Point(493, 16), 76, '\u0011');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.openButton, BlockTransformer.DecodeString(208576751, null, 15, 0), 303, 321);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.openButton, new System.Drawing.Size(75, 23), 324, 372);
			Block96.SetIndex<System.Windows.Forms.Control>(this.openButton, 2, '͊', 770);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.openButton, ErrorFormatter.Decode(1, 1143084829, null, 7), 163, 204);
			// openButton sits in the first-row slot (493,16) and shares OnBrowseClick with
			// addButton in the same position on the certificates tab.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.openButton, new System.EventHandler(this.OnBrowseClick), 934, 'Μ');
			// optionsGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.optionsGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '˯', 648);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.optionsGroup, '\u0088', 232).Add(this.converter.keyTextBox);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.optionsGroup, new System.Drawing.Point(3, 83), 959, 'Ϣ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.optionsGroup, NumberHelper.Decode(9, 5, 1108394991), 421, 459);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.optionsGroup, new System.Drawing.Size(574, 204), 908, 956);
			Block96.SetIndex<System.Windows.Forms.Control>(this.optionsGroup, 1, '[', 19);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.optionsGroup, false, 417, 442);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.optionsGroup, NumberHelper.Decode(12, 7, 1108394984), 721, 702);
			// keyTextBox
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.keyTextBox, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'Ȯ', 585);
			// This block takes the same steps in the same order as the linkBox block below
			// (anchor, font, location, multiline, name string, scroll bars, size, index). The
			// helper calls here therefore line up one-to-one with those direct assignments.
			CipherEncryptor.SetFont<System.Drawing.Font, System.Windows.Forms.Control>(this.converter.keyTextBox, new System.Drawing.Font(NodeWriter.DecryptString(typeof(DerDecoder), 2, 2032560959, '\u0011'), 8.25f), 573, 594);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.keyTextBox, new System.Drawing.Point(6, 19), 502, 'ƫ');
			// Multiline is switched on so the box can show text over many lines in its 179-pixel
			// height. The scroll-bar setting that follows applies to the multiline box.
			ControlBinding.SetMultiline<System.Windows.Forms.TextBoxBase>(this.converter.keyTextBox, true, 1007, 912);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.keyTextBox, NumberHelper.Decode(12, 6, 1108395003), 507, 405);
			// ScrollBars.Both is passed, so scroll bars can appear when the text is longer than
			// the 562x179 area.
			CipherEncryptor3.SetTextBoxScrollBars<System.Windows.Forms.TextBox>(this.converter.keyTextBox, System.Windows.Forms.ScrollBars.Both, 502, 450);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.keyTextBox, new System.Drawing.Size(562, 179), 937, 921);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.keyTextBox, 0, '¶', 254);
			// logTab
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.logTab, 'ˎ', 686).Add(this.converter.exportGroup);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.logTab, 'Ǝ', 494).Add(this.timeoutGroup);
			ScaleFactor.SetTabLocation<System.Windows.Forms.TabPage>(this.logTab, new System.Drawing.Point(4, 22), 'ˢ', '˄');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.logTab, NodeWriter.DecryptString(typeof(ResourceLabelR), 3, 2032560944, '\u0013'), 36, 74);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.logTab, new System.Drawing.Size(580, 290), 874, 858);
			RegexPattern.SetTabIndex<System.Windows.Forms.TabPage>(this.logTab, 3, 42, 127);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.logTab, NodeWriter.DecryptString(typeof(StyleHelper), 8, 2032560960, '\u0084'), 352, 271);
			// exportGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.converter.exportGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ί', 968);
			// exportGroup follows the two-row pattern. The first row is exportPathLabel, dateBox
			// and exportButton; the second row is exportFileLabel, exportPasswordBox and
			// importButton.
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.exportGroup, '͉', 809).Add(this.converter.exportFileLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.exportGroup, '˔', 692).Add(this.converter.exportPasswordBox);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.exportGroup, 'ς', 930).Add(this.converter.exportPathLabel);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.exportGroup, 'Å', 165).Add(this.importButton);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.exportGroup, 'ů', 271).Add(this.dateBox);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.converter.exportGroup, 'Φ', 966).Add(this.exportButton);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.exportGroup, new System.Drawing.Point(3, 3), 360, 'ĵ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportGroup, MelmeTro.core.ConfigSetting.ResolveString(4, 233230571, typeof(DecodeException)), 948, 986);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.exportGroup, new System.Drawing.Size(574, 74), 121, 73);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.exportGroup, 0, 'R', 26);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.converter.exportGroup, false, 493, 502);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportGroup, NodeWriter.DecryptString(typeof(ConfigWrapper), 3, 2032560965, '\u009C'), 463, 416);
			// exportFileLabel
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.exportFileLabel, new System.Drawing.Point(6, 50), 949, 'Ϩ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportFileLabel, CollectionVisitor.DecodeString(1539191501, 5, 5, '}'), 318, 336);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.exportFileLabel, new System.Drawing.Size(120, 13), 229, 213);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.exportFileLabel, 3, 'Ψ', 992);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportFileLabel, ErrorFormatter.Decode(4, 1143084834, null, 4), 607, 560);
			// exportPasswordBox
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.exportPasswordBox, new System.Drawing.Point(132, 47), 836, '̙');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportPasswordBox, CollectionVisitor.DecodeString(1539191511, 13, 4, '-'), 208, 190);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.exportPasswordBox, new System.Drawing.Size(200, 20), 367, 351);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.exportPasswordBox, 4, 'ø', 176);
			// Unlike the other two password boxes, this one is not given '*'. It goes through
			// ConfigWrapper.ApplyPasswordMask with true, so its masking is set by that call rather
			// than by SetPasswordChar.
			ConfigWrapper.ApplyPasswordMask<System.Windows.Forms.TextBox>(this.converter.exportPasswordBox, true, '͑', 848);
			// exportPathLabel
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.converter.exportPathLabel, new System.Drawing.Point(6, 21), 315, 'Ŧ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportPathLabel, CollectionVisitor.DecodeString(1539191508, 6, 2, '\u00A0'), 661, 763);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.converter.exportPathLabel, new System.Drawing.Size(120, 13), 538, 554);
			Block96.SetIndex<System.Windows.Forms.Control>(this.converter.exportPathLabel, 0, 'Â', 138);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.converter.exportPathLabel, NodeWriter.DecryptString(typeof(MelmeTro.core.j2cs.JavaTreeMap<,>), 2, 2032560987, 'h'), 409, 502);
			// importButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.importButton, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, 'ʞ', 761);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.importButton, new System.Drawing.Point(493, 45), 757, 'ʨ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.importButton, NodeWriter.DecryptString(typeof(IObservableSource), 8, 2032561006, '¡'), 41, 71);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.importButton, new System.Drawing.Size(75, 23), 228, 212);
			Block96.SetIndex<System.Windows.Forms.Control>(this.importButton, 5, 'Ȝ', 596);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.importButton, ErrorFormatter.Decode(3, 1143085031, null, 3), 809, 838);
			// importButton is in the second-row slot (493,45) and shares HandleGenerateClick with
			// the other second-row buttons.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.importButton, new System.EventHandler(this.HandleGenerateClick), 376, 'ł');
			// dateBox
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.dateBox, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, 'ό', 939);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.dateBox, new System.Drawing.Point(132, 18), 504, 'ƥ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.dateBox, NodeWriter.DecryptString(typeof(PathHelper.ResourceLabelV), 6, 2032561023, '×'), 367, 257);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.dateBox, new System.Drawing.Size(355, 20), 366, 350);
			Block96.SetIndex<System.Windows.Forms.Control>(this.dateBox, 1, 'Ę', 336);
			// exportButton
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.exportButton, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right, '̺', 861);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.exportButton, new System.Drawing.Point(493, 16), 537, 'Ʉ');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.exportButton, NodeWriter.DecryptString(typeof(AlgorithmIdentifier), 1, 2032561015, '\u0016'), 123, 21);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.exportButton, new System.Drawing.Size(75, 23), 860, 876);
			Block96.SetIndex<System.Windows.Forms.Control>(this.exportButton, 2, 'ί', 999);
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.exportButton, ErrorFormatter.Decode(1, 1143084824, null, 2), 729, 694);
			// exportButton is in the first-row slot (493,16) and shares OnBrowseClick with the
			// other first-row buttons.
			EntryFactory.AttachHandler<System.EventHandler, System.Windows.Forms.Control>(this.exportButton, new System.EventHandler(this.OnBrowseClick), 488, 'ǒ');
			// timeoutGroup
			ControlAnchorer.SetAnchor<System.Windows.Forms.Control>(this.timeoutGroup, System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right, '\u008A', 237);
			FallbackWriter.GetControls<System.Windows.Forms.Control>(this.timeoutGroup, 'Ϻ', 922).Add(this.linkBox);
			SizeLimitedFileStream.SetControlLocation<System.Windows.Forms.Control>(this.timeoutGroup, new System.Drawing.Point(3, 83), 129, 'Ü');
			ControlHelper.SetValue<string, System.Windows.Forms.Control>(this.timeoutGroup, ErrorFormatter.Decode(10, 1143085034, null, 7), 261, 363);
			SizedEncoder.ResizeControl<System.Windows.Forms.Control>(this.timeoutGroup, new System.Drawing.Size(574, 204), 137, 185);
			Block96.SetIndex<System.Windows.Forms.Control>(this.timeoutGroup, 1, '\u0098', 208);
			SetupWizardPage.ConfigureGroupBox<System.Windows.Forms.GroupBox>(this.timeoutGroup, false, 149, 142);
			// From this caption on, settings are plain property assignments on the controls, with
			// no helper calls. The values still follow the same patterns as above.
			this.timeoutGroup.Text = NumberHelper.Decode(5, 3, 1108394988);
			// linkBox
			this.linkBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// The two-argument Font constructor gives regular style and a size in points, so the
			// only difference from the full constructor used for summaryBox is the explicit
			// character set argument there.
			this.linkBox.Font = new System.Drawing.Font(NodeWriter.DecryptString(typeof(Base64Helpers), 6, 2032560955, '/'), 8.25f);
			this.linkBox.Location = new System.Drawing.Point(6, 19);
			this.linkBox.Multiline = true;
			this.linkBox.Name = ErrorFormatter.Decode(3, 1143085036, null, 4);
			this.linkBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.linkBox.Size = new System.Drawing.Size(562, 179);
			this.linkBox.TabIndex = 0;
			// summaryTab
			this.summaryTab.Controls.Add(this.retryGroup);
			this.summaryTab.Controls.Add(this.loginGroup);
			this.summaryTab.Location = new System.Drawing.Point(4, 22);
			this.summaryTab.Name = StringResolver.Decode(0, typeof(FlagParser), 2007796353, null);
			this.summaryTab.Size = new System.Drawing.Size(580, 290);
			this.summaryTab.TabIndex = 4;
			this.summaryTab.Text = StringResolver.Decode(4, typeof(IArchiveCursor), 2007796354, null);
			// retryGroup
			this.retryGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.retryGroup.Controls.Add(this.converter.summaryBox);
			this.retryGroup.Location = new System.Drawing.Point(3, 55);
			this.retryGroup.Name = CollectionVisitor.DecodeString(1539191512, 14, 1, '\u0084');
			this.retryGroup.Size = new System.Drawing.Size(574, 232);
			this.retryGroup.TabIndex = 1;
			// A false TabStop keeps the Tab key from stopping on the group frame; focus moves
			// straight to its children.
			this.retryGroup.TabStop = false;
			this.retryGroup.Text = CollectionVisitor.DecodeString(1539191519, 12, 3, 'Ò');
			// summaryBox
			this.converter.summaryBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// The font uses FontStyle.Regular, point units and character set 0. Size 8.25 is the
			// same as the other multiline boxes, so the text in these boxes looks alike.
			this.converter.summaryBox.Font = new System.Drawing.Font(NodeWriter.DecryptString(typeof(CollectionVisitor), 2, 2032560959, '\u0011'), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			this.converter.summaryBox.Location = new System.Drawing.Point(6, 19);
			this.converter.summaryBox.Multiline = true;
			this.converter.summaryBox.Name = StringResolver.Decode(5, typeof(IObservableSource), 2007796388, null);
			this.converter.summaryBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.converter.summaryBox.Size = new System.Drawing.Size(562, 207);
			this.converter.summaryBox.TabIndex = 0;
			// ModifiedChanged fires when the box's Modified flag changes value, not on every
			// keystroke. The first edit after the flag is cleared raises it, and so does code that
			// resets Modified. OnSaveClick runs at those moments.
			this.converter.summaryBox.ModifiedChanged += new System.EventHandler(this.OnSaveClick);
			// loginGroup
			this.loginGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// loginGroup holds one row: loginPathBox from x 6 to 406, browseButton from 412 to 487
			// and generateButton from 493 to 568. The gap between each is 6 pixels.
			this.loginGroup.Controls.Add(this.converter.generateButton);
			this.loginGroup.Controls.Add(this.converter.loginPathBox);
			this.loginGroup.Controls.Add(this.browseButton);
			this.loginGroup.Location = new System.Drawing.Point(3, 3);
			this.loginGroup.Name = NodeWriter.DecryptString(typeof(CipherEncryptor), 8, 2032560259, 'Ç');
			this.loginGroup.Size = new System.Drawing.Size(574, 46);
			this.loginGroup.TabIndex = 0;
			this.loginGroup.TabStop = false;
			this.loginGroup.Text = ConstantLookup.Decode(5, 824807817, 23);
			// generateButton
			this.converter.generateButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.converter.generateButton.Location = new System.Drawing.Point(493, 17);
			this.converter.generateButton.Name = NumberHelper.Decode(1, 1, 1108394503);
			this.converter.generateButton.Size = new System.Drawing.Size(75, 23);
			// Tab indexes 0, 1 and 2 follow the row from left to right: path box, browse,
			// generate.
			this.converter.generateButton.TabIndex = 2;
			this.converter.generateButton.Text = ErrorFormatter.Decode(15, 1143085031, null, 3);
			// generateButton is another button wired to HandleGenerateClick.
			this.converter.generateButton.Click += new System.EventHandler(this.HandleGenerateClick);
			// loginPathBox
			this.converter.loginPathBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.converter.loginPathBox.Location = new System.Drawing.Point(6, 19);
			this.converter.loginPathBox.Name = NodeWriter.DecryptString(typeof(PathHelper.ResourceLabelU), 3, 2032560259, '\u007F');
			// The 400-pixel path box is anchored left and right, so it takes any extra width while
			// the two buttons stay pinned to the right edge.
			this.converter.loginPathBox.Size = new System.Drawing.Size(400, 20);
			this.converter.loginPathBox.TabIndex = 0;
			// browseButton
			this.browseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.browseButton.Location = new System.Drawing.Point(412, 17);
			this.browseButton.Name = CollectionVisitor.DecodeString(1539191605, 1, 7, 'ï');
			this.browseButton.Size = new System.Drawing.Size(75, 23);
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = ErrorFormatter.Decode(10, 1143084824, null, 2);
			// browseButton shares OnBrowseClick with the other browse-style buttons.
			this.browseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// sourceTab
			this.converter.sourceTab.Controls.Add(this.converter.sourceGroup);
			this.converter.sourceTab.Controls.Add(this.optionsGroup2);
			this.converter.sourceTab.Location = new System.Drawing.Point(4, 22);
			this.converter.sourceTab.Name = NodeWriter.DecryptString(typeof(RecordView), 8, 2032560277, 'Ê');
			this.converter.sourceTab.Size = new System.Drawing.Size(580, 290);
			// Tab index 5, the last of the pages, matching its seventh position in mainTabs.
			this.converter.sourceTab.TabIndex = 5;
			this.converter.sourceTab.Text = NumberHelper.Decode(13, 2, 1108394505);
			// optionsGroup2
			this.optionsGroup2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// contentBox fills optionsGroup2 at (6,19) with 562x207, ending 6 pixels inside the
			// 574x232 group.
			this.optionsGroup2.Controls.Add(this.contentBox);
			this.optionsGroup2.Location = new System.Drawing.Point(3, 55);
			this.optionsGroup2.Name = StringResolver.Decode(4, typeof(ServiceNameReader), 2007796386, null);
			this.optionsGroup2.Size = new System.Drawing.Size(574, 232);
			this.optionsGroup2.TabIndex = 1;
			this.optionsGroup2.TabStop = false;
			this.optionsGroup2.Text = StringResolver.Decode(0, typeof(ErrorFormatter), 2007796411, null);
			// contentBox
			this.contentBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.contentBox.Font = new System.Drawing.Font(NodeWriter.DecryptString(typeof(SecondaryCodec), 7, 2032560954, 'D'), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
			this.contentBox.Location = new System.Drawing.Point(6, 19);
			this.contentBox.Multiline = true;
			this.contentBox.Name = CollectionVisitor.DecodeString(1539191605, 10, 0, 'É');
			this.contentBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.contentBox.Size = new System.Drawing.Size(562, 207);
			this.contentBox.TabIndex = 0;
			// Like summaryBox, contentBox reacts through ModifiedChanged, here running OnAddClick
			// when the Modified flag changes value.
			this.contentBox.ModifiedChanged += new System.EventHandler(this.OnAddClick);
			// sourceGroup
			this.converter.sourceGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// sourceGroup repeats the loginGroup row: a 400-wide text box at x 6, a button at 412
			// and another at 493.
			this.converter.sourceGroup.Controls.Add(this.browseButton2);
			this.converter.sourceGroup.Controls.Add(this.fileNameBox);
			this.converter.sourceGroup.Controls.Add(this.converter.sourceBrowseButton);
			this.converter.sourceGroup.Location = new System.Drawing.Point(3, 3);
			this.converter.sourceGroup.Name = AssemblyLoader.DecodeString(127054992, 0, null);
			this.converter.sourceGroup.Size = new System.Drawing.Size(574, 46);
			this.converter.sourceGroup.TabIndex = 0;
			this.converter.sourceGroup.TabStop = false;
			this.converter.sourceGroup.Text = NumberHelper.Decode(5, 4, 1108394511);
			// browseButton2
			this.browseButton2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.browseButton2.Location = new System.Drawing.Point(493, 17);
			this.browseButton2.Name = AssemblyLoader.DecodeSecondary('9', 695922864, 4, 8);
			this.browseButton2.Size = new System.Drawing.Size(75, 23);
			this.browseButton2.TabIndex = 2;
			this.browseButton2.Text = ErrorFormatter.Decode(1, 1143085026, null, 6);
			// browseButton2 is at the right end of the row (x 493) and runs HandleGenerateClick,
			// matching generateButton in the same position on the summary tab.
			this.browseButton2.Click += new System.EventHandler(this.HandleGenerateClick);
			// fileNameBox
			this.fileNameBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.fileNameBox.Location = new System.Drawing.Point(6, 19);
			this.fileNameBox.Name = AssemblyLoader.DecodeSecondary('ý', 695922875, 8, 7);
			this.fileNameBox.Size = new System.Drawing.Size(400, 20);
			this.fileNameBox.TabIndex = 0;
			// sourceBrowseButton
			this.converter.sourceBrowseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.converter.sourceBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.converter.sourceBrowseButton.Name = BlockTransformer.DecodeString(208576721, null, 8, 3);
			this.converter.sourceBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.converter.sourceBrowseButton.TabIndex = 1;
			this.converter.sourceBrowseButton.Text = ErrorFormatter.Decode(10, 1143084825, null, 3);
			// sourceBrowseButton is in the middle slot (x 412) and runs OnBrowseClick, matching
			// browseButton on the summary tab.
			this.converter.sourceBrowseButton.Click += new System.EventHandler(this.OnBrowseClick);
			// form
			this.AcceptButton = this.converter.okButton;
			// With AutoScaleMode.Font, the form compares the current font's measured size to 6x13
			// and scales positions and sizes by the ratio. For example, a font measuring 7.5x15
			// scales widths by 1.25 and heights by about 1.15.
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// Escape clicks saveButton, whose DialogResult is Cancel. The cancel key therefore
			// goes to the bottom-right button, not to cancelButton on the left.
			this.CancelButton = this.saveButton;
			// Client area 612x369 leaves a 12-pixel margin around mainTabs (ending at 600,328) and
			// below the button row (ending at y 357).
			this.ClientSize = new System.Drawing.Size(612, 369);
			// The form's direct children are the tab control and the five bottom-row buttons.
			// Every other control reaches the form only through a tab page and a group box.
			this.Controls.Add(this.mainTabs);
			this.Controls.Add(this.converter.okButton);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.converter.publicKeyButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			// With FixedDialog the user cannot resize the form by dragging its border. The anchors
			// set above still govern how children follow size changes made by scaling or code.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = CollectionVisitor.DecodeString(1539191610, 13, 2, '\u008B');
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = CollectionVisitor.DecodeString(1539191571, 9, 5, 'N');
			// ResumeLayout(false) lifts the suspension without forcing an immediate layout pass.
			// Pending layout runs later, so the form's own resume at the end can lay everything
			// out together.
			this.mainTabs.ResumeLayout(false);
			this.advancedTab.ResumeLayout(false);
			this.resultsGroup.ResumeLayout(false);
			this.converter.listGroup.ResumeLayout(false);
			this.converter.selectorGroup.ResumeLayout(false);
			this.generalTab.ResumeLayout(false);
			this.connectionGroup.ResumeLayout(false);
			this.converter.profileGroup.ResumeLayout(false);
			this.converter.certificatesTab.ResumeLayout(false);
			this.converter.certificateGroup.ResumeLayout(false);
			this.converter.certificateFileGroup.ResumeLayout(false);
			// PerformLayout follows ResumeLayout for each group that directly contains a TextBox
			// (certificateFileGroup, proxyGroup, optionsGroup, exportGroup, timeoutGroup,
			// retryGroup, loginGroup, optionsGroup2, sourceGroup). That forces those groups to lay
			// out their children right away.
			this.converter.certificateFileGroup.PerformLayout();
			this.detailTab.ResumeLayout(false);
			this.proxyGroup.ResumeLayout(false);
			this.proxyGroup.PerformLayout();
			this.optionsGroup.ResumeLayout(false);
			this.optionsGroup.PerformLayout();
			this.logTab.ResumeLayout(false);
			this.converter.exportGroup.ResumeLayout(false);
			this.converter.exportGroup.PerformLayout();
			this.timeoutGroup.ResumeLayout(false);
			this.timeoutGroup.PerformLayout();
			this.summaryTab.ResumeLayout(false);
			this.retryGroup.ResumeLayout(false);
			this.retryGroup.PerformLayout();
			this.loginGroup.ResumeLayout(false);
			this.loginGroup.PerformLayout();
			this.converter.sourceTab.ResumeLayout(false);
			this.optionsGroup2.ResumeLayout(false);
			this.optionsGroup2.PerformLayout();
			this.converter.sourceGroup.ResumeLayout(false);
			this.converter.sourceGroup.PerformLayout();
			// The form is resumed last, after every tab page and group box. Its pending layout and
			// font-based scaling can then act on the finished control tree in one pass.
			this.ResumeLayout(false);
		}
	}
}
