/*
 * A Windows Forms property grid that edits a connection string through two property lists, a basic
 * one and an advanced one, switched by buttons it inserts at the front of the grid's tool strip.
 * SetConnectionText builds both lists from a text description through ConnectionProperties2.
 * SetConnectionString parses a connection string: keys that match advanced items are pushed into
 * those items, and the rest are kept in a DbConnectionStringBuilder. Edits and view switches call
 * SyncViews, which copies from the visible list into the hidden one. GetConnectionString joins the
 * advanced list with the leftover keys. Either setter ends by reloading and reparsing, so the last
 * call decides the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

using PropertyItem = ConnectionProperties2.PropertyItem;
using PropertyItemDescriptor = ConnectionProperties2.PropertyItemDescriptor;
using PropertyList = ConnectionProperties2.PropertyList;

namespace ConnectionProperties
{
    internal sealed partial class ConnectionPropertyGrid : PropertyGrid
    {
        /// <summary>
        /// Events
        /// </summary>

        public sealed class ViewChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Holds the view passed by ViewButton_Click when the event is raised.
            /// </summary>
            private ConnectionPropertyGrid.DisplayView view;
            public ViewChangedEventArgs(ConnectionPropertyGrid.DisplayView oA)
            {
                view = oA;
            }
        }

        /// <summary>
        /// The base grid's own help-title label, found by reflection. It stays null if that lookup
        /// fails, so every handler that uses it checks for null first.
        /// </summary>
        protected Label TitleLabel;
        /// <summary>
        /// Created in the constructor and laid over the hidden title label. It follows that label's
        /// text through TitleLabel_TextChanged and its position through DocComment_Resize.
        /// </summary>
        protected LinkLabel TitleLink;
        /// <summary>
        /// Null until the constructor finds a ToolStrip. Its Checked state is the only input
        /// GetDisplayView reads, so it decides which list is shown and which way SyncViews copies.
        /// </summary>
        private ToolStripButton basicViewButton = null;
        /// <summary>
        /// Shown and hidden together with the basic button in ApplyAdvancedView.
        /// </summary>
        private ToolStripSeparator viewSeparator = null;

        /// <summary>
        /// Taken from the base grid by reflection. UpdateToolStripButtons hides them with the other
        /// stock buttons and shows them again only in Advanced view.
        /// </summary>
        protected ToolStripButton SortAlphaButton;
        protected ToolStripButton SortCategoryButton;
        /// <summary>
        /// Captured from the base grid. Since it is neither view button, UpdateToolStripButtons
        /// hides it like the other stock buttons.
        /// </summary>
        protected ToolStripButton PropertyPagesButton;

        private ToolStripButton advancedViewButton = null;

        /// <summary>
        /// Checked means passwords are shown. It is read after every edit so the mask is reapplied
        /// to freshly changed items.
        /// </summary>
        private ToolStripMenuItem showPasswordMenuItem;

        /// <summary>
        /// Holds the single show-password item built in the constructor.
        /// </summary>
        private ContextMenuStrip connectionContextMenu;

        /// <summary>
        /// Invoked through OnValueChanged after each view switch.
        /// </summary>
        private EventHandler<ConnectionPropertyGrid.ViewChangedEventArgs> viewChanged;

        /// <summary>
        /// Gets its pairs from GetPropertyValues, which syncs the views first, and then appends the
        /// leftover keys parsed by ParseConnectionString. Both sets go into one assembler, and its
        /// y result is returned.
        /// </summary>
        public string GetConnectionString()
        {
            ConnectionStringAssembler t1 = new ConnectionStringAssembler();
            IDictionary<string, string> t2 = GetPropertyValues();
            // The dictionary already excludes items that are empty or still hold the "<Please
            // Select>" placeholder.
            foreach (string t3 in t2.Keys)
            {
                string t4 = t2[t3];
                t1.t(t3, t4);
            }

            // Null when the connection string was empty or has never been parsed, in which case
            // only the grid's items are written.
            if (otherProperties != null)
            {
                IEnumerator t5 = otherProperties.Keys.GetEnumerator();
                while (t5.MoveNext())
                {
                    string t7 = (string)t5.Current;
                    // Lower-cased to match the form ParseConnectionString used when it filled this
                    // builder. The builder's key lookup ignores case anyway.
                    string t8 = t7.ToLowerInvariant();
                    object t9;
                    // Keys the builder would not serialize, or whose value cannot be read, are
                    // left out.
                    if (!otherProperties.ShouldSerialize(t8) || !otherProperties.TryGetValue(t8, out t9))
                    { continue; }

                    // Null values are passed through as null. Other values are converted with the
                    // invariant culture so that, for example, 1.5 is written as "1.5" and never as
                    // "1,5" under a comma-decimal locale.
                    t1.t(t8, otherProperties[t8] == null ? null : Convert.ToString(otherProperties[t8], CultureInfo.InvariantCulture));
                }
            }

            return t1.y();
        }

        /// <summary>
        /// The first parse runs against whatever lists the previous load left behind.
        /// LoadProperties then rebuilds the lists and parses again, so the string's values end up
        /// in the new items.
        /// </summary>
        public void SetConnectionString(string value)
        {
            this.connectionString = value;
            ParseConnectionString();
            LoadProperties();
        }

        /// <summary>
        /// Acts only when the value changes, so repeating the same value causes no button click and
        /// no event.
        /// </summary>
        public void SetAdvancedView(bool value)
        {
            bool t1 = this.advancedView == value;
            if (!t1)
            {
                // Stored before the buttons are updated, so the flag already matches when the
                // view-change event fires.
                this.advancedView = value;
                ApplyAdvancedView(this.advancedView);
            }
        }

        /// <summary>
        /// Metadata
        /// </summary>

        [Browsable(false)]
        private string connectionString = "";
        /// <summary>
        /// Starts false, which matches the basic button being checked at construction.
        /// </summary>
        [Browsable(false)]
        private bool advancedView = false;

        /// <summary>
        /// Connection-string keys with no matching advanced item (or every key when the advanced
        /// list is empty), minus keys whose value is empty or "auto".
        /// </summary>
        private DbConnectionStringBuilder otherProperties;
        /// <summary>
        /// Text passed to ConnectionProperties2 to build the lists. When it is empty,
        /// LoadProperties installs two empty lists instead.
        /// </summary>
        private string connectionText;
        /// <summary>
        /// Lower-case names. When this is null or empty, UpdateMarkedItems returns without touching
        /// any item.
        /// </summary>
        private List<string> markedKeys;

        /// <summary>
        /// The two lists shown alternately in the grid. GetPropertyValues reads only the advanced
        /// list, so basic edits must reach it through SyncViews first.
        /// </summary>
        private PropertyList basicProperties;
        private PropertyList advancedProperties;

        /// <summary>
        /// Created on first use and then shared by every instance of the grid.
        /// </summary>
        private static ResourceManager resourceManager = null;
        private static ResourceManager GetResources()
        {
            bool t1 = resourceManager == null;
            if (t1)
            {
                // Resources are looked up under this base name inside the grid's own assembly.
                string t2 = "CCPropertyGrid";
                Assembly t3 = typeof(ConnectionPropertyGrid).Assembly;
                resourceManager = new ResourceManager(t2, t3);
            }

            return resourceManager;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectionPropertyGrid() : base()
        {
            // Every field read below is private to PropertyGrid. If any lookup throws, the rest of
            // this block is skipped and the fields stay null, which the later handlers allow for.
            try
            {
                Type t1 = GetType();
                // Walks up from the runtime type to PropertyGrid itself, because a private
                // instance field is found by reflection only through the type that declares it,
                // not through a derived type.
                while (t1 != typeof(PropertyGrid))
                { t1 = t1.BaseType; }

                if (t1 != null && t1 == typeof(PropertyGrid))
                {
                    // Reads the base grid's help pane, which holds the title label.
                    object t2 = t1.InvokeMember("doccomment", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (t2 != null)
                    {
                        // Hide the title label and show a link label with the same text in its place.
                        object t3 = t2.GetType().InvokeMember("m_labelTitle", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, t2, null);
                        // The type test also rejects null, so a changed field type leaves the
                        // title alone rather than throwing.
                        if (t3 != null && t3 is Label)
                        {
                            TitleLabel = (Label)t3;
                            // Subscribed before the label is hidden, so every later title change
                            // is mirrored into the link.
                            TitleLabel.TextChanged += TitleLabel_TextChanged;
                            this.TitleLabel.Visible = false;
                            this.TitleLink = new LinkLabel();
                            this.TitleLink.Visible = true;
                            this.TitleLink.AutoSize = true;
                            this.TitleLink.UseMnemonic = this.TitleLabel.UseMnemonic;
                            this.TitleLink.Text = this.TitleLabel.Text;
                            // Starts at the label's position; DocComment_Resize keeps it there
                            // when the help pane resizes.
                            this.TitleLink.Location = this.TitleLabel.Location;
                            this.TitleLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.TitleLink_LinkClicked);
                            ((Control)t2).Resize += DocComment_Resize;
                            ((Control)t2).Controls.Add(this.TitleLink);
                        }
                    }

                    // The first two entries are taken only when the array has more than two
                    // entries. With three entries, for example, indices 0 and 1 are used.
                    object t4 = t1.InvokeMember("viewSortButtons", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (t4 != null && t4 is ToolStripButton[])
                    {
                        bool t5 = ((ToolStripButton[])t4).Length > 2;
                        if (t5)
                        {
                            this.SortAlphaButton = ((ToolStripButton[])t4)[0];
                            Padding t6 = this.SortAlphaButton.Margin;
                            // Adds 5 pixels of left margin to each sort button and keeps the other
                            // sides.
                            this.SortAlphaButton.Margin = new Padding(t6.Left + 5, t6.Top, t6.Right, t6.Bottom);

                            this.SortCategoryButton = ((ToolStripButton[])t4)[1];
                            Padding t7 = this.SortCategoryButton.Margin;
                            this.SortCategoryButton.Margin = new Padding(t7.Left + 5, t7.Top, t7.Right, t7.Bottom);
                        }
                    }

                    // Stores the property-pages button only when the field really holds a
                    // ToolStripButton.
                    object t8 = t1.InvokeMember("btnViewPropertyPages", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, this, null);
                    if (t8 != null && t8 is ToolStripButton)
                    {
                        this.PropertyPagesButton = (ToolStripButton)t8;
                    }
                }
            }
            catch (Exception ex)
            {
                // Try/catch because this is only a cosmetic view enhancement.
            }

            // Every ToolStrip child gets its own view buttons and a new context menu, and the
            // fields end up pointing at the last one built.
            foreach (Control t9 in this.Controls)
            {
                if (t9 is ToolStrip)
                {
                    ToolStrip t10 = (ToolStrip)t9;

                    // Now add on two new buttons: one for Basic and one for Advanced
                    {
                        this.advancedViewButton = new ToolStripButton();
                        this.advancedViewButton.Name = "ToolStripButtonShowAdvancedView";
                        // GetString returns null when a key is missing, which leaves the button
                        // without text rather than failing.
                        this.advancedViewButton.Text = GetResources().GetString("ButtonShowAdvancedView.Text");
                        this.advancedViewButton.ToolTipText = GetResources().GetString("ButtonShowAdvancedView.ToolTipText");
                        // CheckOnClick is off so that ViewButton_Click alone sets Checked, keeping
                        // exactly one view button checked.
                        this.advancedViewButton.CheckOnClick = false;
                        this.advancedViewButton.Checked = false;
                        // The image is optional; a missing resource leaves the button text-only.
                        System.Drawing.Image t11 = (System.Drawing.Image)(GetResources().GetObject("cc_display_view_advanced.png"));
                        if (t11 != null)
                        { this.advancedViewButton.Image = t11; }
                        this.advancedViewButton.Click += ViewButton_Click;

                        // Each item is inserted at index 0, so adding advanced, then the
                        // separator, then basic yields the order basic, separator, advanced ahead
                        // of the stock items.
                        t10.Items.Insert(0, this.advancedViewButton);

                        this.viewSeparator = new ToolStripSeparator();
                        this.viewSeparator.Name = "ToolStripSeparatorBetweenDisplayViews";
                        t10.Items.Insert(0, this.viewSeparator);

                        this.basicViewButton = new ToolStripButton();
                        this.basicViewButton.Name = "ToolStripButtonShowBasicView";
                        this.basicViewButton.Text = GetResources().GetString("ButtonShowBasicView.Text");
                        this.basicViewButton.ToolTipText = GetResources().GetString("ButtonShowBasicView.ToolTipText");
                        this.basicViewButton.CheckOnClick = false;
                        // Starting checked makes GetDisplayView report Basic until a view button
                        // is clicked.
                        this.basicViewButton.Checked = true;
                        System.Drawing.Image t12 = (System.Drawing.Image)(GetResources().GetObject("cc_display_view_basic.png"));
                        if (t12 != null)
                        { this.basicViewButton.Image = t12; }
                        this.basicViewButton.Click += ViewButton_Click;

                        t10.Items.Insert(0, this.basicViewButton);
                    }

                    // Also add a context menu with a password show checkbox

                    this.showPasswordMenuItem = new ToolStripMenuItem();
                    // With CheckOnClick on, the item flips Checked before Click is raised, so
                    // ShowPasswordMenuItem_Click reads the new state.
                    this.showPasswordMenuItem.Name = "ToolStripMenuItemShowPaswordToggle";
                    this.showPasswordMenuItem.Checked = false;
                    this.showPasswordMenuItem.CheckOnClick = true;

                    // Fixed sizes for the menu item and menu, in pixels.
                    this.showPasswordMenuItem.Size = new Size(152, 22);
                    this.showPasswordMenuItem.Text = GetResources().GetString("MenuItemShowPaswordToggle.Text");
                    this.showPasswordMenuItem.Click += this.ShowPasswordMenuItem_Click;

                    this.connectionContextMenu = new ContextMenuStrip();
                    // The menu holds only the show-password item.
                    this.connectionContextMenu.Name = "ContextMenuStripEvdeFenConnection";
                    this.connectionContextMenu.Items.AddRange(new ToolStripItem[]{ this.showPasswordMenuItem});
                    this.connectionContextMenu.Size = new Size(153, 48);
                }
            }

            // Call this now to respect the default view settings
            UpdateToolStripButtons();

            // Hooked last, so the setup above cannot trigger a sync while the lists are still
            // missing.
            this.PropertyValueChanged += Grid_PropertyValueChanged;
        }

        /// <summary>
        /// Resizes each tool strip to its preferred size before the base layout runs, so the three
        /// inserted items fit alongside the stock ones.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            foreach (Control t1 in this.Controls)
            {
                if (t1 is ToolStrip)
                {
                    ToolStrip t2 = t1 as ToolStrip;
                    t2.Size = t2.GetPreferredSize(Size.Empty);
                }
            }

            base.OnLayout(e);
        }

        /// <summary>
        /// Copies the delegate to a local first, so a handler that detaches between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void OnValueChanged(ConnectionPropertyGrid.ViewChangedEventArgs X)
        {
            EventHandler<ConnectionPropertyGrid.ViewChangedEventArgs> t1 = this.viewChanged;
            bool t2 = t1 != null;
            if (t2)
            {
                t1(this, X);
            }
        }

        #region Methods

        /// <summary>
        /// Goes through PerformClick so the full click path runs: button states, visibility, list
        /// swap and event. It does nothing when the button is missing or hidden.
        /// </summary>
        public void SelectBasicView()
        {
            bool t1 = this.basicViewButton == null || !this.basicViewButton.Visible;
            if (!t1)
            {
                this.basicViewButton.PerformClick();
            }
        }

        /// <summary>
        /// Tests Available rather than Visible, so the button's own availability flag decides
        /// whether the click is performed.
        /// </summary>
        public void SelectAdvancedView()
        {
            bool t1 = this.advancedViewButton == null || !this.advancedViewButton.Available;
            if (!t1)
            {
                this.advancedViewButton.PerformClick();
            }
        }

        /// <summary>
        /// True hides the basic button and separator and then selects the advanced view. False
        /// shows them again and then selects the basic view. Showing comes first because
        /// SelectBasicView refuses a hidden button.
        /// </summary>
        private void ApplyAdvancedView(bool X)
        {
            bool t1 = !X;
            if (!t1)
            {
                this.basicViewButton.Visible = false;
                this.viewSeparator.Visible = false;
                this.SelectAdvancedView();
            }
            else
            {
                this.basicViewButton.Visible = true;
                this.viewSeparator.Visible = true;
                this.SelectBasicView();
            }
        }

        /// <summary>
        /// Checks the clicked button and sets the other one to the opposite state. Clicking
        /// advanced while basic is checked, for example, gives advanced true and basic false, so
        /// GetDisplayView returns Advanced. The buttons, grid contents and event then follow.
        /// </summary>
        private void ViewButton_Click(object W, EventArgs px)
        {
            bool t1 = !(W is ToolStripButton);
            if (!t1)
            {
                ToolStripButton t2 = W as ToolStripButton;
                t2.Checked = true;

                t1 = !t2.Equals(this.basicViewButton);
                if (!t1)
                {
                    this.advancedViewButton.Checked = !this.basicViewButton.Checked;
                    UpdateToolStripButtons();
                    ShowSelectedView();
                    OnValueChanged(new ConnectionPropertyGrid.ViewChangedEventArgs(ConnectionPropertyGrid.DisplayView.Basic));
                }
                else
                {
                    this.basicViewButton.Checked = !this.advancedViewButton.Checked;
                    UpdateToolStripButtons();
                    ShowSelectedView();
                    OnValueChanged(new ConnectionPropertyGrid.ViewChangedEventArgs(ConnectionPropertyGrid.DisplayView.Advanced));
                }
            }
        }

        /// <summary>
        /// Hides every stock button and separator in each tool strip and leaves the two view
        /// buttons and the view separator alone. Refresh at the end also reapplies the marked
        /// items.
        /// </summary>
        private void UpdateToolStripButtons()
        {
            ConnectionPropertyGrid.DisplayView t1 = this.GetDisplayView();
            foreach (Control t2 in this.Controls)
            {
                if (t2 is ToolStrip)
                {
                    ToolStrip t3 = (ToolStrip)t2;
                    foreach (object t4 in t3.Items)
                    {
                        bool t5;

                        t5 = t4 is ToolStripButton;
                        if (t5)
                        {
                            ToolStripButton t6 = (ToolStripButton)t4;

                            t5 = t6.Equals(this.basicViewButton) || t6.Equals(this.advancedViewButton);
                            if (!t5)
                            {
                                t6.Visible = false;
                            }

                            // Runs after the hiding step, so the sort buttons are re-shown in
                            // Advanced view and stay hidden in Basic view.
                            t5 = t1 == ConnectionPropertyGrid.DisplayView.Advanced;
                            if (t5)
                            {
                                t5 = this.SortAlphaButton != null && t6.Equals(this.SortAlphaButton);
                                if (t5)
                                {
                                    this.SortAlphaButton.Visible = true;
                                }

                                t5 = this.SortCategoryButton != null && t6.Equals(this.SortCategoryButton);
                                if (t5)
                                {
                                    this.SortCategoryButton.Visible = true;
                                }
                            }
                        }

                        t5 = t4 is ToolStripSeparator;
                        if (t5)
                        {
                            ToolStripSeparator t7 = (ToolStripSeparator)t4;

                            t5 = t7.Equals(this.viewSeparator);
                            if (!t5)
                            {
                                t7.Visible = false;
                            }
                        }
                    }
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// Strips leading spaces from the title; for example, "  Port" becomes "Port". The handler
        /// detaches while it writes the trimmed text so that write does not call it again, then
        /// mirrors the text into the link.
        /// </summary>
        private void TitleLabel_TextChanged(object W, EventArgs D)
        {
            bool t1 = this.TitleLabel != null && !string.IsNullOrEmpty(this.TitleLabel.Text);
            if (t1)
            {
                t1 = this.TitleLabel.Text.Length != this.TitleLabel.Text.TrimStart().Length;
                if (t1)
                {
                    // Remove the starting space(s) since we're moving the link to the left-hand side.
                    this.TitleLabel.TextChanged -= TitleLabel_TextChanged;
                    this.TitleLabel.Text = this.TitleLabel.Text.TrimStart();
                    this.TitleLabel.TextChanged += TitleLabel_TextChanged;
                }
            }

            // Whenever the original text changes, its text is also made available in the mirror
            // link label.
            t1 = this.TitleLink != null && this.TitleLabel != null;
            if (t1)
            {
                // Whenever the original text changes, also make its text available in the mirror link label.
                this.TitleLink.Text = this.TitleLabel.Text;
            }
        }

        /// <summary>
        /// Builds a help page name from the title with every asterisk and space removed. It keeps
        /// the configured help setting up to its last slash and opens a file built from that and
        /// the name; for example, a setting "docs/help/index.htm" with title "Port *" opens
        /// "docs/help/" plus a fixed prefix and "_p_Port.htm".
        /// </summary>
        private void TitleLink_LinkClicked(object W, LinkLabelLinkClickedEventArgs e)
        {
            bool t1 = this.TitleLink == null || string.IsNullOrEmpty(this.TitleLink.Text);
            if (!t1)
            {
                try
                {
                    string t2 = this.TitleLink.Text.Replace("*", "").Replace(" ", "").Trim();
                    string t3 = DriverConfig.GetSettingValue("HelpURL");
                    // A missing setting, or one without any slash, means no help page is opened.
                    t1 = t3 == null || t3.LastIndexOf("/") == -1;
                    if (!t1)
                    {
                        Process.Start(string.Format(t3.Substring(0, t3.LastIndexOf("/")) + "/{0}_p_{1}.htm", "MIRORELTeradata", t2));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a missing setting store or a shell launch error, is
                    // reported with the exception message and not rethrown.
                    MessageBox.Show(Resources2.i("The help file cannot be opened.", new object[0]) + " " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Moves the link to wherever the base grid has placed the hidden label after the help pane
        /// resizes.
        /// </summary>
        private void DocComment_Resize(object W, EventArgs D)
        {
            bool t1 = this.TitleLink != null && this.TitleLabel != null;
            if (t1)
            {
                this.TitleLink.Location = this.TitleLabel.Location;
            }
        }

        /// <summary>
        /// Only items described by the custom descriptor are inspected. When the item's a() is
        /// typeof(string), its u() is non-empty and both G() and e() are null or empty strings, the
        /// "&lt;Please Select&gt;" placeholder is passed to a. GetPropertyValues later drops that
        /// placeholder, so such an item is left out of the connection string.
        /// </summary>
        private void Grid_PropertyValueChanged(object W, PropertyValueChangedEventArgs e)
        {
            bool t1 = e.ChangedItem != null && e.ChangedItem.PropertyDescriptor != null && e.ChangedItem.PropertyDescriptor is PropertyItemDescriptor;
            if (t1)
            {
                PropertyItemDescriptor t2 = (PropertyItemDescriptor)e.ChangedItem.PropertyDescriptor;
                PropertyItem t3 = t2.j();
                t1 = t3.a() == typeof(string) && !string.IsNullOrEmpty(t3.u()) && string.IsNullOrEmpty(t3.G() as string) && string.IsNullOrEmpty(t3.e() as string);
                if (t1)
                {
                    t3.a("<Please Select>");
                }
            }

            // Syncing after the placeholder step lets the other list receive the placeholder too.
            this.SyncViews();

            // Reapplies the current password state across both lists; this also refreshes the
            // grid.
            this.SetPasswordVisible(this.showPasswordMenuItem.Checked);
        }

        // This is the password character toggle action.
        private void ShowPasswordMenuItem_Click(object W, EventArgs D)
        {
            this.SetPasswordVisible(this.showPasswordMenuItem.Checked);
        }

        /// <summary>
        /// Every refresh reapplies the marked-key state, so items marked before a list was rebuilt
        /// are marked again.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            this.UpdateMarkedItems();
        }

        /// <summary>
        /// True means passwords are shown, so PasswordPropertyTextAttribute.No is stored; false
        /// stores Yes. Both lists are changed, so switching views keeps the same masking.
        /// </summary>
        private void SetPasswordVisible(bool W)
        {
            this.ApplyPasswordAttribute(this.basicProperties, W);
            this.ApplyPasswordAttribute(this.advancedProperties, W);
            this.Refresh();
        }

        /// <summary>
        /// Replaces in place only entries that already are PasswordPropertyTextAttribute in each
        /// item's Tm() collection. Items without one are never given one, and null or empty lists
        /// are skipped.
        /// </summary>
        private void ApplyPasswordAttribute(PropertyList W, bool D)
        {
            if (W != null && W.Count > 0)
            {
                for (int t1 = 0; t1 < W.Count; t1++)
                {
                    PropertyItem t2 = W.H(t1);
                    if (t2.Tm() != null && t2.Tm().Count > 0)
                    {
                        for (int t3 = 0; t3 < t2.Tm().Count; t3++)
                        {
                            if (t2.Tm()[t3] is PasswordPropertyTextAttribute)
                            {
                                if (D)
                                {
                                    t2.Tm()[t3] = PasswordPropertyTextAttribute.No;
                                }
                                else
                                {
                                    t2.Tm()[t3] = PasswordPropertyTextAttribute.Yes;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The visible view is the source of the copy: Basic copies basic into advanced, and
        /// Advanced copies advanced into basic.
        /// </summary>
        private void SyncViews()
        {
            ConnectionPropertyGrid.DisplayView t1 = this.GetDisplayView();

            switch (t1)
            {
                case ConnectionPropertyGrid.DisplayView.Basic:
                    {
                        this.SyncBasicToAdvanced();
                    }
                    break;
                case ConnectionPropertyGrid.DisplayView.Advanced:
                    {
                        this.SyncAdvancedToBasic();
                    }
                    break;
            }
        }

        /// <summary>
        /// For each basic item for which basicProperties.F returns true, the advanced item with the
        /// same m() is looked up. Their e() results are compared as invariant strings,
        /// case-sensitively when the basic item's u() is empty and ignoring case otherwise. For
        /// example, "Yes" and "yes" count as equal only when u() is non-empty. On a difference, the
        /// basic result is passed to the advanced item's a. Pairs with a null on either side are
        /// skipped.
        /// </summary>
        private void SyncBasicToAdvanced()
        {
            bool t1 = this.basicProperties == null || this.advancedProperties == null;
            if (t1)
            {
                return;
            }

            for (int t2 = 0; t2 < this.basicProperties.Count; t2++)
            {
                PropertyItem t3 = this.basicProperties.H(t2);
                PropertyItem t4 = this.advancedProperties.N(t3.m());
                t1 = this.basicProperties.F(t3) && t4 != null;
                if (t1)
                {
                    t1 = t3.e() != null && t4.e() != null;
                    if (t1)
                    {
                        StringComparison t5 = StringComparison.OrdinalIgnoreCase;
                        t1 = string.IsNullOrEmpty(t3.u());
                        if (t1)
                        {
                            t5 = StringComparison.Ordinal;
                        }

                        t1 = string.Equals(Convert.ToString(t3.e(), CultureInfo.InvariantCulture), Convert.ToString(t4.e(), CultureInfo.InvariantCulture), t5);
                        if (!t1)
                        {
                            t4.a(t3.e());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies from each advanced item into the active basic item with the same m(), comparing
        /// under the same case rule as SyncBasicToAdvanced but based on the basic item's u().
        /// Whichever result ConnectionProperties2.G gives, a difference ends with the advanced
        /// result passed to the basic item's a.
        /// </summary>
        private void SyncAdvancedToBasic()
        {
            bool t1 = this.basicProperties == null || this.advancedProperties == null;
            if (t1)
            {
                return;
            }

            for (int t2 = 0; t2 < this.advancedProperties.Count; t2++)
            {
                PropertyItem t3 = this.advancedProperties.H(t2);
                PropertyItem t4 = this.FindActiveBasicItem(t3);
                t1 = t4 != null;
                if (t1)
                {
                    t1 = t3.e() != null && t4.e() != null;
                    if (t1)
                    {
                        StringComparison t5 = StringComparison.OrdinalIgnoreCase;
                        t1 = string.IsNullOrEmpty(t4.u());
                        if (t1)
                        {
                            t5 = StringComparison.Ordinal;
                        }

                        t1 = string.Equals(Convert.ToString(t3.e(), CultureInfo.InvariantCulture), Convert.ToString(t4.e(), CultureInfo.InvariantCulture), t5);
                        if (!t1)
                        {
                            t1 = string.IsNullOrEmpty(t4.u());
                            if (!t1)
                            {
                                t1 = ConnectionProperties2.G(t3.e() as string, t4.u());
                                if (!t1)
                                { t4.a(t3.e()); }
                                else
                                { t4.a(t3.e()); }
                            }
                            else
                            { t4.a(t3.e()); }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Several basic items can share an m(). The first one IsItemActive accepts is returned,
        /// and null is returned when none qualifies, so that advanced item is then not copied.
        /// </summary>
        private PropertyItem FindActiveBasicItem(PropertyItem h)
        {
            List<PropertyItem> t1 = basicProperties.e(h.m());
            foreach (PropertyItem t2 in t1)
            {
                bool t3 = this.IsItemActive(t2);
                if (t3)
                {
                    return t2;
                }
            }

            return null;
        }

        /// <summary>
        /// An item whose Tw() is empty is active. Otherwise the basic item named by Tw() is found,
        /// and its advanced counterpart's e() is compared case-insensitively with this item's TT().
        /// On a match, the check repeats on that parent. For example, if item A names B with TT
        /// "on" and B's counterpart holds "ON", A is active when B is.
        /// </summary>
        private bool IsItemActive(PropertyItem h)
        {
            bool t1 = string.IsNullOrEmpty(h.Tw());
            if (t1)
            {
                return true;
            }
            else
            {
                PropertyItem t2 = basicProperties.m(h.Tw());
                PropertyItem t3 = advancedProperties.N(t2.m());
                t1 = h.TT() != null && t3.e() != null && string.Equals(Convert.ToString(h.TT(), CultureInfo.InvariantCulture), Convert.ToString(t3.e(), CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                if (t1)
                {
                    return this.IsItemActive(t2);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reports Advanced when no basic button exists, which happens when the constructor found
        /// no tool strip.
        /// </summary>
        public ConnectionPropertyGrid.DisplayView GetDisplayView()
        {
            return (this.basicViewButton != null ? (this.basicViewButton.Checked ? ConnectionPropertyGrid.DisplayView.Basic : ConnectionPropertyGrid.DisplayView.Advanced) : ConnectionPropertyGrid.DisplayView.Advanced);
        }

        /// <summary>
        /// Any new text rebuilds both lists and reapplies the stored connection string to them.
        /// </summary>
        public void SetConnectionText(string X)
        {
            this.connectionText = X;
            LoadProperties();
        }

        /// <summary>
        /// Empty text gives two empty lists and an empty grid. Otherwise both lists come from one
        /// ConnectionProperties2 parse, and each is handed this grid through t and given a default
        /// property. The selected view is shown before the connection string is reparsed, so the
        /// parsed values are then copied onto the fresh items.
        /// </summary>
        private void LoadProperties()
        {
            bool t1 = string.IsNullOrEmpty(this.connectionText);
            if (t1)
            {
                this.basicProperties = new PropertyList();
                this.advancedProperties = new PropertyList();
                SelectedObject = null;
            }
            else
            {
                ConnectionProperties2 t2 = new ConnectionProperties2();
                t2.o(this.connectionText);
                this.basicProperties = t2.o();
                basicProperties.t(this);
                this.SetDefaultProperty(basicProperties);

                this.advancedProperties = t2.Q();
                this.advancedProperties.t(this);
                this.SetDefaultProperty(this.advancedProperties);
                // Clearing the selection first makes the grid rebind to the new list object in
                // ShowSelectedView.
                SelectedObject = null;
                ShowSelectedView();
                this.ParseConnectionString();
            }
        }

        /// <summary>
        /// Finds the DefaultPropertyAttribute that TypeDescriptor reports for the list and writes
        /// the first item's m() into the attribute's private name field, so the grid starts on that
        /// item. An empty list returns early, and any reflection failure is swallowed.
        /// </summary>
        private void SetDefaultProperty(PropertyList X)
        {
            try
            {
                bool t1 = X.Count <= 0;
                if (t1)
                {
                    return;
                }

                PropertyItem t2 = X.H(0);
                string t3 = t2.m();
                AttributeCollection t4 = TypeDescriptor.GetAttributes(X);
                DefaultPropertyAttribute t5 = (DefaultPropertyAttribute)t4[typeof(DefaultPropertyAttribute)];
                t1 = t5 != null;
                if (t1)
                {
                    string t6 = t5.Name;
                    FieldInfo t7 = t5.GetType().GetField("name", BindingFlags.Instance | BindingFlags.NonPublic);
                    t1 = t7 != null;
                    if (t1)
                    {
                        object t8 = t7.GetValue(t5);
                        string t9 = t8 as string;
                        t7.SetValue(t5, t3);
                        object t10 = t7.GetValue(t5);
                        string t11 = t10 as string;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passes each item's H whether markedKeys contains the item's lower-cased m(). This runs
        /// on every Refresh, for both lists.
        /// </summary>
        private void UpdateMarkedItems()
        {
            bool t1 = this.markedKeys != null && this.markedKeys.Count > 0;
            if (!t1)
            {
                return;
            }

            t1 = this.basicProperties != null && this.basicProperties.Count > 0;
            if (t1)
            {
                for (int t2 = 0; t2 < this.basicProperties.Count; t2++)
                {
                    PropertyItem t3 = this.basicProperties.H(t2);
                    t3.H(this.markedKeys.Contains(t3.m().ToLower()));
                }
            }
            t1 = this.advancedProperties != null && this.advancedProperties.Count > 0;
            if (t1)
            {
                for (int t4 = 0; t4 < this.advancedProperties.Count; t4++)
                {
                    PropertyItem t5 = this.advancedProperties.H(t4);
                    t5.H(this.markedKeys.Contains(t5.m().ToLower()));
                }
            }
        }

        /// <summary>
        /// The Basic view shows its list unsorted in the list's own order, and the Advanced view
        /// groups its list by category. Any other value falls back to Basic, and a sync and refresh
        /// follow the swap.
        /// </summary>
        private void ShowSelectedView()
        {
            ConnectionPropertyGrid.DisplayView t1 = this.GetDisplayView();

            switch (t1)
            {
                case ConnectionPropertyGrid.DisplayView.Basic:
                default:
                    {
                        PropertySort = PropertySort.NoSort;
                        SelectedObject = basicProperties;
                    }
                    break;
                case ConnectionPropertyGrid.DisplayView.Advanced:
                    {
                        PropertySort = PropertySort.Categorized;
                        SelectedObject = advancedProperties;
                    }
                    break;
            }

            SyncViews();
            Refresh();
        }

        /// <summary>
        /// An empty string clears the leftover keys. Otherwise the parser's pairs are read until N
        /// returns null, reassembled, and loaded into a DbConnectionStringBuilder. Matching
        /// advanced items take their values directly, while unmatched keys, minus empty or "auto"
        /// values, become otherProperties. For example, "Data Source=srv;Extra=1" looks up
        /// "datasource" and "extra" in the advanced list.
        /// </summary>
        private void ParseConnectionString()
        {
            bool t1 = string.IsNullOrEmpty(this.connectionString);
            if (t1)
            {
                this.otherProperties = null;
            }
            else
            {
                ConnectionStringParser t2 = new ConnectionStringParser(this.connectionString);
                ConnectionStringPair t3;
                ConnectionStringAssembler t4 = new ConnectionStringAssembler();
                while ((t3 = t2.N()) != null)
                {
                    t4.t(t3.s, t3.A);
                }
                this.otherProperties = new DbConnectionStringBuilder();
                ConnectionStringAssembler t5 = new ConnectionStringAssembler();
                DbConnectionStringBuilder t6 = new DbConnectionStringBuilder();
                t6.ConnectionString = t4.y();
                object t7 = null;
                t1 = this.advancedProperties == null || this.advancedProperties.Count <= 0;
                // With no advanced items loaded yet, every usable key is kept as a leftover so it
                // is not lost before the lists exist.
                if (t1)
                {
                    IEnumerator t8 = t6.Keys.GetEnumerator();
                    while (t8.MoveNext())
                    {
                        string t9 = (string)t8.Current;
                        string t10 = t9.ToLowerInvariant();
                        if (!t6.ShouldSerialize(t10) || !t6.TryGetValue(t10, out t7))
                        { continue; }

                        string t11 = t6[t10] == null ? null : Convert.ToString(t6[t10], CultureInfo.InvariantCulture);
                        // Empty values and "auto", trimmed and in any case, are dropped here, so a
                        // key such as "Pooling=auto" never reaches the output string.
                        t1 = string.IsNullOrEmpty(t11) || string.Equals(t11.Trim(), "auto", StringComparison.OrdinalIgnoreCase);
                        if (t1)
                        { continue; }

                        t5.t(t10, t11);
                    }
                    this.otherProperties.ConnectionString = t5.y();
                }
                else
                {
                    // Counts the keys that reached an advanced item; the basic view is updated
                    // only when at least one did.
                    int t12 = 0;

                    IEnumerator t13 = t6.Keys.GetEnumerator();
                    while (t13.MoveNext())
                    {
                        string t14 = (string)t13.Current;
                        string t15 = t14.ToLowerInvariant();
                        // Spaces are removed before the lookup, so "Data Source" and "datasource"
                        // reach the same item.
                        bool t16 = this.advancedProperties.l(t15.Replace(" ", ""));
                        t1 = t16;
                        if (t1)
                        {
                            PropertyItem t17 = this.advancedProperties.N(t15.Replace(" ", ""));
                            t1 = t6.ShouldSerialize(t15) && t6.TryGetValue(t15, out t7);
                            if (t1)
                            {
                                string t18 = t7 == null ? null : Convert.ToString(t7, CultureInfo.InvariantCulture);
                                // A non-empty "auto" on an item whose a() is typeof(string)
                                // becomes the placeholder, and GetPropertyValues later drops it.
                                // Every other value, including an empty one, is passed to a as
                                // parsed.
                                t1 = string.IsNullOrEmpty(t18) || !string.Equals(t18.Trim(), "auto", StringComparison.OrdinalIgnoreCase);
                                if (!t1)
                                {
                                    t1 = t17.a() == typeof(string);
                                    if (t1)
                                    {
                                        t17.a("<Please Select>");
                                    }
                                    else
                                    {
                                        t17.a(t7);
                                    }
                                }
                                else
                                {
                                    t17.a(t7);
                                }
                                t12++;
                            }
                        }
                        else
                        {
                            t1 = t6.ShouldSerialize(t15) && t6.TryGetValue(t15, out t7);
                            if (t1)
                            {
                                string t19 = t6[t15] == null ? null : Convert.ToString(t6[t15], CultureInfo.InvariantCulture);
                                t1 = string.IsNullOrEmpty(t19) || string.Equals(t19.Trim(), "auto", StringComparison.OrdinalIgnoreCase);
                                if (t1)
                                { continue; }

                                t5.t(t15, t19);
                            }
                        }
                    }

                    // Built only from unmatched keys, so matched keys are not written twice by
                    // GetConnectionString.
                    this.otherProperties.ConnectionString = t5.y();

                    t1 = t12 > 0;
                    if (t1)
                    {
                        // Pushes the parsed values into the basic list straight away, whatever
                        // view is showing.
                        this.SyncAdvancedToBasic();
                    }

                    Refresh();
                }
            }
        }

        /// <summary>
        /// Syncs first so the advanced list holds any basic edits, then maps each advanced item's
        /// m() to its invariant string. Null, empty and placeholder results are skipped.
        /// Dictionary.Add throws ArgumentException if two items share an m().
        /// </summary>
        private IDictionary<string, string> GetPropertyValues()
        {
            this.SyncViews();

            IDictionary<string, string> t1 = new Dictionary<string, string>();
            if (this.advancedProperties == null)
            {
                return t1;
            }

            for (int t2 = 0; t2 < this.advancedProperties.Count; t2++)
            {
                PropertyItem t3 = this.advancedProperties.H(t2);
                if (t3.e() != null)
                {
                    string t4 = Convert.ToString(t3.e(), CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(t4) && !string.Equals(t4.Trim(), "<Please Select>", StringComparison.OrdinalIgnoreCase))
                    { t1.Add(t3.m(), t4); }
                }
            }

            return t1;
        }
        #endregion
    }
}
