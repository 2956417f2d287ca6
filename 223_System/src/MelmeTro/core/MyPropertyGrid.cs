/*
 * Extends the standard property grid with a toolbar switch between showing all properties and
 * showing only those carrying a filter attribute, plus an optional context-menu item that unmasks
 * password fields. The constructor inserts two buttons into the grid's own toolbar, and clicking
 * either one calls RefreshBrowsableAttributes, which adds the filter attribute to
 * BrowsableAttributes or removes it. The password item sets a flag on a shared
 * PasswordTextAttributeVisitor, asks a PropertyGridEntryModifier to rewrite the attributes of the
 * grid's current entries, then repaints. A selection change clears the filter, so FilterAttribute
 * must be set after the selected object.
 */
using MelmeTro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.CData.MongoDB.Designer;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using System.Drawing.Drawing2D;
using System.Resources;
using MelmeTro.core;

namespace MelmeTro.core
{
    internal class MyPropertyGrid : PropertyGrid
    {
        #region Private Fields

        private ToolStripMenuItem showPaswordToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip;

        #endregion

        /// <summary>
        /// Holds _passwordVisitor, so setting ShowPassword on that visitor is how each later
        /// UpdateShowPassword call changes what Modify writes.
        /// </summary>
        private PropertyGridEntryModifier _propertyGridModifier;
        private PasswordTextAttributeVisitor _passwordVisitor;

        #region Public Properities

        #endregion

        #region Public Methods

        /// <summary>
        /// Setting this first strips every browsable attribute of the old filter's type, then
        /// stores the new filter and re-adds it only if Show Required is checked; setting null just
        /// clears the filter.
        /// </summary>
        public Attribute FilterAttribute
        {
            get
            {
                return _myAttribute;
            }

            set
            {
                RemoveFilterAttribute(_myAttribute);
                _myAttribute = value;
                RefreshBrowsableAttributes();
            }
        }

        public MyPropertyGrid()
            : this(null)
        {
        }

        protected override void OnSelectedObjectsChanged(EventArgs e)
        {
            base.OnSelectedObjectsChanged(e);
            // Each new selection drops the filter from BrowsableAttributes and forgets it; the
            // buttons keep their checked state.
            RemoveFilterAttribute(_myAttribute);
            _myAttribute = null;
        }

        public MyPropertyGrid(Attribute filterAttribute)
            : this(filterAttribute, null)
        {
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// These stay null if the grid has no ToolStrip child, and RefreshBrowsableAttributes then
        /// does nothing.
        /// </summary>
        private System.Windows.Forms.ToolStripButton showRequiredButton = null;
        private System.Windows.Forms.ToolStripButton showAllButton = null;
        #endregion

        #region Private Constructor

        private Attribute _myAttribute = null;

        /// <summary>
        /// All setup, including storing filterAttribute and building the password menu, runs only
        /// for a ToolStrip found among the grid's child controls.
        /// </summary>
        public MyPropertyGrid(Attribute filterAttribute, ResourceManager resources)
        {
            foreach (var control in Controls)
            {
                if (control is ToolStrip)
                {
                    var ts = control as ToolStrip;
                    ToolStripSeparator sep = new ToolStripSeparator();
                    ts.Items.Insert(0, sep);
                    showAllButton = new System.Windows.Forms.ToolStripButton();
                    showAllButton.Text = GetResourceString(resources, "showAllButton.Text", "Show All");
                    showAllButton.ToolTipText = GetResourceString(resources, "showAllButton.ToolTipText", "Show All");
                    // CheckOnClick is off because ToolStripButton_Click sets both checked states
                    // itself.
                    showAllButton.CheckOnClick = false;
                    showAllButton.Checked = true;
                    showAllButton.Image = GetResourceImage(resources, "ShowAllButton.png");
                    showAllButton.Click += new System.EventHandler(ToolStripButton_Click);

                    showRequiredButton = new System.Windows.Forms.ToolStripButton();
                    showRequiredButton.Text = GetResourceString(resources, "showRequiredButton.Text", "Show Required");
                    showRequiredButton.ToolTipText = GetResourceString(resources, "showRequiredButton.ToolTipText", "Show Required");
                    showRequiredButton.CheckOnClick = false;
                    showRequiredButton.Checked = false;
                    showRequiredButton.Image = GetResourceImage(resources, "ShowRequiredButton.png");
                    showRequiredButton.Click += new System.EventHandler(ToolStripButton_Click);

                    // Each item is inserted at index 0, pushing earlier ones right, so the final
                    // order is Show Required, Show All, separator, then the grid's own items.
                    ts.Items.Insert(0, showAllButton);
                    ts.Items.Insert(0, showRequiredButton);

                    if (filterAttribute != null)
                    {
                        _myAttribute = filterAttribute;
                    }

                    showPaswordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
                    contextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
                    this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { showPaswordToolStripMenuItem });
                    contextMenuStrip.Name = "contextMenuStrip";
                    contextMenuStrip.Size = new System.Drawing.Size(153, 48);
                    showPaswordToolStripMenuItem.Checked = false;
                    // The item itself stores the Show Password state, which the click handler and
                    // OnPropertyValueChanged read back.
                    showPaswordToolStripMenuItem.CheckOnClick = true;
                    showPaswordToolStripMenuItem.Name = "showPaswordToolStripMenuItem";
                    showPaswordToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
                    showPaswordToolStripMenuItem.Text = GetResourceString(resources, "showPaswordToolStripMenuItem.Text", "Show Password");
                    showPaswordToolStripMenuItem.Click += new System.EventHandler(showPaswordToolStripMenuItem_Click);

                    // Show Required starts unchecked, so this only removes an attribute of the
                    // filter's type if BrowsableAttributes already matches the filter.
                    RefreshBrowsableAttributes();
                }
            }

            _passwordVisitor = new PasswordTextAttributeVisitor();
            _propertyGridModifier = new PropertyGridEntryModifier(this, _passwordVisitor);
        }

