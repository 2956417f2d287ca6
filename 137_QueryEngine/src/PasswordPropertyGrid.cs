/*
 * PropertyGrid that adds a Show Required / Show All toggle to its built-in toolbar and a context
 * menu item that unmasks password properties. The toggle adds or removes the constructor's
 * browsable attribute in BrowsableAttributes, which limits which properties are listed. Selecting
 * new objects always returns the grid to Show All. The Show Password item sets
 * PasswordAttributeFilter.ShowPassword and has PasswordEntryUpdater patch the live entries, and
 * this is repeated after every value edit. Refresh is overridden to also mark the properties named
 * in flaggedProperties, through reflection on the grid's internal view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;

namespace QueryEngine
{
    sealed class PasswordPropertyGrid : PropertyGrid
    {

        /// <summary>
        /// Null until the constructor finds a ToolStrip among the grid's controls; later code
        /// checks it before use.
        /// </summary>
        private ToolStripButton showRequiredButton = null;

        private ToolStripButton showAllButton = null;

        private ToolStripMenuItem showPasswordMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        /// <summary>
        /// The filter attribute for Show Required; it stays null when the constructor gets null,
        /// and the toggle then changes no attributes.
        /// </summary>
        private Attribute browsableAttribute = null;

        public PasswordPropertyGrid() : this(null)
        {
        }

        /// <summary>
        /// Refresh Buttons state on select event
        /// </summary>
        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            base.OnSelectedObjectsChanged(e);

            // A new selection clears the "required" filter and sets the buttons back to Show All.
            this.RemoveBrowsableAttribute(browsableAttribute);
            // Button states are reset only when the toolbar buttons exist; the removal above does
            // nothing when browsableAttribute is null.
            if (this.showRequiredButton != null)
            {
                this.showRequiredButton.Checked = false;
                this.showAllButton.Checked = true;
            }
        }

        /// <summary>
        /// Initializing 'Show All' and 'Show Required' buttons
        /// </summary>
        public PasswordPropertyGrid(Attribute a_browsable) : this(a_browsable, null)
        {
        }

        /// <summary>
        /// Initializing 'Show All' and 'Show Required' buttons
        /// </summary>
        public PasswordPropertyGrid(Attribute a_browsable, ResourceManager resManManager)
        {
            //do loop to actually get around the fact that most UITypeEditors FORCE the PropertyGrid to have a visible toolbar
            foreach (Control ctrl in this.Controls)
            {
                // Runs for every ToolStrip among the controls, which the base PropertyGrid
                // constructor has already created.
                if (ctrl is ToolStrip)
                {
                    ToolStrip objTSpropertyGrid = ctrl as ToolStrip;

                    //add a seperator programmatically because the normal flags fail due to the property grids being UITypeEditors
                    ToolStripSeparator newbtnSeparator = new ToolStripSeparator();
                    // Each Insert at index 0 pushes earlier items right, so the final order is
                    // Show Required, Show All, the separator, then the grid's own buttons.
                    objTSpropertyGrid.Items.Insert(0, newbtnSeparator);

                    //Adding 'Show All' and 'Show Required' buttons to the grid
                    this.showAllButton = new ToolStripButton();
                    this.showAllButton.Text = PasswordPropertyGrid.GetResourceString(resManManager, "showAllButton.Text", "Show All");
                    this.showAllButton.ToolTipText = PasswordPropertyGrid.GetResourceString(resManManager, "showAllButton.ToolTipText", "Show All");
                    // CheckOnClick is off for both buttons, because OnFilterButtonClick sets their
                    // Checked states itself so that exactly one is checked.
                    this.showAllButton.CheckOnClick = false;
                    this.showAllButton.Checked = true;
                    this.showAllButton.Image = this.GetResourceImage(resManManager, "ShowAllButton.png");

                    this.showAllButton.Click += this.OnFilterButtonClick;

                    this.showRequiredButton = new ToolStripButton();
                    this.showRequiredButton.Text = PasswordPropertyGrid.GetResourceString(resManManager, "showRequiredButton.Text", "Show Required");
                    this.showRequiredButton.ToolTipText = PasswordPropertyGrid.GetResourceString(resManManager, "showRequiredButton.ToolTipText", "Show Required");
                    this.showRequiredButton.CheckOnClick = false;
                    this.showRequiredButton.Checked = false;
                    this.showRequiredButton.Image = this.GetResourceImage(resManManager, "ShowRequiredButton.png");

                    this.showRequiredButton.Click += this.OnFilterButtonClick;

                    objTSpropertyGrid.Items.Insert(0, this.showAllButton);
                    objTSpropertyGrid.Items.Insert(0, this.showRequiredButton);

                    if (a_browsable != null)
                    {
                        browsableAttribute = a_browsable;
                    }

                    //Adding Password Char menu option
                    this.showPasswordMenuItem = new System.Windows.Forms.ToolStripMenuItem();

                    this.contextMenu = new System.Windows.Forms.ContextMenuStrip();
                    this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                        this.showPasswordMenuItem
                    });
                    this.contextMenu.Name = "y";
                    this.contextMenu.Size = new System.Drawing.Size(153, 48);
                    this.ContextMenuStrip = this.contextMenu;

                    this.showPasswordMenuItem.Checked = false;
                    // CheckOnClick toggles Checked before Click fires, so OnShowPasswordClick
                    // reads the new state.
                    this.showPasswordMenuItem.CheckOnClick = true;
                    this.showPasswordMenuItem.Name = "showPaswordToolStripMenuItem";
                    this.showPasswordMenuItem.Size = new System.Drawing.Size(152, 22);
                    this.showPasswordMenuItem.Text = PasswordPropertyGrid.GetResourceString(resManManager, "showPaswordToolStripMenuItem.Text", "Show Password");
                    this.showPasswordMenuItem.Click += this.OnShowPasswordClick;

                    // Runs inside the constructor, before attributeFilter and entryUpdater are
                    // created below; its path through Refresh and UpdateFlaggedEntries does not
                    // use them.
                    UpdateBrowsableAttributes();
                }
            }

            // Created after the toolbar loop, so they exist even when no ToolStrip was found.
            this.attributeFilter = new PasswordAttributeFilter();
            this.entryUpdater = new PasswordEntryUpdater(this, this.attributeFilter);
        }
        private static string GetResourceString(ResourceManager resources, string key, string fallback)
        {
            string value = null;
            if (resources != null)
            {
                value = resources.GetString(key);
            }
            // Falls back when there is no resource manager or when GetString returns null for a
            // missing key.
            return value == null ? fallback : value;
        }

        private Image GetResourceImage(ResourceManager a_pResourceManager, string a_strImageResource)
        {
            if (a_pResourceManager != null)
            {
                Image pImage = (a_pResourceManager.GetObject(a_strImageResource) as Image);
                if (pImage != null)
                {
                    return pImage;
                }
            }
            // Falls back to a manifest resource of this assembly with exactly the given name; if
            // none exists, the stream is null and the Bitmap constructor fails.
            return new Bitmap(GetType().Assembly.GetManifestResourceStream(a_strImageResource));
        }

        private PasswordAttributeFilter attributeFilter;
        private PasswordEntryUpdater entryUpdater;
        /// <summary>
        /// Lower-case property names whose grid items get extra flag bits in UpdateFlaggedEntries;
        /// a null or empty list skips that work.
        /// </summary>
        private List<string> flaggedProperties = null;



        /// <summary>
        /// Showing+Hiding the Buttons on layout change
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl is ToolStrip)
                {
                    ToolStrip objTSpropertyGrid = ctrl as ToolStrip;

                    //force the Preferred Size so the PropertyGrid won't rip the floor out from under the ToolStrip
                    objTSpropertyGrid.Size = objTSpropertyGrid.GetPreferredSize(Size.Empty);
                }
            }

            // The toolbar is resized first, so base layout sees its preferred size.
            base.OnLayout(levent);
        }

        /// <summary>
        /// Reapply the "Show Password" option after a value change
        /// </summary>
        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnPropertyValueChanged(e);

            // Reads the menu item's current Checked state instead of a stored flag, so the user's
            // last choice is reapplied.
            ApplyShowPassword(this.showPasswordMenuItem.Checked);
        }

        public override void Refresh()
        {
            base.Refresh();
            // The flag pass follows base.Refresh, and it also runs whenever
            // UpdateBrowsableAttributes or ApplyShowPassword refresh the grid.
            this.UpdateFlaggedEntries();
        }

        private void OnFilterButtonClick(object sender, EventArgs e)
        {
            ToolStripButton tsbSender;
            if (sender is ToolStripButton)
            {
                tsbSender = sender as ToolStripButton;
                tsbSender.Checked = true; // Keep this button checked, other one unchecked
                // With the sender forced to checked, the other button gets the opposite state:
                // clicking Show Required leaves Show All unchecked, and the reverse.
                if (tsbSender.Equals(showRequiredButton))
                {
                    this.showAllButton.Checked = !this.showRequiredButton.Checked;
                }
                else
                {
                    this.showRequiredButton.Checked = !this.showAllButton.Checked;
                }
            }
            // Runs even when the sender is not a ToolStripButton.
            this.UpdateBrowsableAttributes();
        }

        private void UpdateBrowsableAttributes()
        {
            if ((null != this.showRequiredButton) && (null != this.browsableAttribute))
            {
                // Matches guards against adding the attribute twice or removing one that is not
                // present.
                if (this.showRequiredButton.Checked && !BrowsableAttributes.Matches(browsableAttribute))
                {
                    this.AddBrowsableAttribute(browsableAttribute);
                }
                else if (!this.showRequiredButton.Checked && BrowsableAttributes.Matches(browsableAttribute))
                {
                    this.RemoveBrowsableAttribute(browsableAttribute);
                }

                if (this.showRequiredButton.GetCurrentParent() != null)
                {
                    // Moves focus to the toolbar that holds the buttons.
                    this.showRequiredButton.GetCurrentParent().Focus();
                }
            }
            // Refresh always runs, even when the toggle had nothing to change.
            this.Refresh();
        }

        /// <summary>
        /// Password option handler
        /// </summary>
        private void OnShowPasswordClick(object sender, EventArgs e)
        {
            ApplyShowPassword(this.showPasswordMenuItem.Checked);
        }

        private void ApplyShowPassword(bool show)
        {
            // The flag must be set before the updater reruns the filter over every entry, and
            // Refresh then redraws with the rewritten attributes.
            this.attributeFilter.ShowPassword = show;
            this.entryUpdater.ApplyFilterToEntries();
            this.Refresh();
        }

        private void AddBrowsableAttribute(Attribute attribute)
        {
            if (attribute == null) {
               
            }
            else {
                // AttributeCollection has no add method, so a new array of Count + 1 is built and
                // the property is reassigned. With one existing attribute, the copy fills slot 0
                // and the new attribute fills slot 1.
                var list = new Attribute[BrowsableAttributes.Count + 1];
                BrowsableAttributes.CopyTo(list, 0);
                list[BrowsableAttributes.Count] = attribute;
                BrowsableAttributes = new AttributeCollection(list);
            }
        }

        private void RemoveBrowsableAttribute(Attribute attribute)
        {
            if (attribute == null) {
                
            }
            else {
                var list = new List<Attribute>();
                foreach (Attribute attr in BrowsableAttributes) {
                    // Removal compares runtime types only, so every attribute of the same type
                    // goes whatever its value; passing BrowsableAttribute(false) also removes a
                    // BrowsableAttribute(true).
                    if (!attr.GetType().Equals(attribute.GetType())) {
                        list.Add(attr);
                    }
                }

                BrowsableAttributes = new AttributeCollection(list.ToArray());
            }
        }

        private void UpdateFlaggedEntries()
        {
            System.Windows.Forms.GridItemCollection allEntries = null;
            object gridView = null;

            foreach (Control control in this.Controls)
            {
                // The internal view is found by type name; if several match, the last one wins,
                // and if none matches, nothing is flagged.
                if (control.GetType().Name.Equals("PropertyGridView"))
                {
                    gridView = control;
                }
            }

            if (gridView != null && flaggedProperties != null && flaggedProperties.Count > 0)
            {
                // GetAllGridEntries is a non-public, parameterless method of that view, looked up
                // with an empty type array.
                allEntries = (GridItemCollection)gridView.GetType().GetMethod("GetAllGridEntries", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null).Invoke(gridView, null);

                if (allEntries != null)
                {
                    foreach (System.Windows.Forms.GridItem gridItem in allEntries)
                    {
                        // Descriptor names are lower-cased before lookup, so flaggedProperties
                        // must hold lower-case names to match.
                        if (gridItem.PropertyDescriptor != null
                          && flaggedProperties.Contains(gridItem.PropertyDescriptor.Name.ToLower()))
                        {
                            PropertyInfo gridItemPropInfo = gridItem.GetType().GetProperty("Flags", BindingFlags.NonPublic | BindingFlags.Instance);
                            int flags = (int)gridItemPropInfo.GetValue(gridItem, null);
                            // Value 1024 is ORed into the item's non-public Flags, keeping every
                            // bit already set.
                            gridItemPropInfo.SetValue(gridItem, flags | 1024, null);
                        }
                    }
                }

                // The view's own Refresh(bool) is called with false after the flags change, and
                // only when the flag pass ran.
                gridView.GetType().GetMethod("Refresh", new Type[] { typeof(bool) }).Invoke(gridView, new Object[] { false });
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
    }
}
