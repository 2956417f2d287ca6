/*
 * A PropertyGrid subclass that edits connection-string properties in two views: a plain basic list
 * and a categorized advanced list, each a ConnectionModel.PropertyItemCollection. SetSourceName
 * builds both collections from the context settings, and SetConnectionString parses a string,
 * assigning keys that match advanced items to those items and keeping the rest in a
 * DbConnectionStringBuilder; BuildConnectionString merges both sources back into one string. The
 * constructor reads private PropertyGrid fields by reflection to swap the help title for a link
 * and to grab the sort buttons, then inserts basic/advanced toggle buttons into the toolbar. The
 * Checked state of the basic button decides the view mode, and RefreshDefaultProperty copies
 * values between the collections in the direction of the active view before values are read or the
 * view switches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace QueryRewriting
{
    internal sealed partial class ConnectionPropertyGrid : PropertyGrid
    {
        /// <summary>
        /// The grid's own description-pane title label, found by reflection and hidden; its text is
        /// mirrored into helpLink.
        /// </summary>
        protected Label titleLabel;
        /// <summary>
        /// Clickable copy of the title; ViewTitleOnTextChanged keeps its text and ViewTabsOnResize
        /// keeps its position in step with titleLabel.
        /// </summary>
        protected LinkLabel helpLink;
        /// <summary>
        /// The grid's built-in sort buttons; RefreshView shows them only in the advanced view.
        /// </summary>
        protected ToolStripButton sortAlphaButton;
        protected ToolStripButton sortCategoryButton;
        protected ToolStripButton propertyPagesButton;

        /// <summary>
        /// Initializes a new instance of the ConnectionPropertyGrid class using a reflection-based operation.
        /// </summary>
        public ConnectionPropertyGrid()
        {
            // Any reflection failure (for example a field that does not exist) lands in the empty
            // catch, leaving these fields null; later code checks them for null before use.
            try
            {
                var type = this.GetType();

                // The private fields are declared on PropertyGrid itself, and InvokeMember with
                // NonPublic does not reach private fields of a base type, so the lookups must run
                // on that exact type.
                while (type != typeof(PropertyGrid))
                    type = type.BaseType;

                if (type != null && type == typeof(PropertyGrid))
                {
                    // Reads the private description-pane field; it is later cast to Control to
                    // hook its resize and host the link.
                    var viewTabs = type.InvokeMember("doccomment", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (viewTabs != null)
                    {
                        var labelTitle = viewTabs.GetType().InvokeMember("m_labelTitle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, viewTabs, null);
                        if (labelTitle != null && labelTitle is Label)
                        {
                            titleLabel = (Label)labelTitle;
                            titleLabel.TextChanged += ViewTitleOnTextChanged;
                            // Hidden rather than removed, so the grid still updates its text and
                            // TextChanged keeps feeding the link.
                            titleLabel.Visible = false;

                            // Copying the label's text, mnemonic setting and location places the
                            // link exactly where the title was drawn.
                            helpLink = new LinkLabel
                            {
                                Visible = true, 
                                AutoSize = true,
                                UseMnemonic = titleLabel.UseMnemonic,
                                Text = titleLabel.Text, 
                                Location = titleLabel.Location
                            };
                            helpLink.LinkClicked += ViewTitleHelpOnClicked;

                            ((Control)viewTabs).Resize += ViewTabsOnResize;
                            ((Control)viewTabs).Controls.Add(helpLink);
                        }
                    }

                    // The first two entries of the private sort-button array are taken as the
                    // alphabetical and categorized buttons; more than two entries are required.
                    var resetTabs = type.InvokeMember("viewSortButtons", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (resetTabs != null && resetTabs is ToolStripButton[])
                    {
                        if (((ToolStripButton[])resetTabs).Length > 2)
                        {
                            // This is the alphabetical view mode button.
                            sortAlphaButton = ((ToolStripButton[])resetTabs)[0];
                            var alphabeticalMargin = sortAlphaButton.Margin;
                            // Shifts the button right by five pixels, e.g. a left margin of 0
                            // becomes 5; other sides are kept.
                            sortAlphaButton.Margin = new Padding(alphabeticalMargin.Left + 5, alphabeticalMargin.Top, alphabeticalMargin.Right, alphabeticalMargin.Bottom);
                            
                            // This is the categorized view mode button.
                            sortCategoryButton = ((ToolStripButton[])resetTabs)[1];
                            var categorizedMargin = sortCategoryButton.Margin;
                            sortCategoryButton.Margin = new Padding(categorizedMargin.Left + 5, categorizedMargin.Top, categorizedMargin.Right, categorizedMargin.Bottom);
                        }
                    }

                    var viewTabs2 = type.InvokeMember("btnViewPropertyPages", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (viewTabs2 != null && viewTabs2 is ToolStripButton)
                    {
                        propertyPagesButton = (ToolStripButton)viewTabs2;
                    }
                }
            }
            catch (Exception)
            {
            }

            // For every ToolStrip child this builds the view buttons and menu; the fields hold the
            // ones built for the last ToolStrip found.
            foreach (Control control in Controls)
            {
                if (!(control is ToolStrip))
                    continue;

                var toolStrip = (ToolStrip) control;

                // CheckOnClick is off so that TabButtonClick alone sets the Checked states of both
                // view buttons.
                _advancedViewButton = new ToolStripButton
                                     {
                                      Name = @"ToolStripButtonShowAdvancedView",
                                      Text = GetResourceManager().GetString("ButtonShowAdvancedView.Text"),
                                      ToolTipText = GetResourceManager().GetString("ButtonShowAdvancedView.ToolTipText"),
                                      CheckOnClick = false,
                                      Checked = false,
                                     };

                // When the image lookup yields null the button keeps no image.
                var advancedViewImage = (Bitmap) GetResourceManager().GetObject("cc_display_view_advanced.png");
                if (advancedViewImage != null)
                {
                    _advancedViewButton.Image = advancedViewImage;
                }

                _advancedViewButton.Click += TabButtonClick;
                // Each Insert at index 0 pushes earlier items right, so the final order is basic
                // button, separator, advanced button, then the grid's own items.
                toolStrip.Items.Insert(0, _advancedViewButton);

                _separatorView = new ToolStripSeparator
                                 {
                                     Name = @"ToolStripSeparatorBetweenDisplayViews"
                                 };
                toolStrip.Items.Insert(0, _separatorView);

                // Starting checked makes GetViewMode report Normal until the user switches.
                _basicViewButton = new ToolStripButton
                                  {
                                      Name = @"ToolStripButtonShowBasicView",
                                      Text = GetResourceManager().GetString("ButtonShowBasicView.Text"),
                                      ToolTipText = GetResourceManager().GetString("ButtonShowBasicView.ToolTipText"),
                                      CheckOnClick = false,
                                      Checked = true,
                                  };

                var basicViewImage = (Bitmap) GetResourceManager().GetObject("cc_display_view_basic.png");
                if (basicViewImage != null)
                {
                    _basicViewButton.Image = basicViewImage;
                }

                _basicViewButton.Click += TabButtonClick;
                toolStrip.Items.Insert(0, _basicViewButton);

                // CheckOnClick lets the item flip its own Checked state; TogglePasswordOnClick
                // then passes that state on.
                _togglePasswordMenuItem = new ToolStripMenuItem
                                        {
                                            Name = @"ToolStripMenuItemShowPaswordToggle", 
                                            Checked = false, 
                                            CheckOnClick = true, 
                                            Size = new Size(152, 22), 
                                            Text = GetResourceManager().GetString("MenuItemShowPaswordToggle.Text")
                                        };
                _togglePasswordMenuItem.Click += TogglePasswordOnClick;

                _contextMenuStrip = new ContextMenuStrip
                                   {
                                       Name = @"ContextMenuStripEvdeFenConnection",
                                   };
                _contextMenuStrip.Items.AddRange(new ToolStripItem[]
                                               {
                                                   _togglePasswordMenuItem
                                               });
                _contextMenuStrip.Size = new Size(153, 48);   
            }

            // Applies the initial Normal mode to the toolbar before value changes are observed.
            RefreshView();
            PropertyValueChanged += OnPropertyValueChanged;
        }

        private ToolStripButton _basicViewButton = null;
        private ToolStripSeparator _separatorView = null;
        private ToolStripButton _advancedViewButton = null;
        /// <summary>
        /// Holds the last string given to SetConnectionString; ParseConnectionString reads it, and
        /// an empty value clears the provider builder.
        /// </summary>
        [Browsable(false)]
        private string _connectionString = "";
        [Browsable(false)]
        private bool _showAdvancedView = false;
        /// <summary>
        /// Settings string given to SetSourceName; LoadProperties passes it to ConnectionModel.L,
        /// and an empty value yields empty collections.
        /// </summary>
        private string _contextSettings;
        /// <summary>
        /// UpdateGeneratedProperties returns at once while this is null or empty.
        /// </summary>
        private List<string> _generatedProperties;
        private ToolStripMenuItem _togglePasswordMenuItem;
        private ContextMenuStrip _contextMenuStrip;
        /// <summary>
        /// Basic and advanced item collections; ApplyViewMode makes one of them the SelectedObject.
        /// </summary>
        private ConnectionModel.PropertyItemCollection _basicProperties;
        private ConnectionModel.PropertyItemCollection _advancedProperties;
        /// <summary>
        /// Connection-string keys that matched no advanced item, kept so BuildConnectionString can
        /// append them; null when the connection string is empty.
        /// </summary>
        private DbConnectionStringBuilder _providerConnectionStringBuilder;

        /// <summary>
        /// Sizes each ToolStrip to its preferred size before base layout, so the inserted view
        /// buttons fit.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            foreach (Control control in Controls)
            {
                if (!(control is ToolStrip))
                    continue;

                var toolStrip = control as ToolStrip;
                toolStrip.Size = toolStrip.GetPreferredSize(Size.Empty);
            }
            base.OnLayout(levent);
        }

        /// <summary>
        /// Writes advanced item values first, then leftover provider keys. Example: for
        /// "Timeout=30;Extra=1" where only Timeout matched an item, Timeout comes from the item and
        /// extra from the provider builder.
        /// </summary>
        public string BuildConnectionString()
        {
            var connectStringBuilder = new ConnectionStringWriter();
            // GetProperties syncs the active view into the advanced items before collecting them.
            IDictionary<string, string> properties = GetProperties();
            foreach (var propertyName in properties.Keys)
            {
                var caseCorrectProperty = propertyName;
                connectStringBuilder.O(caseCorrectProperty, properties[propertyName]);
            }
            
            if (_providerConnectionStringBuilder != null)
            {
                foreach (string providerPropertyName in _providerConnectionStringBuilder.Keys)
                {
                    // DbConnectionStringBuilder lookups ignore case, so the lowered key still
                    // finds the entry and the output key is written in lower case.
                    string propertyName = providerPropertyName.ToLowerInvariant();
                    if (_providerConnectionStringBuilder.ShouldSerialize(propertyName))
                    {
                        object obj;
                        if (_providerConnectionStringBuilder.TryGetValue(propertyName, out obj))
                        {
                            connectStringBuilder.O(propertyName, _providerConnectionStringBuilder[propertyName] == null
                                                                       ? null
                                                                       : Convert.ToString(_providerConnectionStringBuilder[propertyName], CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            return connectStringBuilder.y();
        }

        /// <summary>
        /// Parses before loading, then LoadProperties rebuilds the collections and parses again
        /// into the new items; with empty settings LoadProperties returns early and the first parse
        /// stands.
        /// </summary>
        public void SetConnectionString(string connectionString)
        {
            _connectionString = connectionString;
            ParseConnectionString();
            LoadProperties();
        }

        protected void RaiseViewModeChanged(ViewModeChangedEventArgs args)
        {
            // Copying the delegate first keeps the null check and the call on the same handler
            // list.
            var handler = ViewModeChanged;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Acts only on a change; true hides the basic button and separator and switches to the
        /// advanced view, false restores them and switches back.
        /// </summary>
        public void SetBasicViewHidden(bool showAdvancedView)
        {
            if (_showAdvancedView != showAdvancedView)
            {
                _showAdvancedView = showAdvancedView;
                UpdateViewButtons(_showAdvancedView);
            }
        }

        public event EventHandler<ViewModeChangedEventArgs> ViewModeChanged;

        /// <summary>
        /// Carries the mode the grid has just switched to.
        /// </summary>
        public sealed class ViewModeChangedEventArgs : EventArgs
        {
            private ViewMode _viewMode;
            
            public ViewModeChangedEventArgs(ViewMode viewMode)
            {
                _viewMode = viewMode;
            }
        }

        private static ResourceManager m_resourceManager = null;

        /// <summary>
        /// Creates the ResourceManager for base name CCPropertyGrid in this assembly on first use
        /// and shares it across all instances.
        /// </summary>
        private static ResourceManager GetResourceManager()
        {
            if (m_resourceManager == null)
            {
                var resourceManagerString = @"CCPropertyGrid";
                var assembly = typeof(ConnectionPropertyGrid).Assembly;

                m_resourceManager = new ResourceManager(resourceManagerString, assembly);
            }

            return m_resourceManager;            
        }

        /// <summary>
        /// PerformClick routes through TabButtonClick, so button states, view, collections and the
        /// event all change together; nothing happens while the button is hidden.
        /// </summary>
        public void ShowBasicView()
        {
            if (_basicViewButton != null && _basicViewButton.Visible)
            {
                _basicViewButton.PerformClick();
            }
        }

        /// <summary>
        /// Same path for the advanced button, gated on Available rather than Visible.
        /// </summary>
        public void ShowAdvancedView()
        {
            if (_advancedViewButton != null && _advancedViewButton.Available)
            {
                _advancedViewButton.PerformClick();
            }
        }

        /// <summary>
        /// Hiding the basic button before calling ShowAdvancedView leaves the advanced view as the
        /// only one offered; showing it first lets ShowBasicView's Visible check pass.
        /// </summary>
        private void UpdateViewButtons(bool showAdvancedView)
        {
            if (showAdvancedView)
            {
                _basicViewButton.Visible = false;
                _separatorView.Visible = false;
                ShowAdvancedView();
            }
            else
            {
                _basicViewButton.Visible = true;
                _separatorView.Visible = true;
                ShowBasicView();
            }
        }

        /// <summary>
        /// Checks the clicked button and sets the other to the inverse, so exactly one is checked.
        /// ApplyViewMode must come after this, because GetViewMode reads the basic button's Checked
        /// state.
        /// </summary>
        private void TabButtonClick(object sender, EventArgs e)
        {
            if (sender is ToolStripButton)
            {
                var item = sender as ToolStripButton;
                item.Checked = true;

                if (item.Equals(_basicViewButton))
                {
                    _advancedViewButton.Checked = !_basicViewButton.Checked;
                    RefreshView();
                    ApplyViewMode();
                    RaiseViewModeChanged(new ViewModeChangedEventArgs(ViewMode.Normal));
                }
                else
                {
                    _basicViewButton.Checked = !_advancedViewButton.Checked;
                    RefreshView();
                    ApplyViewMode();
                    RaiseViewModeChanged(new ViewModeChangedEventArgs(ViewMode.Advanced));
                }
            }
        }

        /// <summary>
        /// Hides every toolbar button except the two view buttons and every separator except the
        /// one between them; in the advanced view the sort buttons are shown again. Ends with
        /// Refresh, which also updates generated-property flags.
        /// </summary>
        private void RefreshView()
        {
            var viewMode = GetViewMode();
            foreach (Control control in Controls)
            {
                if (!(control is ToolStrip))
                    continue;

                var toolStrip = (ToolStrip)control;
                foreach (var toolStripItem in toolStrip.Items)
                {
                    if (toolStripItem is ToolStripButton)
                    {
                        var toolStripButton = (ToolStripButton) toolStripItem;
                        if (!toolStripButton.Equals(_basicViewButton) && !toolStripButton.Equals(_advancedViewButton))
                        {
                            toolStripButton.Visible = false;
                        }

                        if (viewMode == ViewMode.Advanced)
                        {
                            if (sortAlphaButton != null && toolStripButton.Equals(sortAlphaButton))
                            {
                                sortAlphaButton.Visible = true;
                            }

                            if (sortCategoryButton != null && toolStripButton.Equals(sortCategoryButton))
                            {
                                sortCategoryButton.Visible = true;
                            }
                        }
                    }

                    if (!(toolStripItem is ToolStripSeparator))
                        continue;

                    var toolStripSeparator = (ToolStripSeparator) toolStripItem;
                    if (!toolStripSeparator.Equals(_separatorView))
                    {
                        toolStripSeparator.Visible = false;
                    }
                }
            }

            Refresh();
        }

        /// <summary>
        /// Strips leading whitespace from the title, e.g. "  Timeout" becomes "Timeout". The
        /// handler is detached while setting Text so the assignment does not re-enter it, then the
        /// result is copied to the link.
        /// </summary>
        private void ViewTitleOnTextChanged(object sender, EventArgs eventArgs)
        {
            if (titleLabel != null && !String.IsNullOrEmpty(titleLabel.Text))
            {
                if (titleLabel.Text.Length != titleLabel.Text.TrimStart().Length)
                {
                    titleLabel.TextChanged -= ViewTitleOnTextChanged;
                    titleLabel.Text = titleLabel.Text.TrimStart();
                    titleLabel.TextChanged += ViewTitleOnTextChanged;
                }
            }

            if (helpLink != null && titleLabel != null)
                helpLink.Text = titleLabel.Text;
        }

        /// <summary>
        /// Builds a help page address from the built-in HelpURL setting and the current title, then
        /// opens it with Process.Start.
        /// </summary>
        private void ViewTitleHelpOnClicked(object sender, LinkLabelLinkClickedEventArgs linkLabelLinkClickedEventArgs)
        {
            if (helpLink == null || String.IsNullOrEmpty(helpLink.Text))
                return;
            
            try
            {
                // Spaces and asterisks are removed, e.g. a title "Auth Scheme *" becomes
                // "AuthScheme".
                var propertyName = helpLink.Text.Replace(@" ", String.Empty).Replace(@"*", String.Empty).Trim();
                
                var helpUrlString = DriverSettings.GetBuiltInSetting(@"HelpURL");
                // Keeps HelpURL up to its last slash and appends "/{prefix}_p_{name}.htm" with a
                // fixed prefix; a URL with no slash opens nothing. Any failure is reported in a
                // message box together with the exception text.
                if (helpUrlString != null && helpUrlString.LastIndexOf(@"/", StringComparison.Ordinal) != -1)
                    Process.Start(String.Format(helpUrlString.Substring(0, helpUrlString.LastIndexOf(@"/", StringComparison.Ordinal)) + @"/{0}_p_{1}.htm", "RSBServiceNow", propertyName));
            }
            catch (Exception exception)
            {
                MessageBox.Show(MessageFormatter.D(@"The help file cannot be opened.", new object[0]) + @" " + exception.Message);
            }
        }

        /// <summary>
        /// The grid repositions the hidden label on resize; the link follows it.
        /// </summary>
        private void ViewTabsOnResize(object sender, EventArgs eventArgs)
        {
            if (titleLabel != null && helpLink != null)
                helpLink.Location = titleLabel.Location;
        }

        /// <summary>
        /// When the edited row is a ConnectionModel.ItemPropertyDescriptor whose item O() has i()
        /// of string, a non-empty S() and empty O() and D() as strings, the item gets "&lt;Please
        /// Select&gt;". Afterwards values are synced for the active view and the password setting
        /// is reapplied.
        /// </summary>
        private void OnPropertyValueChanged(object sender, PropertyValueChangedEventArgs propertyValueChangedEventArgs)
        {
            if (propertyValueChangedEventArgs.ChangedItem != null 
                && propertyValueChangedEventArgs.ChangedItem.PropertyDescriptor != null
                && propertyValueChangedEventArgs.ChangedItem.PropertyDescriptor is ConnectionModel.ItemPropertyDescriptor)
            {
                var propertyDescriptor = (ConnectionModel.ItemPropertyDescriptor) propertyValueChangedEventArgs.ChangedItem.PropertyDescriptor;
                var descriptor = propertyDescriptor.O();

                if (descriptor.i() == typeof(string)
                    && !String.IsNullOrEmpty(descriptor.S())
                    && String.IsNullOrEmpty(descriptor.O() as string)
                    && String.IsNullOrEmpty(descriptor.D() as string))
                {
                    descriptor.i(@"<Please Select>");
                }
            }

            RefreshDefaultProperty();
            UpdatePasswordVisibility(_togglePasswordMenuItem.Checked);
        }

        private void TogglePasswordOnClick(object sender, EventArgs eventArgs)
        {
            UpdatePasswordVisibility(_togglePasswordMenuItem.Checked);
        }

        /// <summary>
        /// Every grid refresh also reapplies the generated-property flags.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            UpdateGeneratedProperties();
        }

        /// <summary>
        /// Applies the same setting to both collections, then refreshes so the grid redraws masked
        /// or plain text; the default false masks.
        /// </summary>
        private void UpdatePasswordVisibility(bool showPassword = false)
        {
            PasswordPropertyTextVisibility(_basicProperties, showPassword);
            PasswordPropertyTextVisibility(_advancedProperties, showPassword);
            Refresh();
        }

        /// <summary>
        /// Replaces each PasswordPropertyTextAttribute in an item's mr() list with No to show text
        /// or Yes to mask it; items with a null or empty list are skipped.
        /// </summary>
        private void PasswordPropertyTextVisibility(ConnectionModel.PropertyItemCollection connectionProperties, bool showPassword = false)
        {
            if (connectionProperties == null || connectionProperties.Count <= 0)
                return;

            for (int i = 0; i < connectionProperties.Count; i++)
            {
                var propertyDescriptor = connectionProperties.K(i);

                if (propertyDescriptor.mr() == null || propertyDescriptor.mr().Count <= 0)
                    continue;

                for (int j = 0; j < propertyDescriptor.mr().Count; j++)
                {
                    if (propertyDescriptor.mr()[j] is PasswordPropertyTextAttribute)
                    {
                        if (showPassword)
                        {
                            propertyDescriptor.mr()[j] = PasswordPropertyTextAttribute.No;
                        }
                        else
                        {
                            propertyDescriptor.mr()[j] = PasswordPropertyTextAttribute.Yes;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies from the visible collection to the other one: basic to advanced in Normal,
        /// advanced to basic in Advanced.
        /// </summary>
        private void RefreshDefaultProperty()
        {
            var viewMode = GetViewMode();
            if (viewMode == ViewMode.Normal)
            {
                SyncBasicToAdvanced();
            }
            else if (viewMode == ViewMode.Advanced)
            {
                SyncAdvancedToBasic();
            }
        }

        /// <summary>
        /// For each basic item, finds the advanced item via n(j()) and skips it when
        /// y(normalProperty) is false, no match exists or either D() is null.
        /// </summary>
        private void SyncBasicToAdvanced()
        {
            if (_basicProperties == null || _advancedProperties == null)
                return;

            for (var i = 0; i < _basicProperties.Count; i++)
            {
                var normalProperty = _basicProperties.K(i);
                var descriptor = _advancedProperties.n(normalProperty.j());
                if (!_basicProperties.y(normalProperty) || descriptor == null)
                    continue;

                if (normalProperty.D() == null || descriptor.D() == null)
                    continue;

                // With empty S() the comparison is ordinal, otherwise case-insensitive: basic
                // "True" and advanced "true" count as equal when S() is set, so nothing is copied,
                // but differ when it is empty.
                var comparison = String.IsNullOrEmpty(normalProperty.S()) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

                // A modified basic value is carried over to the corresponding advanced property.
                if (!String.Equals(Convert.ToString(normalProperty.D(), CultureInfo.InvariantCulture), Convert.ToString(descriptor.D(), CultureInfo.InvariantCulture), comparison))
                {
                    descriptor.i(normalProperty.D());
                }
            }
        }

        /// <summary>
        /// For each advanced item, FindProperty chooses the basic item; pairs with a null D() or
        /// equal values (same comparison rule as SyncBasicToAdvanced) are skipped, and every
        /// remaining mismatch ends with the basic item set via i(descriptor.D()).
        /// </summary>
        private void SyncAdvancedToBasic()
        {
            if (_basicProperties == null || _advancedProperties == null)
                return;

            for (var i = 0; i < _advancedProperties.Count; i++)
            {
                var descriptor = _advancedProperties.K(i);
                var normalProperty = FindProperty(descriptor);
                if (normalProperty == null)
                    continue;

                if (descriptor.D() == null || normalProperty.D() == null)
                    continue;

                var comparison = String.IsNullOrEmpty(normalProperty.S()) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                if (String.Equals(Convert.ToString(descriptor.D(), CultureInfo.InvariantCulture), Convert.ToString(normalProperty.D(), CultureInfo.InvariantCulture), comparison))
                {
                    continue;
                }

                if (String.IsNullOrEmpty(normalProperty.S()))
                {
                    normalProperty.i(descriptor.D());
                    continue;
                }

                if (ConnectionModel.L(descriptor.D() as string, normalProperty.S()))
                {
                    normalProperty.i(descriptor.D());
                    continue;
                }
            
                normalProperty.i(descriptor.D());
            }
        }

        /// <summary>
        /// Syncs first, then collects each advanced item whose D() string is non-empty and not
        /// "&lt;Please Select&gt;" (trimmed, case ignored), keyed by j(). Dictionary.Add throws if
        /// two items share the same j().
        /// </summary>
        private IDictionary<string, string> GetProperties()
        {
            RefreshDefaultProperty();

            var properties = new Dictionary<string, string>();
            if (_advancedProperties == null)
                return properties;

            for (var i = 0; i < _advancedProperties.Count; i++)
            {
                var descriptor = _advancedProperties.K(i);
                if (descriptor.D() == null)
                    continue;

                var propertyValue = Convert.ToString(descriptor.D(), CultureInfo.InvariantCulture);
                if (String.IsNullOrEmpty(propertyValue) || String.Equals(propertyValue.Trim(), @"<Please Select>", StringComparison.OrdinalIgnoreCase))
                    continue;

                properties.Add(descriptor.j(), propertyValue);
            }

            return properties;
        }

        /// <summary>
        /// Empty settings give empty collections and no selected object. Otherwise
        /// ConnectionModel.L parses the settings, L() and m() yield the basic and advanced
        /// collections, each gets A(this) and its default property set, then the view is applied
        /// and the stored connection string is parsed into the new items.
        /// </summary>
        private void LoadProperties()
        {
            if (String.IsNullOrEmpty(_contextSettings))
            {
                _basicProperties = new ConnectionModel.PropertyItemCollection();
                _advancedProperties = new ConnectionModel.PropertyItemCollection();
                SelectedObject = null;
                return;
            }

            ConnectionModel connectionModel = new ConnectionModel();
            connectionModel.L(_contextSettings);

            _basicProperties = connectionModel.L();
            _basicProperties.A(this);
            LinkPropertiesToTarget(_basicProperties);

            _advancedProperties = connectionModel.m();
            _advancedProperties.A(this);
            LinkPropertiesToTarget(_advancedProperties);

            // Clearing SelectedObject first makes ApplyViewMode's assignment load the new
            // collection into the grid.
            SelectedObject = null;
            ApplyViewMode();
            ParseConnectionString();
        }

        /// <summary>
        /// Sets the collection's DefaultPropertyAttribute to point at the first item's j() by
        /// writing the attribute's private "name" field. An empty collection, a missing attribute
        /// or a missing field leaves it unchanged, and exceptions are ignored.
        /// </summary>
        private void LinkPropertiesToTarget(ConnectionModel.PropertyItemCollection properties)
        {
            try
            {
                if (properties.Count <= 0)
                    return;

                var descriptor = properties.K(0);
                var targetTypename = descriptor.j();
                var attributes = TypeDescriptor.GetAttributes(properties);

                var attribute = (DefaultPropertyAttribute) attributes[typeof (DefaultPropertyAttribute)];
                if (attribute == null) 
                    return;

                var propertyValue = attribute.Name;

                var fieldInfo = attribute.GetType().GetField(@"name", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo == null) 
                    return;

                var fieldValue = fieldInfo.GetValue(attribute) as string;
                fieldInfo.SetValue(attribute, targetTypename);

                var revisedFieldValue = fieldInfo.GetValue(attribute) as string;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads pairs from ConnectionStringReader via A() until it returns null, rewrites them
        /// with ConnectionStringWriter, and loads the result into a DbConnectionStringBuilder for
        /// case-insensitive key access.
        /// </summary>
        private void ParseConnectionString()
        {
            if (String.IsNullOrEmpty(_connectionString))
            {
                _providerConnectionStringBuilder = null;
                return;
            }

            ConnectionStringReader connectionString = new ConnectionStringReader(_connectionString);
            ConnectionStringWriter connectionStringDescriptors = new ConnectionStringWriter();
            for (ConnectionStringPair arg = null; (arg = connectionString.A()) != null; )
            {
                connectionStringDescriptors.O(arg.r, arg.f);
            }

            _providerConnectionStringBuilder = new DbConnectionStringBuilder();
            ConnectionStringWriter connectionStringBuilder = new ConnectionStringWriter();

            DbConnectionStringBuilder basicConnectionBuilder = new DbConnectionStringBuilder
            {
                ConnectionString = connectionStringDescriptors.y()
            };

            // With no advanced items, every key except those with empty or "auto" values goes to
            // the provider builder.
            if (_advancedProperties == null || (_advancedProperties.Count <= 0))
            {
                foreach (var providerPropertyName in basicConnectionBuilder.Keys)
                {
                    var propertyName = (string)providerPropertyName;
                    string arg2 = ((string) propertyName).ToLowerInvariant();
                    
                    object obj = null;
                    if (basicConnectionBuilder.ShouldSerialize(arg2) && basicConnectionBuilder.TryGetValue(arg2, out obj))
                    {
                        var propertyValue = basicConnectionBuilder[arg2] == null
                                            ? null
                                            : Convert.ToString(basicConnectionBuilder[arg2], CultureInfo.InvariantCulture);

                        if (String.IsNullOrEmpty(propertyValue) || String.Equals(propertyValue.Trim(), @"auto", StringComparison.OrdinalIgnoreCase))
                            continue;

                        connectionStringBuilder.O(arg2, propertyValue);
                    }
                }

                _providerConnectionStringBuilder.ConnectionString = connectionStringBuilder.y();
                return;
            }

            // Counts keys assigned to advanced items, so the basic view is synced only if at least
            // one was.
            int cmap = 0;
            foreach (var providerPropertyName in basicConnectionBuilder.Keys)
            {
                var propertyName = (string) providerPropertyName;
                var propertyValue = ((string) propertyName).ToLowerInvariant();

                // The lowered key has its spaces removed before w and n look it up, e.g. "Auth
                // Scheme" is looked up as "authscheme".
                var matched = _advancedProperties.w(((string) propertyValue).Replace(@" ", String.Empty));
                if (matched)
                {
                    var property = _advancedProperties.n(((string) propertyValue).Replace(@" ", String.Empty));
                    
                    object objectValue = null;
                    if (basicConnectionBuilder.ShouldSerialize(propertyValue) && basicConnectionBuilder.TryGetValue(propertyValue, out objectValue))
                    {
                        var stringValue = objectValue == null
                                          ? null
                                          : Convert.ToString(objectValue, CultureInfo.InvariantCulture);

                        // "auto" on an item with i() of string becomes "<Please Select>"; other
                        // types receive the raw value. Example: "Auth
                        // Scheme=auto;Timeout=30;Extra=1" sets a string AuthScheme item to
                        // "<Please Select>", Timeout to 30, and keeps only extra=1 for the
                        // provider builder if Extra matched no item.
                        if (!String.IsNullOrEmpty(stringValue) && String.Equals(stringValue.Trim(), @"auto", StringComparison.OrdinalIgnoreCase))
                        {
                            if (property.i() == typeof(string))
                            {
                                property.i(@"<Please Select>");
                            }
                            else
                            {
                                property.i(objectValue);
                            }
                        }
                        else
                        {
                            property.i(objectValue);
                        }
                        cmap++;
                    }
                }
                else
                {
                    // Unmatched keys are kept for BuildConnectionString unless their value is
                    // empty or "auto".
                    object objectValue = null;
                    if (basicConnectionBuilder.ShouldSerialize(propertyValue) && basicConnectionBuilder.TryGetValue(propertyValue, out objectValue))
                    {
                        var stringValue = basicConnectionBuilder[propertyValue] == null
                                          ? null
                                          : Convert.ToString(basicConnectionBuilder[propertyValue], CultureInfo.InvariantCulture);

                        if (String.IsNullOrEmpty(stringValue) || String.Equals(stringValue.Trim(), @"auto", StringComparison.OrdinalIgnoreCase))
                            continue;

                        connectionStringBuilder.O(propertyValue, stringValue);
                    }
                }
            }

            _providerConnectionStringBuilder.ConnectionString = connectionStringBuilder.y();
            if (cmap > 0)
                SyncAdvancedToBasic();

            Refresh();
        }

        /// <summary>
        /// Among the basic items returned by Q(j()), returns the first that IsExact accepts, or
        /// null if none does.
        /// </summary>
        private ConnectionModel.PropertyItem FindProperty(ConnectionModel.PropertyItem advanceProperty)
        {
            foreach (ConnectionModel.PropertyItem normalProperty in _basicProperties.Q(advanceProperty.j()))
            {
                if (IsExact(normalProperty))
                    return normalProperty;
            }
            return null;
        }

        /// <summary>
        /// Returns true when y() is empty. Otherwise it takes the basic item c(y()) and its
        /// advanced counterpart, compares the property's b() with that counterpart's D() ignoring
        /// case, and on a match repeats the test on that basic item, so the whole chain of y()
        /// links must match.
        /// </summary>
        private bool IsExact(ConnectionModel.PropertyItem property)
        {
            if (String.IsNullOrEmpty(property.y()))
                return true;
            
            ConnectionModel.PropertyItem normalProperty = _basicProperties.c(property.y());
            ConnectionModel.PropertyItem advanceProperty = _advancedProperties.n(normalProperty.j());
            var valueBasic = property.b();
            var valueOptional = advanceProperty.D();
            if (valueBasic != null
                && valueOptional != null
                && String.Equals(Convert.ToString(valueBasic, CultureInfo.InvariantCulture), Convert.ToString(valueOptional, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase))
            {
                return IsExact(normalProperty);
            }
            return false;
        }

        /// <summary>
        /// Reports Advanced when no basic button was built (no ToolStrip found); otherwise the
        /// basic button's Checked state decides.
        /// </summary>
        public ViewMode GetViewMode()
        {
            return _basicViewButton == null
                       ? ViewMode.Advanced
                       : (_basicViewButton.Checked ? ViewMode.Normal : ViewMode.Advanced);
        }

        /// <summary>
        /// Storing the settings and reloading rebuilds both collections and reapplies the stored
        /// connection string.
        /// </summary>
        public void SetSourceName(string contextSettings)
        {
            _contextSettings = contextSettings;
            LoadProperties();
        }

        /// <summary>
        /// Calls S(bool) on every item of both collections with whether its lower-cased j() is in
        /// the list.
        /// </summary>
        private void UpdateGeneratedProperties()
        {
            if (_generatedProperties == null || (_generatedProperties.Count <= 0))
                return;

            if (_basicProperties != null && (_basicProperties.Count > 0))
            {
                for (int i = 0; i < _basicProperties.Count; i++)
                {
                    ConnectionModel.PropertyItem normalProperty = _basicProperties.K(i);
                    normalProperty.S(_generatedProperties.Contains(normalProperty.j().ToLower()));
                }
            }

            if (_advancedProperties != null && (_advancedProperties.Count > 0))
            {
                for (int i = 0; i < _advancedProperties.Count; i++)
                {
                    ConnectionModel.PropertyItem normalProperty = _advancedProperties.K(i);
                    normalProperty.S(_generatedProperties.Contains(normalProperty.j().ToLower()));
                }
            }
        }

        /// <summary>
        /// Normal shows the basic items unsorted; Advanced shows the advanced items by category.
        /// Values are synced for the new mode before the final refresh.
        /// </summary>
        private void ApplyViewMode()
        {
            var provider = GetViewMode();
            if (provider == ViewMode.Normal)
            {
                PropertySort = PropertySort.NoSort;
                SelectedObject = _basicProperties;
            }
            else if (provider == ViewMode.Advanced)
            {
                PropertySort = PropertySort.Categorized;
                SelectedObject = _advancedProperties;
            }

            RefreshDefaultProperty();
            Refresh();
        }
    }
}
