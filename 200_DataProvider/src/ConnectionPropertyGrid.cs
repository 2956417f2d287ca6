using System;
using System.Data.Common;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using ConnectionProperty = ConnectionStringParser.ConnectionProperty;
using ConnectionPropertyDescriptor = ConnectionStringParser.ConnectionPropertyDescriptor;
using DescriptorCollection = ConnectionStringParser.DescriptorCollection;

namespace DataProvider
{
	/// <summary>
	/// Represent a <see cref="PropertyGrid"/> with some custom features. 
	/// </summary>
	internal sealed partial class ConnectionPropertyGrid: PropertyGrid
	{
		/// <summary>
		/// Represent the argument of the <see cref="ConnectionTypeChange"/> event.
		/// </summary>
		public sealed class ViewChangedEventArgs : EventArgs {
			private ViewKind viewKind;

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="type">A value indicating the kind of view.</param>
			public ViewChangedEventArgs(ViewKind type) {
				viewKind = type;
			}
		}


		/// <summary>
		/// [None] Returns the connection string.
		/// </summary>
		public string BuildConnectionString() {
			ConnectionStringWriter builder = new ConnectionStringWriter();

			// This call also synchronizes the linked properties before the values are read.
			IDictionary<string, string> advancedParameters = GetAdvancedParameters();
			foreach (string keyword in advancedParameters.Keys) {
				string value = advancedParameters[keyword];
				builder.AppendPair(keyword, value);
			}

			// Holds the connection string parameters that no advanced property covers. They are
			// appended after the advanced values, with keywords lowercased.
			if (building != null) 
				foreach (string key in building.Keys) {

				string keyword = key.ToLowerInvariant();
				if (building.ShouldSerialize(keyword) && building.TryGetValue(keyword, out object value))
					{
						builder.AppendPair(keyword, building[keyword] == null ? null : Convert.ToString(building[keyword], CultureInfo.InvariantCulture));
					}
				}

			return builder.BuildString();
		}

		/// <summary>
		/// [None] Sets the connection string to parse and display.
		/// </summary>
		public void SetConnectionString(string value) { 
			// The values are applied first, against whatever properties exist. The parse then
			// rebuilds the properties from the connection text and applies the values again when
			// that text is present.
			connectionString = value; 
			ApplyConnectionValues();
			ParseConnectionString();
		}

		/// <summary>
		/// [None] Sets a value that indicate whether the password is displayed or not.
		/// </summary>
		public void SetPasswordsShown(bool value) {
			bool oldValue = showPassword;
			// The view is only redrawn when the setting actually changes.
			if (oldValue != value) {
				showPassword = value;
				DisplayView(showPassword);
			}
		}

		/// <summary>
		/// [None] Returns the resource manager of the control.
		/// </summary>
		private static System.Resources.ResourceManager ResourceMgr {
			get {
				// Created on first use and shared by all instances.
				if (resourceMan == null) {
					string name = "CCPropertyGrid";
					System.Reflection.Assembly assembly = typeof(ConnectionPropertyGrid).Assembly;
					resourceMan = new System.Resources.ResourceManager(name, assembly);
				}
				return resourceMan;
			}
		}

		// Define a toolstrip button for showing the configuration properties.
		private ToolStripButton ShowBasicDisplayViewButton = null;

		// Define a separator between the two display view buttons.
		private ToolStripSeparator ToolStripSeparatorBetweenDisplayViews = null;

		// Define a toolstrip button for showing the all properties.
		private ToolStripButton ShowAdvancedDisplayViewButton = null;

		#region MEMBERS

		/// <summary>
		/// [None] String containing the supported connection string parametes.
		/// </summary>
		[Browsable(false)]
		private string connectionString = "";

		/// <summary>
		/// [None] A value that indicates whether the password is displayed or not.
		/// </summary>
		[Browsable(false)]
		private bool showPassword = false;
		#endregion		

		#region CONSTRUCTORS

