/*
 * A WinForms PropertyGrid that edits a connection string through two property bags, a basic one
 * and an advanced one, and lets the user switch between them with toolbar buttons it adds itself.
 * SetConnectionString parses a definition into both bags, and the ConnectionString setter overlays
 * actual values onto the advanced bag. Keys that match no advanced property are kept aside in a
 * DbConnectionStringBuilder. Edits in the visible bag are copied into the other one on each value
 * change, view switch and read. The ConnectionString getter rebuilds the string from the advanced
 * values plus the kept-aside keys.
 */
namespace Compression
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Text;
    using System.Windows.Forms;

    internal sealed partial class ConnectionPropertyGrid : PropertyGrid
    {
        /// <summary>
        /// Holds the PropertyGrid's private title label, which is found by reflection in the
        /// constructor. It stays hidden and its text is mirrored into HelpLink, so null here means
        /// the reflection lookup failed.
        /// </summary>
        protected Label TitleLabel;
        /// <summary>
        /// Clickable copy of the title, placed at the title label's location inside the same
        /// description control, so clicking the property name opens its help page.
        /// </summary>
        protected LinkLabel HelpLink;
        /// <summary>
        /// The grid's built-in sort buttons. UpdateToolStripButtons hides them in the basic view
        /// and shows them again in the advanced view.
        /// </summary>
        protected ToolStripButton SortAlphaButton, SortCategoryButton;
        /// <summary>
        /// Created only when the grid contains a ToolStrip. Their Checked states are kept opposite,
        /// and basicViewButton.Checked alone decides the current view in GetDisplayView.
        /// </summary>
        private ToolStripButton basicViewButton = null, advancedViewButton = null;
        protected ToolStripButton PropertyPagesButton;
        /// <summary>
        /// Sits between the two view buttons. It is the only separator UpdateToolStripButtons
        /// leaves visible, and it is hidden together with the basic button.
        /// </summary>
        private ToolStripSeparator viewSeparator = null;
        [Browsable(false)]
        private string connectionString = "";
        [Browsable(false)]
        private bool basicViewHidden = false;
        /// <summary>
        /// Backing field for the lazily created Resources property.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// Raised after a view button click, once the grid already shows the newly selected bag.
        /// </summary>
        public event EventHandler<ViewChangedEventArgs> ViewChanged;

        /// <summary>
        /// Creates the manager for the "CCPropertyGrid" resources of this assembly on first use,
        /// then reuses it. All toolbar texts, tooltips and images come from it.
        /// </summary>
        private static ResourceManager Resources
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("CCPropertyGrid", typeof(ConnectionPropertyGrid).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// Reading the property does not return the stored connectionString field. It rebuilds a
        /// string from the edited property values instead.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                ConnectionStringComposer composer = new ConnectionStringComposer();
                // GetPropertyValues first synchronizes the two views, so edits made in the basic
                // view are included here.
                IDictionary<string,string> values = GetPropertyValues();
                foreach (string key in values.Keys) {
                  string entryValue = values[key];
                  composer.c(key, entryValue);
                }
                // Keys that matched no advanced property are appended after the known ones. They
                // are keyed in lower case as ApplyConnectionString stored them, and only when the
                // builder reports them as set.
                if (this.additionalProperties != null) {
                  foreach (string additionalKey in this.additionalProperties.Keys) {
                    string name = additionalKey.ToLowerInvariant();
                    object current;
                    if (this.additionalProperties.ShouldSerialize(name) && this.additionalProperties.TryGetValue(name, out current)) {
                        composer.c(name, this.additionalProperties[name] == null ? null : System.Convert.ToString(this.additionalProperties[name], System.Globalization.CultureInfo.InvariantCulture)); 
                    } 
                  }
                }
                string result = composer.j();
                return result;
            }
            set
            {
                // Order matters: the values are first applied to the current bags, then
                // LoadProperties reparses the definition into fresh bags. With a non-empty
                // definition, it calls ApplyConnectionString again so the new bags receive the
                // values.
                this.connectionString = value;
                ApplyConnectionString();
                LoadProperties();
            }
        }

        /// <summary>
        /// Write-only switch. Repeated writes of the same value are ignored, and a real change also
        /// switches the active view through a simulated button click.
        /// </summary>
        public bool BasicViewHidden
        {
            set
            {
                if (basicViewHidden != value)
                {
                    basicViewHidden = value;
                    UpdateBasicViewVisibility(basicViewHidden);
                }
            }
        }

        /// <summary>
        /// Uses reflection on the base PropertyGrid's private fields to take over its title label
        /// and toolbar buttons. It then adds its own basic, advanced and separator items at the
        /// front of the toolbar.
        /// </summary>
        public ConnectionPropertyGrid()
        {
            try {
                Type gridType = GetType();
                // Walks up the inheritance chain to the PropertyGrid type, because private fields
                // must be read from the type that declares them.
                while (gridType != typeof(PropertyGrid)) {
                    gridType = gridType.BaseType;
                }
                if (gridType != null && gridType == typeof(PropertyGrid)) {
                    // The private doccomment field holds the description area. Its m_labelTitle is
                    // read next, and the HelpLink is added to that same control.
                    object docComment = gridType.InvokeMember("doccomment", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (docComment != null) {
                        object titleLabel = docComment.GetType().InvokeMember("m_labelTitle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, docComment, null);
                        if (titleLabel != null && titleLabel is Label) {
                            TitleLabel = (Label)titleLabel;
                            TitleLabel.TextChanged += new EventHandler(OnTitleTextChanged);
                            // The original label is hidden and HelpLink takes its place. Its text,
                            // location and mnemonic setting are copied from the label.
                            TitleLabel.Visible = false;
                            HelpLink = new LinkLabel();
                            HelpLink.Visible = true;
                            HelpLink.AutoSize = true;
                            HelpLink.UseMnemonic = TitleLabel.UseMnemonic;
                            HelpLink.Text = TitleLabel.Text;
                            HelpLink.Location = TitleLabel.Location;
                            HelpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnHelpLinkClicked);
                            ((Control)docComment).Resize += new EventHandler(OnDocCommentResize);
                            ((Control)docComment).Controls.Add(HelpLink);
                        }
                    }
            // The sort buttons are adopted only when the private array has more than two entries.
            // Index 0 is taken as the alphabetical button and index 1 as the categorized one, and
            // each gets 5 extra pixels of left margin.
            object sortButtons = gridType.InvokeMember("viewSortButtons", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
            if (sortButtons != null && sortButtons is ToolStripButton[])
            {
                if (((ToolStripButton[])sortButtons).Length > 2)
                {
                    SortAlphaButton = ((ToolStripButton[])sortButtons)[0];
                    Padding alphaMargin = SortAlphaButton.Margin;
                    SortAlphaButton.Margin = new Padding(alphaMargin.Left + 5, alphaMargin.Top, alphaMargin.Right, alphaMargin.Bottom);
                    SortCategoryButton = ((ToolStripButton[])sortButtons)[1];
                    Padding categoryMargin = SortCategoryButton.Margin;
                    SortCategoryButton.Margin = new Padding(categoryMargin.Left + 5, categoryMargin.Top, categoryMargin.Right, categoryMargin.Bottom);
                }
            }
            object pagesButton = gridType.InvokeMember("btnViewPropertyPages", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
            if (pagesButton != null && pagesButton is ToolStripButton)
            {
                PropertyPagesButton = (ToolStripButton)pagesButton;
            }
          }
        } catch (System.Exception) {
        }

        foreach (Control control in Controls)
        {
            if (control is ToolStrip)
            {
                ToolStrip toolStrip = (ToolStrip)control;
                // Each item is inserted at index 0, so the last one inserted comes first. The
                // final order is the basic button, the separator, the advanced button, then the
                // grid's own items.
                advancedViewButton = new ToolStripButton();
                advancedViewButton.Name = "ToolStripButtonShowAdvancedView";
                advancedViewButton.Text = Resources.GetString("ButtonShowAdvancedView.Text");
                advancedViewButton.ToolTipText = Resources.GetString("ButtonShowAdvancedView.ToolTipText");
                advancedViewButton.CheckOnClick = false;
                advancedViewButton.Checked = false;
                // A missing image resource leaves the button with text only, because the Image is
                // assigned only when GetObject returned something.
                Image advancedImage = (Bitmap)Resources.GetObject("cc_display_view_advanced.png");
                if (advancedImage != null)
                {
                    advancedViewButton.Image = advancedImage;
                }
                advancedViewButton.Click += new EventHandler(OnViewButtonClick);
                toolStrip.Items.Insert(0, advancedViewButton);
                viewSeparator = new ToolStripSeparator();
                viewSeparator.Name = "ToolStripSeparatorBetweenDisplayViews";
                toolStrip.Items.Insert(0, viewSeparator);
                basicViewButton = new ToolStripButton();
                basicViewButton.Name = "ToolStripButtonShowBasicView";
                basicViewButton.Text = Resources.GetString("ButtonShowBasicView.Text");
                basicViewButton.ToolTipText = Resources.GetString("ButtonShowBasicView.ToolTipText");
                basicViewButton.CheckOnClick = false;
                // The basic view is the starting view: its button starts checked and the advanced
                // one unchecked.
                basicViewButton.Checked = true;
                Image basicImage = (Bitmap)Resources.GetObject("cc_display_view_basic.png");
                if (basicImage != null)
                {
                    basicViewButton.Image = basicImage;
                }
                basicViewButton.Click += new EventHandler(OnViewButtonClick);
                toolStrip.Items.Insert(0, basicViewButton);
        // The password toggle and its context menu are created only inside this ToolStrip branch,
        // alongside the view buttons. CheckOnClick lets the item's Checked state drive
        // ApplyPasswordVisibility.
        showPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        showPasswordMenuItem.Name = "ToolStripMenuItemShowPaswordToggle";
        showPasswordMenuItem.Checked = false;
        showPasswordMenuItem.CheckOnClick = true;
        showPasswordMenuItem.Size = new System.Drawing.Size(152, 22);
        showPasswordMenuItem.Text = Resources.GetString("MenuItemShowPaswordToggle.Text");
        showPasswordMenuItem.Click += new System.EventHandler(OnShowPasswordClick);
        contextMenu = new ContextMenuStrip();
        contextMenu.Name = "ContextMenuStripEvdeFenConnection";
        contextMenu.Items.AddRange(new ToolStripItem[] {
                                                  showPasswordMenuItem});
        contextMenu.Size = new System.Drawing.Size(153, 48);
            }
        }
        // Hides the grid's other toolbar buttons for the initial basic view.
        UpdateToolStripButtons();

        // The handler keeps the basic and advanced bags in step after every edit made in the grid.
        PropertyValueChanged += new PropertyValueChangedEventHandler(HandlePropertyValueChanged);
        }

        /// <summary>
        /// Each ToolStrip is resized to its preferred size before the base layout runs, so the
        /// buttons added in the constructor fit the bar.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs a)
        {
            foreach (Control control in Controls)
            {
                if (control is ToolStrip)
                {
                    ToolStrip toolStrip = control as ToolStrip;
                    toolStrip.Size = toolStrip.GetPreferredSize(Size.Empty);
                }
            }
            base.OnLayout(a);
        }

        /// <summary>
        /// Carries the view that became active when ViewChanged is raised.
        /// </summary>
        public sealed class ViewChangedEventArgs : System.EventArgs
        {
            private DisplayView view;

            public ViewChangedEventArgs(DisplayView view)
            {
                this.view = view;
            }
        }
        /// <summary>
        /// The handler is copied to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnViewChanged(ViewChangedEventArgs args)
        {
            EventHandler<ViewChangedEventArgs> handler = ViewChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Does nothing when the basic button was never created or is hidden by BasicViewHidden.
        /// </summary>
        public void ClickBasicView() 
        {
            if (basicViewButton!=null && basicViewButton.Visible)
            {
                basicViewButton.PerformClick();
            }
        }

        /// <summary>
        /// Checks Available rather than Visible. PerformClick goes through OnViewButtonClick, so
        /// the view switch and the ViewChanged event happen exactly as for a user click.
        /// </summary>
        public void ClickAdvancedView() 
        {
            if (advancedViewButton != null && advancedViewButton.Available) 
            {
                advancedViewButton.PerformClick();
            }
        }

        /// <summary>
        /// Requires the view buttons and separator to exist, because it uses them without null
        /// checks. Hiding also forces the advanced view, and showing returns to the basic view.
        /// </summary>
        private void UpdateBasicViewVisibility(bool hidden)
        {
            if (hidden)
            {
                basicViewButton.Visible = false;
                viewSeparator.Visible = false;
                ClickAdvancedView();
            }
            else
            {
                basicViewButton.Visible = true;
                viewSeparator.Visible = true;
                ClickBasicView();
            }
        }

        /// <summary>
        /// Handles both view buttons. The clicked button becomes checked and the other is set to
        /// the opposite, so they never disagree. The order of the steps matters: the toolbar is
        /// updated before the bag is swapped, and ViewChanged is raised last.
        /// </summary>
        private void OnViewButtonClick(object sender, EventArgs e)
        {
            if (sender is ToolStripButton)
            {
                ToolStripButton button = (sender as ToolStripButton);
                button.Checked = true;
                if (button.Equals(basicViewButton))
                {
                    advancedViewButton.Checked = !basicViewButton.Checked;
                    UpdateToolStripButtons();
                    ShowCurrentView();
                    OnViewChanged(new ViewChangedEventArgs(DisplayView.Basic));
                }
                else
                {
                    basicViewButton.Checked = !advancedViewButton.Checked;
                    UpdateToolStripButtons();
                    ShowCurrentView();
                    OnViewChanged(new ViewChangedEventArgs(DisplayView.Advanced));
                }
            }
        }

        /// <summary>
        /// Hides every toolbar button except the two view buttons, including the property pages
        /// button, then shows the sort buttons again only in the advanced view. Every separator
        /// except viewSeparator is also hidden. Running this after each view change keeps the bar
        /// matched to the view.
        /// </summary>
        private void UpdateToolStripButtons()
        {
            DisplayView view = GetDisplayView();
            foreach (Control control in Controls)
            {
                if (control is ToolStrip)
                {
                    ToolStrip toolStrip = (ToolStrip)control;
                    foreach (object item in toolStrip.Items)
                    {
                        if (item is ToolStripButton)
                        {
                            ToolStripButton button = (ToolStripButton)item;
                            if (!(button.Equals(basicViewButton) || button.Equals(advancedViewButton)))
                            {
                                button.Visible = false;
                            }
                            if (view == DisplayView.Advanced)
                            {
                                if (this.SortAlphaButton != null && button.Equals(this.SortAlphaButton))
                                {
                                    this.SortAlphaButton.Visible = true;
                                }
                                if (this.SortCategoryButton != null && button.Equals(this.SortCategoryButton))
                                {
                                    this.SortCategoryButton.Visible = true;
                                }
                            }
                        }
                        if (item is ToolStripSeparator)
                        {
                            ToolStripSeparator separator = (ToolStripSeparator)item;
                            if (!separator.Equals(this.viewSeparator))
                            {
                                separator.Visible = false;
                            }
                        }
                    }
                }
            }
            // Refresh is overridden, so this also reapplies the item flags.
            Refresh();
        }

        private System.Windows.Forms.ToolStripMenuItem showPasswordMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        /// <summary>
        /// Bags produced by ConnectionStringParser from the definition. When the definition is
        /// empty they are empty bags, and they are null only before the first load.
        /// </summary>
        private ConnectionStringParser.PropertyBag basicProperties, advancedProperties;
        /// <summary>
        /// Connection string keys that matched no advanced property and whose value was neither
        /// empty nor "auto". The getter appends them so they are not lost.
        /// </summary>
        private System.Data.Common.DbConnectionStringBuilder additionalProperties;
        /// <summary>
        /// The definition text parsed by LoadProperties. It is stored separately from
        /// connectionString.
        /// </summary>
        private string definition;
        /// <summary>
        /// Lower-cased names compared against each item's X() in UpdateItemFlags. When it is null
        /// or empty, flagging is skipped.
        /// </summary>
        private System.Collections.Generic.List<System.String> flaggedNames ;

        /// <summary>
        /// Removes leading whitespace that the grid puts into the title. The handler is detached
        /// while it rewrites the text, otherwise the assignment would fire TextChanged and run this
        /// method again.
        /// </summary>
        private void OnTitleTextChanged(object sender, EventArgs e)
        {
            if (this.TitleLabel != null && !string.IsNullOrEmpty(this.TitleLabel.Text))
            {
                if (this.TitleLabel.Text.Length != this.TitleLabel.Text.TrimStart().Length)
                {
                    this.TitleLabel.TextChanged -= new System.EventHandler(this.OnTitleTextChanged);//Remove the leading spaces
                    this.TitleLabel.Text = this.TitleLabel.Text.TrimStart();
                    this.TitleLabel.TextChanged += new System.EventHandler(this.OnTitleTextChanged);

                }
            }
            if (HelpLink != null && this.TitleLabel != null)
            {
                // Keeps the visible link in step with the hidden label it replaces.
                HelpLink.Text = this.TitleLabel.Text;
            }
        }

        /// <summary>
        /// Builds a help page address from the property name shown in the link. For example, the
        /// title "Auth Scheme *" gives "AuthScheme". Everything in the configured HelpURL up to its
        /// last '/' is kept, then "/RSBAzureActiveDirectory_p_AuthScheme.htm" is appended and
        /// opened with Process.Start.
        /// </summary>
        private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
                string propertyName = "";
                if (this.HelpLink != null && !string.IsNullOrEmpty(this.HelpLink.Text))
                {
                    try
                    {
                        propertyName = this.HelpLink.Text.Replace("*", "").Replace(" ", "").Trim();
                string helpUrl = ConfigLookup.J("HelpURL");
                // A HelpURL that is missing or contains no '/' opens nothing.
                if (helpUrl != null && helpUrl.LastIndexOf("/") != -1)
                {
                    System.Diagnostics.Process.Start(string.Format(helpUrl.Substring(0, helpUrl.LastIndexOf("/")) + "/{0}_p_{1}.htm", "RSBAzureActiveDirectory", propertyName));
                }
                    } catch (System.Exception ex) {
                        // Failures from the lookup or from starting the process are reported in a
                        // message box, not thrown.
                        System.Windows.Forms.MessageBox.Show(ResourceFormatter.a("The help file cannot be opened.") + " " + ex.Message);
                    }
                }
        }

        private void OnDocCommentResize(object sender, EventArgs e)
        {
            if (HelpLink != null && this.TitleLabel != null)
            {
                HelpLink.Location = this.TitleLabel.Location;
            }
        }

        /// <summary>
        /// After an edit, a string-typed item whose a() is set but whose c() and l() are both empty
        /// gets the "&lt;Please Select&gt;" placeholder. GetPropertyValues later skips that text,
        /// so such an entry stays out of the composed string.
        /// </summary>
        private void HandlePropertyValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem != null && e.ChangedItem.PropertyDescriptor != null && e.ChangedItem.PropertyDescriptor is ConnectionStringParser.ItemPropertyDescriptor)
            {
                ConnectionStringParser.ItemPropertyDescriptor descriptor = (ConnectionStringParser.ItemPropertyDescriptor)e.ChangedItem.PropertyDescriptor;
                ConnectionStringParser.PropertyItem item = descriptor.e();
                if (item.v() == typeof(string) && !string.IsNullOrEmpty(item.a()) && string.IsNullOrEmpty(item.c() as string) && string.IsNullOrEmpty(item.l() as string))
                {
                    item.D("<Please Select>");
                }
            }
            // The edit is first copied to the other view. The password masking is then reapplied
            // to both bags, which also refreshes the grid.
            SynchronizeViews();
            ApplyPasswordVisibility(showPasswordMenuItem.Checked);
        }

        /// <summary>
        /// CheckOnClick has already flipped Checked before this runs, so the new state is applied
        /// directly.
        /// </summary>
        private void OnShowPasswordClick(object sender, EventArgs e)
        {
            ApplyPasswordVisibility(showPasswordMenuItem.Checked);
        }

        /// <summary>
        /// Every refresh, including the ones made by the view and password code, reapplies the
        /// flags from flaggedNames.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            UpdateItemFlags();
        }

        /// <summary>
        /// Both bags are updated so that the masking state holds whichever view is shown. The
        /// refresh is needed to redraw the values.
        /// </summary>
        private void ApplyPasswordVisibility(bool showPasswords)
        {
            SetPasswordMasking(basicProperties, showPasswords);
            SetPasswordMasking(advancedProperties, showPasswords);
            Refresh();
        }

        /// <summary>
        /// Swaps each PasswordPropertyTextAttribute in an item's Tv() list for the shared No
        /// instance (show) or Yes instance (mask). Items without that attribute are left alone, and
        /// a null or empty bag does nothing.
        /// </summary>
        private void SetPasswordMasking(ConnectionStringParser.PropertyBag bag, bool showPasswords)
        {
            if (bag != null && bag.Count > 0)
            {
                for (int itemIndex = 0; itemIndex < bag.Count; itemIndex++)
                {
                    ConnectionStringParser.PropertyItem item = bag.i(itemIndex);
                    if (item.Tv() != null && item.Tv().Count > 0)
                    {
                        for (int attributeIndex = 0; attributeIndex < item.Tv().Count; attributeIndex++)
                        {
                            if (item.Tv()[attributeIndex] is PasswordPropertyTextAttribute)
                            {
                                if (showPasswords)
                                {
                                    item.Tv()[attributeIndex] = PasswordPropertyTextAttribute.No;
                                }
                                else
                                {
                                    item.Tv()[attributeIndex] = PasswordPropertyTextAttribute.Yes;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies values from the view currently shown to the hidden one, since the shown view is
        /// the one the user edits.
        /// </summary>
        private void SynchronizeViews()
        {
            DisplayView view = GetDisplayView();
            if (view == DisplayView.Basic)
            {
                SyncBasicToAdvanced();
            }
            else if (view == DisplayView.Advanced)
            {
                SyncAdvancedToBasic();
            }
        }

        /// <summary>
        /// Each basic item is matched to the advanced item of the same X() name. Values are copied
        /// only when basicProperties.s accepts the item and both values are non-null.
        /// </summary>
        private void SyncBasicToAdvanced()
        {
            if (this.basicProperties != null && this.advancedProperties != null)
            {
                for (int n = 0; n < this.basicProperties.Count; n++)
                {
                    ConnectionStringParser.PropertyItem source = this.basicProperties.i(n);
                    ConnectionStringParser.PropertyItem target = this.advancedProperties.y(source.X());
                    if (this.basicProperties.s(source) && target != null)
                    {
                        if (source.l() != null && target.l() != null)
                        {
                            // The comparison ignores case unless a() is empty. For example, "True"
                            // against "true" is equal and not copied when a() is set, but is
                            // copied when a() is empty.
                            StringComparison comparison = StringComparison.OrdinalIgnoreCase;
                            if (string.IsNullOrEmpty(source.a()))
                            {
                                comparison = StringComparison.Ordinal;
                            }
                            if (!string.Equals(Convert.ToString(source.l(), CultureInfo.InvariantCulture), Convert.ToString(target.l(), CultureInfo.InvariantCulture), comparison))
                            {
                                target.D(source.l());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same copy in the other direction. The basic target is chosen by FindBasicItem,
        /// which respects dependencies, and the case rule is decided by the target's a().
        /// </summary>
        private void SyncAdvancedToBasic()
        {
            if (this.basicProperties != null && this.advancedProperties != null)
            {
                for (int n = 0; n < this.advancedProperties.Count; n++)
                {
                    ConnectionStringParser.PropertyItem source = this.advancedProperties.i(n);
                    ConnectionStringParser.PropertyItem target = this.FindBasicItem(source);
                    if (target != null)
                    {
                        if (source.l() != null && target.l() != null)
                        {
                            StringComparison comparison = StringComparison.OrdinalIgnoreCase;
                            if (string.IsNullOrEmpty(target.a()))
                            {
                                comparison = StringComparison.Ordinal;
                            }
                            if (!string.Equals(Convert.ToString(source.l(), CultureInfo.InvariantCulture), Convert.ToString(target.l(), CultureInfo.InvariantCulture), comparison))
                            {
                                // Every branch below passes the advanced value to the target's D.
                                if (string.IsNullOrEmpty(target.a()))
                                {
                                    target.D(source.l());
                                }
                                else
                                {
                                    if (ConnectionStringParser.X(source.l() as string, target.a()))
                                    {
                                        target.D(source.l());
                                    }
                                    else {
                                        target.D(source.l());
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Several basic items can share one name. The first candidate whose dependency chain holds
        /// is used, and null means none qualifies, so that value is not copied. basicProperties
        /// must be non-null here, which the callers check.
        /// </summary>
        private ConnectionStringParser.PropertyItem FindBasicItem(ConnectionStringParser.PropertyItem advancedItem)
        {
            System.Collections.Generic.List<ConnectionStringParser.PropertyItem> candidates = this.basicProperties.m(advancedItem.X());
            foreach (ConnectionStringParser.PropertyItem candidate in candidates)
            {
                bool satisfied = IsDependencySatisfied(candidate);
                if (satisfied)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// An item with no TT() is always satisfied. Otherwise the parent is found in the basic bag
        /// by TT(), and its current value is read from the advanced item of the same name.
        /// </summary>
        private bool IsDependencySatisfied(ConnectionStringParser.PropertyItem item)
        {
            if (string.IsNullOrEmpty(item.TT()))
            {
                return true;
            }
            else
            {
                ConnectionStringParser.PropertyItem parent = this.basicProperties.u(item.TT());
                ConnectionStringParser.PropertyItem parentValue = advancedProperties.y(parent.X());
                // The parent's value must equal TX(), compared as invariant strings ignoring case,
                // and the parent must itself be satisfied. For example, with TX() "Basic" and a
                // parent value of "basic", the check moves up to the parent. A null TX() or a null
                // parent value fails.
                if (!(item.TX() == null || parentValue.l() == null || !string.Equals(Convert.ToString(item.TX(), CultureInfo.InvariantCulture), Convert.ToString(parentValue.l(), CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)))
                {
                    return IsDependencySatisfied(parent);
                }
                return false;
            }
        }

        /// <summary>
        /// Falls back to Advanced when the view buttons were never created, so a grid without a
        /// toolbar shows the advanced bag.
        /// </summary>
        public DisplayView GetDisplayView()
        {
            if (basicViewButton != null)
            {
                return (basicViewButton.Checked ? DisplayView.Basic : DisplayView.Advanced);
            }
            return DisplayView.Advanced;
        }

        /// <summary>
        /// Sets the definition that describes the available properties, not the values. It reloads
        /// both bags, and the ConnectionString property supplies the values.
        /// </summary>
        public void SetConnectionString(string value)
        {
            definition = value;
            LoadProperties();
        }

        private void LoadProperties()
        {
            // An empty definition leaves empty, non-null bags and clears the grid, so later loops
            // have nothing to visit.
            if (string.IsNullOrEmpty(definition))
            {
                basicProperties = new ConnectionStringParser.PropertyBag();
                advancedProperties = new ConnectionStringParser.PropertyBag();
                SelectedObject = null;
            }
            else
            {
                // The parsed bags replace the old ones. SelectedObject is cleared before
                // ShowCurrentView assigns the bag for the current view. Then the stored connection
                // string is applied to the fresh advanced bag and copied over to the basic one.
                ConnectionStringParser parser = new ConnectionStringParser();
                parser.w(definition);
                basicProperties = parser.a();
                basicProperties.e(this);
                SetDefaultProperty(basicProperties);
                advancedProperties = parser.c();
                advancedProperties.e(this);
                SetDefaultProperty(advancedProperties);
                SelectedObject = null;
                ShowCurrentView();
                ApplyConnectionString();
            }
        }

        /// <summary>
        /// Uses reflection to overwrite the private name field of the bag's
        /// DefaultPropertyAttribute with the first item's X() name, so the grid treats the first
        /// item as the default. An empty bag, a missing attribute or any exception leaves it
        /// unchanged.
        /// </summary>
        private void SetDefaultProperty(ConnectionStringParser.PropertyBag bag)
        {
            try
            {
                if (!(bag.Count > 0))
                {
                    return;
                }
                ConnectionStringParser.PropertyItem firstItem = bag.i(0);
                string firstName = firstItem.X();
                AttributeCollection attributes = TypeDescriptor.GetAttributes(bag);
                DefaultPropertyAttribute defaultProperty = (DefaultPropertyAttribute)attributes[typeof(DefaultPropertyAttribute)];
                if (defaultProperty != null)
                {
                    string currentName = defaultProperty.Name;
                    FieldInfo nameField = defaultProperty.GetType().GetField("name", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (nameField != null)
                    {
                        string previousName = (nameField.GetValue(defaultProperty) as string);
                        nameField.SetValue(defaultProperty, firstName);
                        string newName = (nameField.GetValue(defaultProperty) as string);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits the stored connection string into values for known advanced properties and
        /// leftover keys. An empty string clears the leftovers and changes no property values.
        /// </summary>
        private void ApplyConnectionString()
        {
            if (string.IsNullOrEmpty(this.connectionString))
            {
                this.additionalProperties = null;
            }
            else
            {
                // The string is read entry by entry until reader.i() returns null. The rebuilt
                // text is then handed to a DbConnectionStringBuilder, which supplies the key
                // enumeration and lookups below.
                ConnectionStringReader reader = new ConnectionStringReader(this.connectionString);
                ConnectionStringComposer parsed;
                parsed = new ConnectionStringComposer();
                ConnectionEntry entry;
                while ((entry = reader.i()) != null)
                {
                    parsed.c(entry.D, entry.j);
                }
                this.additionalProperties = new DbConnectionStringBuilder();
                ConnectionStringComposer remaining;
                remaining = new ConnectionStringComposer();
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = parsed.j();
                if (advancedProperties != null && advancedProperties.Count > 0)
                {
                    int appliedCount = 0;
                    foreach (string key in builder.Keys)
                    {
                        // Keys are lower-cased and stripped of spaces for the advanced lookup, so
                        // "Auth Scheme" matches the property named "authscheme".
                        string name = key.ToLowerInvariant();
                        object rawValue;
                        bool known = advancedProperties.X(name.Replace(" ", ""));
                        if (known)
                        {
                            ConnectionStringParser.PropertyItem item = advancedProperties.y(name.Replace(" ", ""));
                            if (builder.ShouldSerialize(name) && builder.TryGetValue(name, out rawValue))
                            {
                                string text = (rawValue == null) ? null : Convert.ToString(rawValue, CultureInfo.InvariantCulture);
                                // The value "auto", ignoring surrounding whitespace and case,
                                // becomes the "<Please Select>" placeholder for string-typed
                                // items. Non-string items receive the raw value unchanged.
                                if (!string.IsNullOrEmpty(text) && string.Equals(text.Trim(), "auto", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (item.v() == typeof(string))
                                    {
                                        item.D("<Please Select>");
                                    }
                                    else
                                    {
                                        item.D(rawValue);
                                    }
                                }
                                else
                                {
                                    item.D(rawValue);
                                }
                                // Counts the known keys that were applied, so the basic view is
                                // resynchronized only when something changed.
                                appliedCount++;
                            }
                        }
                        else
                        {
                            // Unknown keys are kept for the getter only when their value is
                            // non-empty and not "auto". For example, "Extra=auto" is dropped while
                            // "Other=x" is kept under the key "other".
                            if (builder.ShouldSerialize(name) && builder.TryGetValue(name, out rawValue))
                            {
                              string text = builder[name] == null ? null : Convert.ToString(builder[name], CultureInfo.InvariantCulture);
                              if (!string.IsNullOrEmpty(text) && !string.Equals(text.Trim(), "auto", StringComparison.OrdinalIgnoreCase))
                              {
                                remaining.c(name, text);
                              }
                            }
                        }
                    }
                    this.additionalProperties.ConnectionString = remaining.j();
                    if (appliedCount > 0) {
                      // The stored values are in the advanced bag, so they must be copied to the
                      // basic view, which is the one shown by default.
                      SyncAdvancedToBasic();
                    }
                    Refresh();
                }
                else
                {
                    // Without a loaded advanced bag, every key goes to the leftovers under the
                    // same empty and "auto" filtering.
                    foreach (string key in builder.Keys)
                    {
                        string name = key.ToLowerInvariant();
                        object rawValue;
                        if (builder.ShouldSerialize(name) && builder.TryGetValue(name, out rawValue))
                        {
                          string text = builder[name] == null ? null : Convert.ToString(builder[name], CultureInfo.InvariantCulture);
                          if (!string.IsNullOrEmpty(text) && !string.Equals(text.Trim(), "auto", StringComparison.OrdinalIgnoreCase))
                          {
                            remaining.c(name, text);
                          }
                        }
                    }
                    this.additionalProperties.ConnectionString = remaining.j();

                  }
              }
        }

        /// <summary>
        /// Calls a(bool) on every item in both bags, passing whether its lower-cased X() name
        /// appears in flaggedNames. Names are expected to be stored in lower case.
        /// </summary>
        private void UpdateItemFlags()
        {
            if (flaggedNames == null || !(flaggedNames.Count > 0))
            {
                return;
            }
            if (basicProperties != null && basicProperties.Count > 0)
            {
                for (int n = 0; n < basicProperties.Count; n++)
                {
                    ConnectionStringParser.PropertyItem item = basicProperties.i(n);
                    item.a(flaggedNames.Contains(item.X().ToLower()));
                }
            }
            if (advancedProperties != null && advancedProperties.Count > 0)
            {
                for (int n = 0; n < advancedProperties.Count; n++)
                {
                    ConnectionStringParser.PropertyItem item = advancedProperties.i(n);
                    item.a(flaggedNames.Contains(item.X().ToLower()));
                }
            }
        }

        /// <summary>
        /// Basic shows the basic bag in its own order, and Advanced shows the advanced bag grouped
        /// by category. Values are synchronized after the swap, and the grid is then refreshed.
        /// </summary>
        private void ShowCurrentView()
        {
            DisplayView view = GetDisplayView();
            if (view == DisplayView.Basic)
            {
                PropertySort = PropertySort.NoSort;
                SelectedObject = basicProperties;
            }
            else if (view == DisplayView.Advanced)
            {
                PropertySort = PropertySort.Categorized;
                SelectedObject = advancedProperties;
            }
            SynchronizeViews();
            Refresh();
        }

        /// <summary>
        /// The advanced bag is the source of truth for the composed string, so the views are
        /// synchronized before reading it. Items with null, empty or "&lt;Please Select&gt;" values
        /// are left out, and the result is keyed by X() names.
        /// </summary>
        private IDictionary<string, string> GetPropertyValues()
        {
            SynchronizeViews();
            IDictionary<string, string> values = new Dictionary<string, string>();
            if (advancedProperties == null)
            {
                return values;
            }
            for (int n = 0; n < advancedProperties.Count; n++)
            {
                ConnectionStringParser.PropertyItem item = advancedProperties.i(n);
                if (item.l() != null)
                {
                    string text = Convert.ToString(item.l(), CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(text) && !string.Equals(text.Trim(), "<Please Select>", StringComparison.OrdinalIgnoreCase))
                    {
                        // Add throws if two advanced items share the same X() name.
                        values.Add(item.X(), text);
                    }
                }
            }
            return values;
        }

    }

    }