        /// <summary>
        /// Attaching or detaching the menu keeps its checked state, so re-enabling shows the
        /// previous choice.
        /// </summary>
        public void EnableShowPassword(bool enable)
        {
            if (enable)
            {
                this.ContextMenuStrip = contextMenuStrip;
            }
            else
            {
                this.ContextMenuStrip = null;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            foreach (var control in Controls)
            {
                if (control is ToolStrip)
                {
                    var ts = control as ToolStrip;
                    // Resizing the toolbar before base layout makes its size include the inserted
                    // buttons.
                    ts.Size = ts.GetPreferredSize(Size.Empty);
                }
            }
            base.OnLayout(e);
        }

        protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
        {
            base.OnPropertyValueChanged(e);
            // Reapplies the current Show Password choice after every edit.
            UpdateShowPassword(showPaswordToolStripMenuItem.Checked);
        }

        private static string GetResourceString(ResourceManager resources, string name, string def)
        {
            string obj = null;
            if (resources != null)
            {
                obj = resources.GetString(name);
            }
            // Falls back to def when there is no manager or the key is missing; for example, a
            // null manager gives "Show All" for showAllButton.Text.
            return obj == null ? def : obj;
        }

        private Image GetResourceImage(ResourceManager resources, string name)
        {
            if (resources != null)
            {
                var obj = resources.GetObject(name) as System.Drawing.Image;
                if (obj != null)
                    return obj;
            }
            // If the manager has no image under that name, the same name is read as a manifest
            // resource stream from the assembly of the grid's runtime type.
            return new Bitmap(this.GetType().Assembly.GetManifestResourceStream(name));
        }

        void ToolStripButton_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripButton)
            {
                var button = sender as ToolStripButton;
                // The clicked button is checked and the other is set to the opposite. For example,
                // clicking Show Required leaves it checked and Show All unchecked; clicking an
                // already checked button changes nothing.
                button.Checked = true;
                if (button.Equals(showRequiredButton))
                {
                    showAllButton.Checked = !showRequiredButton.Checked;
                }
                else
                {
                    showRequiredButton.Checked = !showAllButton.Checked;
                }
            }
            RefreshBrowsableAttributes();
            return;
        }
        private void showPaswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateShowPassword(showPaswordToolStripMenuItem.Checked);
        }

        private void UpdateShowPassword(bool ShowPassword)
        {
            // The flag must be set before Modify, because the visitor reads it while the modifier
            // rewrites each entry; Refresh then repaints the values with the new masking.
            _passwordVisitor.ShowPassword = ShowPassword;
            _propertyGridModifier.Modify();

            this.Refresh();
        }

        private void RefreshBrowsableAttributes()
        {
            // This only acts when the buttons exist and a filter is set. With Show Required
            // checked and the filter unmatched, the filter is added; with it unchecked and the
            // filter matched, the filter is removed. The other two cases already agree, so
            // repeated calls change nothing.
            if (showRequiredButton != null && _myAttribute != null)
            {
                if (showRequiredButton.Checked && !BrowsableAttributes.Matches(_myAttribute))
                {
                    AddFilterAttribute(_myAttribute);
                }
                else if (!showRequiredButton.Checked && BrowsableAttributes.Matches(_myAttribute))
                {
                    RemoveFilterAttribute(_myAttribute);
                }
            }
        }
        private void AddFilterAttribute(Attribute attribute)
        {
            if (attribute == null)
                return;

            // Builds a copy one slot larger with the filter appended last; for example, three
            // existing attributes give a four-element array with the filter at index 3.
            var attributes = new Attribute[BrowsableAttributes.Count + 1];
            BrowsableAttributes.CopyTo(attributes, 0);
            attributes[BrowsableAttributes.Count] = attribute;
            BrowsableAttributes = new AttributeCollection(attributes);
        }

        private void RemoveFilterAttribute(Attribute attribute)
        {
            if (attribute == null)
                return;

            var list = new List<Attribute>();
            foreach (Attribute attr in BrowsableAttributes)
            {
                // Removal is by runtime type, not by value, so every attribute of the filter's
                // type is dropped, whatever its settings.
                if (!attr.GetType().Equals(attribute.GetType()))
                {
                    list.Add(attr);
                }
            }
            BrowsableAttributes = new AttributeCollection(list.ToArray());
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }

        private static Control FindControl(Control.ControlCollection controls, String name)
        {
            foreach (var control in controls)
            {
                if (((Control)control).Text == name)
                    return ((Control)control);
            }
            return null;
        }

        private static MethodInfo FindMethod(Type type, String method)
        {
            MethodInfo info;
            var methods = type.GetMethods();

            for (int i = 0; i < methods.Length; i++)
            {
                info = methods[i];
                if (method == info.Name)
                    return info;
            }
            return null;
        }

        private static FieldInfo FindField(Type type, String field)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
            return info;
        }
        #endregion
    }
}