		/// <summary>
		/// [None] Constructor.
		/// </summary>
		public ConnectionPropertyGrid() {
			try {
				Type propertyGridType = GetType();
				// Walk up to PropertyGrid itself, because reflection on a derived type does not
				// return private fields declared on a base type.
				while (propertyGridType != null && propertyGridType != typeof(PropertyGrid))
					propertyGridType = propertyGridType.BaseType;

				if (propertyGridType != null && propertyGridType == typeof(PropertyGrid)) {
					// The fields read here are non-public members of the framework PropertyGrid.
					// If a lookup fails, the catch below swallows the exception and the grid runs
					// without the help link and without the wider sort-button margins.
					object docComment = propertyGridType.InvokeMember("doccomment",
																		  BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
																		  null, this, null);
					if (docComment != null) {
						// Get "m_labelTitle" field
						object title = docComment.GetType().InvokeMember("m_labelTitle",
																		 BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
																		 null, docComment, null);
						if (title != null && title is Label) {
							titleLabel = (Label)title;
							titleLabel.TextChanged += new EventHandler(OnTitleChanged);

							// Hide the internal label; the link label below shows its text.
							titleLabel.Visible = false;

							// Specify the LinkLabel Control, which shows the title text
							helpLinkLabel = new LinkLabel();
							helpLinkLabel.Visible = true;
							helpLinkLabel.AutoSize = true;
							helpLinkLabel.UseMnemonic = titleLabel.UseMnemonic;
							helpLinkLabel.Text = titleLabel.Text;
							helpLinkLabel.Location = titleLabel.Location;
							helpLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HelpLinkLabel_LinkClicked);

							// Register OnResize event
							((Control)docComment).Resize += new EventHandler(OnResize);

							// Add LinkLabel Controls to root Control
							((Control)docComment).Controls.Add(helpLinkLabel);

						}
					}
					object viewSortButtons = propertyGridType.InvokeMember("viewSortButtons",
																		   BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
																		   null, this, null);

					if (viewSortButtons != null && viewSortButtons is ToolStripButton[]) {
						// The first two entries are taken as the category and alphabetical
						// buttons, and only when the array holds more than two buttons.
						if (((ToolStripButton[])viewSortButtons).Length > 2) {
							categoryViewButton = ((ToolStripButton[])viewSortButtons)[0];
							Padding categoryViewButtonMargin = categoryViewButton.Margin;
							// Each sort button gets 5 extra pixels of left margin, so a left
							// margin of 0 becomes 5.
							categoryViewButton.Margin = new Padding(categoryViewButtonMargin.Left + 5,
																		categoryViewButtonMargin.Top,
																		categoryViewButtonMargin.Right,
																		categoryViewButtonMargin.Bottom);
							alphabeticalViewButton = ((ToolStripButton[])viewSortButtons)[1];
							Padding alphabeticalViewButtonMargin = alphabeticalViewButton.Margin;
							alphabeticalViewButton.Margin = new Padding(alphabeticalViewButtonMargin.Left + 5,
																		alphabeticalViewButtonMargin.Top,
																		alphabeticalViewButtonMargin.Right,
																		alphabeticalViewButtonMargin.Bottom);
						}
					}

					object viewPropertyPagesButton = propertyGridType.InvokeMember("btnViewPropertyPages",
																		   BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField,
																		   null, this, null);

					if (viewPropertyPagesButton != null && viewPropertyPagesButton is ToolStripButton)
						propertyPagesButton = (ToolStripButton)viewPropertyPagesButton;


				}
			}
			catch (Exception ) {}

			// Every item is inserted at index 0, so the final order is basic button, separator,
			// advanced button, then the stock items.
			foreach (Control c in Controls) {

				if (c is ToolStrip) {
					ToolStrip tst = (ToolStrip)c;

					ShowAdvancedDisplayViewButton = new ToolStripButton();
					ShowAdvancedDisplayViewButton.Name = "ToolStripButtonShowAdvancedView";
					ShowAdvancedDisplayViewButton.Text = ResourceMgr.GetString("ButtonShowAdvancedView.Text");
					ShowAdvancedDisplayViewButton.ToolTipText = ResourceMgr.GetString("ButtonShowAdvancedView.ToolTipText");
					ShowAdvancedDisplayViewButton.CheckOnClick = false;
					ShowAdvancedDisplayViewButton.Checked = false;
					Bitmap imageShowAdvancedDisplayView = (System.Drawing.Bitmap)ResourceMgr.GetObject("cc_display_view_advanced.png");
					if (imageShowAdvancedDisplayView != null)
						ShowAdvancedDisplayViewButton.Image = imageShowAdvancedDisplayView;
					ShowAdvancedDisplayViewButton.Click += new EventHandler(DisplayViewButton_OnClick);
					
					// Insert Advanced ShowView <ViewButton> into Toolstrip
					tst.Items.Insert(0, ShowAdvancedDisplayViewButton);



					ToolStripSeparatorBetweenDisplayViews = new ToolStripSeparator();
					ToolStripSeparatorBetweenDisplayViews.Name = "ToolStripSeparatorBetweenDisplayViews";

					// Insert Separator
					tst.Items.Insert(0, ToolStripSeparatorBetweenDisplayViews);


					// Add Basic ShowView <ViewButton> to toolstrip
					ShowBasicDisplayViewButton = new ToolStripButton();
					ShowBasicDisplayViewButton.Name = "ToolStripButtonShowBasicView";
					ShowBasicDisplayViewButton.Text = ResourceMgr.GetString("ButtonShowBasicView.Text");
					ShowBasicDisplayViewButton.ToolTipText = ResourceMgr.GetString("ButtonShowBasicView.ToolTipText");
					ShowBasicDisplayViewButton.CheckOnClick = false;
					// The basic button starts checked, so the control opens in the basic view.
					ShowBasicDisplayViewButton.Checked = true;
					Bitmap imageShowBasicDisplayView = (System.Drawing.Bitmap)ResourceMgr.GetObject("cc_display_view_basic.png");
					if (imageShowBasicDisplayView != null)
						ShowBasicDisplayViewButton.Image = imageShowBasicDisplayView;
					ShowBasicDisplayViewButton.Click += new EventHandler(DisplayViewButton_OnClick);

					// Insert Basic ShowView <ViewButton> into Toolstrip
					tst.Items.Insert(0, ShowBasicDisplayViewButton);


					// Add Show password <MenuItem> to controls
					showPasswordToggle = new ToolStripMenuItem();
					showPasswordToggle.Name = "ToolStripMenuItemShowPaswordToggle";
					showPasswordToggle.Checked = false;
					showPasswordToggle.CheckOnClick = true;
					showPasswordToggle.Size = new Size(152, 22);
					showPasswordToggle.Text = ResourceMgr.GetString("MenuItemShowPaswordToggle.Text");
					showPasswordToggle.Click += new EventHandler(ShowPasswordToggle_Click);

					// Add ContextMenu to controls.
					connectionStringContextMenu = new ContextMenuStrip();
					connectionStringContextMenu.Name = "ContextMenuStripEvdeFenConnection";
					connectionStringContextMenu.Items.AddRange(new ToolStripItem[] { showPasswordToggle });
					connectionStringContextMenu.Size = new Size(153, 48);
				}
			}

			// Hides the stock toolstrip items before the first layout and selects the view that
			// matches the checked button.
			UpdateDisplayView();
			// Subscribed last, so edits made during construction do not trigger synchronization.
			PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyValueChanged);
		}


		#endregion

		#region BaseClassEventHandler


		// Size the toolstrip to its preferred size.
		protected override void OnLayout(LayoutEventArgs e) {
			
			foreach (Control c in Controls) {
				if (c is ToolStrip) {
					ToolStrip tst = c as ToolStrip;
					// Without this, the toolstrip keeps its old size after buttons are added or
					// hidden.
					tst.Size = tst.GetPreferredSize(Size.Empty);
				}
			}
			base.OnLayout(e);
		}

		#endregion

		#region PROTECTED Methods

		/// <summary>
		/// [None] Raises the <see cref="ConnectionTypeChange"/> event.
		/// </summary>
		/// <param name="e">An <see cref="ViewChangedEventArgs"/> that contains the event data.</param>
		protected void OnViewChanged(ViewChangedEventArgs e) {
			// The handler is copied to a local, so the null check and the call see the same
			// delegate.
			EventHandler<ViewChangedEventArgs> handler = ConnectionTypeChange;
			if (handler != null) {
				handler(this, e);
			}
		}
		

		#endregion

		#region PUBLIC Methods
		/// <summary>
		/// [None] Programmatically clicks the basic view button. 
		/// </summary>
		public void ShowBasicView()
		{
			// A hidden basic button makes this call do nothing.
			if (ShowBasicDisplayViewButton != null && ShowBasicDisplayViewButton.Visible == true )
				ShowBasicDisplayViewButton.PerformClick();
		}
		/// <summary>
		/// [None] Programmatically clicks the advanced view button. 
		/// </summary>
		public void ShowAdvancedView()
		{
			if (ShowAdvancedDisplayViewButton != null && ShowAdvancedDisplayViewButton.Available == true)
				ShowAdvancedDisplayViewButton.PerformClick();
		}
		

		#endregion

		#region PRIVATE Methods

		private void DisplayView(bool advancedOnly)
		{
			// When true, the basic button and its separator are hidden, so only the advanced view
			// can be reached.
			if (advancedOnly)
			{
				ShowBasicDisplayViewButton.Visible = false;
				ToolStripSeparatorBetweenDisplayViews.Visible = false;
				ShowAdvancedView();
			}
			else
			{
				ShowBasicDisplayViewButton.Visible = true;
				ToolStripSeparatorBetweenDisplayViews.Visible = true;
				ShowBasicView();
			}
		}

		/// <summary>
		/// [None] Reacts to the click on one of the view buttons.
		/// </summary>
		/// <param name="sender">The clicked toolstrip button; either the basic view button or the advanced view button.</param>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		private void DisplayViewButton_OnClick(object sender, EventArgs e) {

			if (!(sender is ToolStripButton)) return;

			ToolStripButton viewButton = sender as ToolStripButton;
			// The clicked button is checked and the other is set to the opposite, so exactly one
			// view is active.
			viewButton.Checked = true;

			if (viewButton.Equals(ShowBasicDisplayViewButton)) {
				ShowAdvancedDisplayViewButton.Checked = !ShowBasicDisplayViewButton.Checked;
				// The toolbar is updated before the grid is rebound, and listeners are notified
				// last, so they see the new view.
				UpdateDisplayView();
				RefreshProperties();
				OnViewChanged(new ViewChangedEventArgs(ViewKind.BasicDisplayView));
			} else {

				ShowBasicDisplayViewButton.Checked = !ShowAdvancedDisplayViewButton.Checked;
				UpdateDisplayView();
				RefreshProperties();
				OnViewChanged(new ViewChangedEventArgs(ViewKind.AdvancedDisplayView));
			}
		}

		private void UpdateDisplayView()
		{
			ViewKind type = GetCurrentViewKind();

			foreach (Control c in Controls) {
				if (c is ToolStrip) {
					ToolStrip tst = (ToolStrip)c;

					foreach (object tsi in tst.Items) {
						if (tsi is ToolStripButton )
						{
							ToolStripButton button = (ToolStripButton)tsi;

							// Every stock button is hidden. In the advanced view only the category
							// and alphabetical buttons are shown again.
							if (!(button.Equals(ShowBasicDisplayViewButton) || button.Equals(ShowAdvancedDisplayViewButton)))
								button.Visible = false;
							
							if (type == ViewKind.AdvancedDisplayView )
							{
								if (categoryViewButton != null && button.Equals(categoryViewButton))
									categoryViewButton.Visible = true;
								if (alphabeticalViewButton != null && button.Equals(alphabeticalViewButton))
									alphabeticalViewButton.Visible = true;
							}
						}
						if (tsi is ToolStripSeparator)
						{
							ToolStripSeparator separator = (ToolStripSeparator)tsi;
							// Only the separator between the view buttons stays visible.
							if (!separator.Equals(ToolStripSeparatorBetweenDisplayViews)) 
								separator.Visible = false;
						}
					}
				}
			}
			// The Refresh override also reapplies the keyword filter.
			Refresh();
		}

		/// <summary>
		/// [None] Reacts to the change of the title text.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		private void OnTitleChanged(Object s, EventArgs e) {
			if (titleLabel != null && !string.IsNullOrEmpty(titleLabel.Text)) {
				// Only leading whitespace is removed. For example "  User Name" becomes "User
				// Name".
				if (titleLabel.Text.Length != titleLabel.Text.TrimStart().Length) {
					// Detach while trimming, because setting Text would otherwise raise
					// TextChanged and re-enter this handler.
					titleLabel.TextChanged -= new EventHandler(OnTitleChanged);
					titleLabel.Text = titleLabel.Text.TrimStart();
					titleLabel.TextChanged += new EventHandler(OnTitleChanged);
				}
			}

			if (helpLinkLabel != null && titleLabel != null) {
				helpLinkLabel.Text = titleLabel.Text;
			}
		}

		/// <summary>
		/// [None] Reacts to the help link label clicked event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HelpLinkLabel_LinkClicked (object sender, LinkLabelLinkClickedEventArgs e) {
			if (helpLinkLabel != null && !string.IsNullOrEmpty(helpLinkLabel.Text))
			{
				try
				{
					// Asterisks and spaces are removed to form the help topic name. For example "*
					// User Name" becomes "UserName".
					string helpStr = helpLinkLabel.Text.Replace("*", "").Replace(" ", "").Trim();
					string value = DriverConfig.GetProperty("HelpURL");
					// Everything after the last slash of HelpURL is replaced. For example
					// "a/b/index.htm" gives "a/b/" followed by the topic file name. Without a
					// slash, nothing is opened.
					if (value != null && value.LastIndexOf("/") != -1)
					System.Diagnostics.Process.Start(String.Format(value.Substring(0, value.LastIndexOf("/")) + "/{0}_p_{1}.htm", "MIRORELAmazonS3", helpStr));
				}
				catch (Exception ex) {System.Windows.Forms.MessageBox.Show(ErrorFactory2.q("The help file cannot be opened.") + " " + ex.Message); }
			}
		}
		
		// When the size of the root control changes, keep the link label
		// at the position of the title.
		private void OnResize(object sender, EventArgs e) {

			// Set the new position for helpLinkLabel
			if (helpLinkLabel != null && titleLabel != null) {
				helpLinkLabel.Location = titleLabel.Location;
			}
		}

		/// <summary>
		/// [None] Reacts to the PropertyGrid.<see cref="PropertyGrid.PropertyValueChanged"/> event.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		private void OnPropertyValueChanged(object s, PropertyValueChangedEventArgs e) {
			
			if (e.ChangedItem != null && e.ChangedItem.PropertyDescriptor != null && e.ChangedItem.PropertyDescriptor is ConnectionPropertyDescriptor) {
				ConnectionPropertyDescriptor pd = (ConnectionPropertyDescriptor)e.ChangedItem.PropertyDescriptor;
				ConnectionProperty property = pd.q();
				if (property.C() == typeof (String) && !string.IsNullOrEmpty(property.E())
					&& string.IsNullOrEmpty(property.o() as string)
					&& string.IsNullOrEmpty(property.m() as string)) {

					// An empty string property for which E() is set shows the placeholder instead
					// of staying blank.
					property.A("<Please Select>");
				}
			}
			
			UpdateParentPropertyValues();
			// The password masking is reapplied after every edit, so a newly created value follows
			// the toggle.
			ToggleShowPassword(this.showPasswordToggle.Checked);
		}

		/// <summary>
		/// [None] Reacts to the <Show password> menu item click event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowPasswordToggle_Click(object sender, EventArgs e) {
			ToggleShowPassword(this.showPasswordToggle.Checked);
		}

		/// <summary>
		/// [None] Refreshs the current display.
		/// </summary>
		public override void Refresh()
		{
			base.Refresh();
			// Apply the keyword filter to the properties again.
			UpdateNetPropertyGridDisplayState();
		}

		/// <summary>
		/// [None] Toggles the password visibilty.
		/// </summary>
		/// <param name="visible"></param>
		private void ToggleShowPassword(bool visible) {

			ToggleShowPassword(basicProperties, visible);
			ToggleShowPassword(advancedProperties, visible);
			Refresh();
		}

		/// <summary>
		/// [None] Toggles the password visibilty.
		/// </summary>
		/// <param name="properties"></param>
		/// <param name="visible"></param>
		private void ToggleShowPassword(DescriptorCollection properties, bool visible) {

			if (properties != null && properties.Count > 0) {
				for (int i = 0; i < properties.Count; i++) {

					ConnectionProperty property = properties.r(i);

					if (property.tC() != null && property.tC().Count > 0) {

						for (int j = 0; j < property.tC().Count; j++) {
							if (property.tC()[j] is PasswordPropertyTextAttribute) {

								if (visible) {
									// The attribute is replaced in place, which is what the grid
									// reads when it decides whether to mask the value.
									property.tC()[j] = PasswordPropertyTextAttribute.No;
								} else {
									property.tC()[j] = PasswordPropertyTextAttribute.Yes;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// [None] Sets associated properties value.
		/// </summary>
		private void UpdateParentPropertyValues()
		{
			ViewKind type = GetCurrentViewKind();

			// Values flow from the view being edited to the other set of properties, so the two
			// stay in step.
			if (type == ViewKind.BasicDisplayView) {
				UpdateParentPropertyValuesFromBasicToAdvancedProperties();
			} else if (type == ViewKind.AdvancedDisplayView) {
				UpdateParentPropertyValuesFromAdvancedToBasicProperties();
			}
		}

		private void UpdateParentPropertyValuesFromBasicToAdvancedProperties() {

			if (basicProperties == null || advancedProperties == null) return;

			for (int i = 0; i < basicProperties.Count; i++) {

				ConnectionProperty bP = basicProperties.r(i);
				ConnectionProperty aP = advancedProperties.K(bP.r());
				
				if (basicProperties.m(bP) && aP != null) {

					if (bP.m() != null && aP.m() != null) {
						
						// Values compare case-insensitively unless E() is empty, in which case an
						// exact ordinal match is required.
						StringComparison comparison = StringComparison.OrdinalIgnoreCase;
						if (string.IsNullOrEmpty(bP.E()))
							comparison = StringComparison.Ordinal;

						// Values are compared as invariant-culture strings, so 1 and "1" count as
						// equal, and only a real difference is copied.
						if (!string.Equals(Convert.ToString(bP.m(),CultureInfo.InvariantCulture), 
							Convert.ToString(aP.m(),CultureInfo.InvariantCulture), comparison)) {

							aP.A(bP.m());
						}

					}         
				}
			}
		}

		/// <summary>
		/// [None] Sets associated properties value, but only if the property is visible and its parent property is visible.
		/// </summary>
		private void UpdateParentPropertyValuesFromAdvancedToBasicProperties() {

			if (basicProperties == null || advancedProperties == null) return;

			for (int i = 0; i < advancedProperties.Count; i++) {

				ConnectionProperty aP = advancedProperties.r(i);

				ConnectionProperty bP = ParentProperty(aP);

				if (bP != null) {

					if (bP.m() != null && aP.m() != null) {
						
						StringComparison comparison = StringComparison.OrdinalIgnoreCase;
						if (string.IsNullOrEmpty(bP.E()))
							comparison = StringComparison.Ordinal;

						if (!string.Equals(Convert.ToString(aP.m(),CultureInfo.InvariantCulture), 
							Convert.ToString(bP.m(),CultureInfo.InvariantCulture), comparison)) {

							if (string.IsNullOrEmpty(bP.E())) {
								bP.A(aP.m());
							} else if (global::ConnectionStringParser.F(aP.m() as string, bP.E())) {
								bP.A(aP.m());
							} else {
								bP.A(aP.m());
							}

						}
					}         
				}
			}
		}

		/// <summary>
		/// The first match whose whole chain of parents is visible wins. With no match, null is
		/// returned and no sync happens.
		/// </summary>
		private ConnectionProperty ParentProperty(ConnectionProperty property) {
			List<ConnectionProperty> properties = basicProperties.j(property.r());

			foreach (ConnectionProperty p in properties) {
				if (ParentVisibleChildVisble(p) == true) {
					return p;
				}
			}
			return null;
		}

		private bool ParentVisibleChildVisble(ConnectionProperty property) {
			// A property with an empty tU() ends the recursion as visible.
			if (string.IsNullOrEmpty(property.tU())) {
				return true;
			}

			ConnectionProperty parentProperty = basicProperties.I(property.tU());
            
            ConnectionProperty bP = advancedProperties.K(parentProperty.r());

			// A property is visible only while the stored tr() value matches its parent's current
			// advanced value, ignoring case, and the parent is itself visible.
			if (property.tr() != null && bP.m() != null && string.Equals(Convert.ToString(property.tr(),CultureInfo.InvariantCulture),
				Convert.ToString(bP.m(),CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)) {

				return ParentVisibleChildVisble(parentProperty);
			}

			return false;
		}

		public ViewKind GetCurrentViewKind() {

			// Without the basic button, the control always reports the advanced view.
			if (ShowBasicDisplayViewButton != null) {
				return ShowBasicDisplayViewButton.Checked ? ViewKind.BasicDisplayView : ViewKind.AdvancedDisplayView;
			} else {
                return ViewKind.AdvancedDisplayView;
            }
		}

		/// <summary>
		/// [None] Sets the text from which the properties are built.
		/// </summary>
		public void SetConnectionText (string text) {
			connectionText = text;

			ParseConnectionString();
		}

		/// <summary>
		/// [None] Builds the basic and advanced properties from the connection text and
		/// applies the values of the connection string to them.
		/// </summary>
		private void ParseConnectionString() {
			// Empty connection text leaves both property sets empty and the grid without an
			// object.
			if (string.IsNullOrEmpty(connectionText)) {
				basicProperties = new DescriptorCollection();
				advancedProperties = new DescriptorCollection();
				SelectedObject = null;
			} else {

				global::ConnectionStringParser b = new global::ConnectionStringParser();
				b.s(connectionText);

				basicProperties = b.K();
				basicProperties.p(this);
				SetDefaultProperty(basicProperties);

				advancedProperties = b.U();
				advancedProperties.p(this);
				SetDefaultProperty(advancedProperties);

				// Cleared before RefreshProperties, so the grid rebinds to the new collection.
				SelectedObject = null;

				RefreshProperties();
				// Values are applied after the properties exist, so they reach the new
				// descriptors.
				ApplyConnectionValues();
			}
		}

		/// <summary>
		/// [None] Makes the first property the default property of the collection.
		/// </summary>
		private void SetDefaultProperty(DescriptorCollection properties) {
			try {
				// An empty collection has no first property, so the default is left unchanged.
				if (properties.Count == 0) return;
				ConnectionProperty first = properties.r(0);
				string componentName = first.r();
				AttributeCollection attributes = TypeDescriptor.GetAttributes(properties);
				DefaultPropertyAttribute defaultProperty = (DefaultPropertyAttribute)attributes[typeof(DefaultPropertyAttribute)];
				if (defaultProperty == null) return;

				// Sets the private "name" field of the attribute so the first property becomes the
				// default one. Any failure is ignored and the default is left unchanged.
				FieldInfo fMemberInfo = defaultProperty.GetType().GetField("name", BindingFlags.NonPublic | BindingFlags.Instance);
				if (fMemberInfo != null) {

					fMemberInfo.SetValue(defaultProperty, componentName);
				}
			}
			catch (Exception ) {
			}
		}

		/// <summary>
		/// [None] Applies the values of the connection string to the advanced properties and
		/// keeps the parameters that no property covers.
		/// </summary>
		private void ApplyConnectionValues() {
			// With no connection string, there are no leftover parameters to keep.
			if (string.IsNullOrEmpty(connectionString)) {
				building = null;
				return;
			}

			ConnectionStringParser parser = new ConnectionStringParser(connectionString);
			ConnectionStringWriter normalized = new ConnectionStringWriter();
			SettingEntry entry;
			while ((entry = parser.ReadPair()) != null) {
				normalized.AppendPair(entry.Value, entry.Label);
			}

			building = new DbConnectionStringBuilder();
			ConnectionStringWriter remaining = new ConnectionStringWriter();
			DbConnectionStringBuilder source = new DbConnectionStringBuilder();
			source.ConnectionString = normalized.BuildString();

			object value;
			string text;

			if (advancedProperties == null || advancedProperties.Count <= 0) {
				foreach (string key in source.Keys) {
					string keyword = key.ToLowerInvariant();
					if (source.ShouldSerialize(keyword) && source.TryGetValue(keyword, out value)) {
						text = source[keyword] == null ? null : Convert.ToString(source[keyword], CultureInfo.InvariantCulture);
						// Empty values and the value "auto" (any case) are dropped rather than
						// kept as leftovers.
						if (!string.IsNullOrEmpty(text) && !string.Equals(text.Trim(), "auto", StringComparison.OrdinalIgnoreCase)) {
							remaining.AppendPair(keyword, text);
						}
					}
				}
				building.ConnectionString = remaining.BuildString();
			} else {
				int applied = 0;
				foreach (string key in source.Keys) {
					string keyword = key.ToLowerInvariant();
					// Spaces are removed for the lookup. For example "user name" is matched as
					// "username".
					if (advancedProperties.d(keyword.Replace(" ", ""))) {
						ConnectionProperty property = advancedProperties.K(keyword.Replace(" ", ""));
						if (source.ShouldSerialize(keyword) && source.TryGetValue(keyword, out value)) {
							text = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
							// An "auto" value on a string property shows the placeholder. Other
							// types receive the value as it stands.
							if (!string.IsNullOrEmpty(text) && string.Equals(text.Trim(), "auto", StringComparison.OrdinalIgnoreCase)) {
								if (property.C() == typeof(string)) {
									property.A("<Please Select>");
								} else {
									property.A(value);
								}
							} else {
								property.A(value);
							}
							applied++;
						}
					} else {
						if (source.ShouldSerialize(keyword) && source.TryGetValue(keyword, out value)) {
							text = source[keyword] == null ? null : Convert.ToString(source[keyword], CultureInfo.InvariantCulture);
							if (!string.IsNullOrEmpty(text) && !string.Equals(text.Trim(), "auto", StringComparison.OrdinalIgnoreCase)) {
								remaining.AppendPair(keyword, text);
							}
						}
					}
				}
				building.ConnectionString = remaining.BuildString();

				// The basic properties are synchronized only when at least one value was applied.
				if (applied > 0) {
					UpdateParentPropertyValuesFromAdvancedToBasicProperties();
				}
				Refresh();
			}
		}


		/// <summary>
		/// [None] Updates the visibility of the basic and advanced properties.  
		/// The visibility depends on the given list of keywords.
		/// </summary>
		private void UpdateNetPropertyGridDisplayState() {

			// If no Keywords are given, show all properties.
			if (this.keywords == null || this.keywords.Count <= 0) {
				// Without keywords, property visibility is left as it is.
				return;
			} else {

				if (basicProperties != null && basicProperties.Count > 0) {
					for (int i = 0; i < basicProperties.Count; i++) {
						ConnectionProperty p = basicProperties.r(i);
						// Property names are lowercased before the lookup, so the keywords must be
						// stored in lowercase.
						p.z(keywords.Contains(p.r().ToLower()));
					}
				}

				if (advancedProperties != null && advancedProperties.Count > 0) {
					for (int i = 0; i < advancedProperties.Count; i++) {
						ConnectionProperty p = advancedProperties.r(i);
						p.z(keywords.Contains(p.r().ToLower()));
					}
				}
			}
		}

		private void RefreshProperties() {
			ViewKind type = GetCurrentViewKind();

			if (type == ViewKind.BasicDisplayView) {
				// The basic view keeps its declared order, and the advanced view is grouped by
				// category.
				PropertySort = PropertySort.NoSort;
				SelectedObject = basicProperties;
			} else if (type == ViewKind.AdvancedDisplayView) {
				PropertySort = PropertySort.Categorized;
				SelectedObject = advancedProperties;
			}

			UpdateParentPropertyValues();
			Refresh();
		}

		/// <summary>
		/// [None] Synchronizes the associated properties and returns the advanced properties
		/// that have a value.
		/// </summary>
		private IDictionary<string, string> GetAdvancedParameters() {
			UpdateParentPropertyValues();

			IDictionary<string, string> parameters = new Dictionary<string, string>();

			if (advancedProperties == null) {
				return parameters;
			}

			for (int i = 0; i < advancedProperties.Count; i++) {
				ConnectionProperty p = advancedProperties.r(i);
				if (p.m() != null) {
					string value = Convert.ToString(p.m(),CultureInfo.InvariantCulture);
					// The placeholder and empty values are never written out. A duplicate property
					// name would make Dictionary.Add throw.
					if (!string.IsNullOrEmpty(value) && !string.Equals(value.Trim(), "<Please Select>", StringComparison.OrdinalIgnoreCase)) {
						parameters.Add(p.r(), value);
					}
				}
			}

			return parameters;
		}

		#endregion

		#region Implementation


		private EventHandler<ViewChangedEventArgs> ConnectionTypeChange;
		// Connection String contextmenu.
		private ContextMenuStrip connectionStringContextMenu;

		// Password toggle on the right ContextMenu.
		private ToolStripMenuItem showPasswordToggle;

		// The basic properties.
		private DescriptorCollection basicProperties;

		// The advanced properties.
		private DescriptorCollection advancedProperties;

		// The parameters of the connection string that no advanced property covers.
		private DbConnectionStringBuilder building;

		private static System.Resources.ResourceManager resourceMan;

		// The text from which the properties are built.
		private string connectionText;

		// The list of keywords that the basic and advanced properties should have.  If this
		// list is empty, than not update will take place.
		private List<string> keywords;

		protected ToolStripButton propertyPagesButton;

		protected ToolStripButton categoryViewButton;

		protected ToolStripButton alphabeticalViewButton;

		// The title label of the .Net PropertyGrid
		protected Label titleLabel;

		protected LinkLabel helpLinkLabel;

		#endregion

	}
}
