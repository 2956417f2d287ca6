/*
 * PropertyGrid that adds Show Required and Show All toolbar buttons and a Show Password context
 * menu item. The buttons filter the grid by adding or removing a given attribute in
 * BrowsableAttributes, so with Show Required checked only properties that carry that attribute
 * appear. The menu item sets PasswordAttributeFilter.showPassword, and a PropertyGridRefresher
 * then rewrites the password attributes of the current entries. This is repeated after every value
 * change. Selecting a new object resets the filter to Show All.
 */
using System;
using System.ComponentModel;
using System.Data;

using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System.Drawing.Design;

namespace QueryEngine {
	internal sealed class FilterablePropertyGrid : PropertyGrid {
		public FilterablePropertyGrid() : this(null) {
		}

		/// <summary>
		/// Its Checked state decides whether password values are shown, both on click and after
		/// each property edit.
		/// </summary>
		ToolStripMenuItem showPasswordMenuItem;
		/// <summary>
		/// A newly selected object starts unfiltered, so the required filter is dropped and the
		/// buttons are set back to Show All.
		/// </summary>
		protected override void OnSelectedObjectsChanged(EventArgs e) {
			base.OnSelectedObjectsChanged(e);
			//remove old attribute
			removeBrowsableAttributes(checkBrowsableAttribute);
			// The buttons are null when the base controls held no ToolStrip, so the reset is
			// skipped then.
			if (this._toolStripButtonShowRequired != null) {
				this._toolStripButtonShowRequired.Checked = false;
				this._toolStripButtonShowAll.Checked = true;
			}
		}


		ToolStripButton _toolStripButtonShowRequired = null;
		ToolStripButton _toolStripButtonShowAll = null;
		/// <summary>
		/// Attribute that Show Required filters on; when it is null the buttons leave
		/// BrowsableAttributes untouched.
		/// </summary>
		Attribute checkBrowsableAttribute = null;
		public FilterablePropertyGrid(Attribute checkAttribute)
			: this(checkAttribute, null) {
		}

		const string defaultLanguageShowPassword = "Show Password";
		const string defaultLanguageShowAll = "Show All";
		const string defaultLanguageShowRequired = "Show Required";

		public FilterablePropertyGrid(Attribute checkAttribute, ResourceManager resources) : base() {
			// Buttons and menu are created inside this loop for the ToolStrip found among the base
			// controls; if none is found they stay null.
			foreach (Control control in base.Controls) {
				if (control is ToolStrip) {
					ToolStrip toolbar = control as ToolStrip;
					ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
					toolbar.Items.Insert(0, toolStripSeparator1);
					//Show All
					this._toolStripButtonShowAll = new ToolStripButton();
					this._toolStripButtonShowAll.Text = ResourceString(resources, "showAllButton.Text", defaultLanguageShowAll);
					this._toolStripButtonShowAll.ToolTipText = ResourceString(resources, "showAllButton.ToolTipText", defaultLanguageShowAll);
					this._toolStripButtonShowAll.CheckOnClick = false;
					this._toolStripButtonShowAll.Checked = true;
					this._toolStripButtonShowAll.Image = ResourceImage(resources, "ShowAllButton.png");
					this._toolStripButtonShowAll.Click += new System.EventHandler(OnToolStripButtonClick);
					//Show Required
					this._toolStripButtonShowRequired = new ToolStripButton();
					this._toolStripButtonShowRequired.Text = ResourceString(resources, "showRequiredButton.Text", defaultLanguageShowRequired);
					this._toolStripButtonShowRequired.ToolTipText = ResourceString(resources, "showRequiredButton.ToolTipText", defaultLanguageShowRequired);
					this._toolStripButtonShowRequired.CheckOnClick = false;
					this._toolStripButtonShowRequired.Checked = false;
					this._toolStripButtonShowRequired.Image = ResourceImage(resources, "ShowRequiredButton.png");
					this._toolStripButtonShowRequired.Click += new System.EventHandler(OnToolStripButtonClick);
					// Each insert goes to position 0, which leaves the order Show Required, Show
					// All, separator ahead of the standard toolbar items.
					toolbar.Items.Insert(0, _toolStripButtonShowAll);
					toolbar.Items.Insert(0, _toolStripButtonShowRequired);
					//register checkAttribute
					if (checkAttribute != null) {
						this.checkBrowsableAttribute = checkAttribute;
					}
					showPasswordMenuItem = new ToolStripMenuItem();
					passwordContextMenu = new ContextMenuStrip();
					passwordContextMenu.Items.AddRange(new ToolStripItem[] { showPasswordMenuItem });
					passwordContextMenu.Name = "M";
					passwordContextMenu.Size = new System.Drawing.Size(153, 48);
					// The new menu replaces any context menu the grid already had.
					this.ContextMenuStrip = passwordContextMenu;

					showPasswordMenuItem.Checked = false;
					showPasswordMenuItem.CheckOnClick = true;
					showPasswordMenuItem.Name = "showPaswordToolStripMenuItem";
					showPasswordMenuItem.Size = new System.Drawing.Size(152, 22);
					showPasswordMenuItem.Text = ResourceString(resources, "showPaswordToolStripMenuItem.Text", defaultLanguageShowPassword);
					showPasswordMenuItem.Click += new EventHandler(OnTPGShowPasswordClick);

					// Applies the starting Show All state, removing the check attribute if
					// BrowsableAttributes already matches it.
					onDisplayContent();
				}
			}
			// Created outside the loop, so the filter and refresher exist even when no ToolStrip
			// was found.
			this.passwordFilter = new PasswordAttributeFilter();
			this.refresher = new PropertyGridRefresher(this, this.passwordFilter);
		}

		PropertyGridRefresher refresher;
		PasswordAttributeFilter passwordFilter;

		ContextMenuStrip passwordContextMenu;

		protected override void OnLayout(LayoutEventArgs levent) {
			foreach (Control control in base.Controls) {
				if (control is ToolStrip) {
					ToolStrip toolBar = control as ToolStrip;
					// Each toolbar is resized to its preferred size before the base layout, so the
					// added buttons fit.
					toolBar.Size = toolBar.GetPreferredSize(Size.Empty);
				}
			}
			base.OnLayout(levent);
		}
		protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e) {
			base.OnPropertyValueChanged(e);
			// Re-applies the current password setting after every edit.
			OnClickTPGShowPasswordField(showPasswordMenuItem.Checked);
		}

		private static string ResourceString(ResourceManager resources, String id, String defaultContents) {
			String contents = null;
			if (resources != null) {
				contents = resources.GetString(id);
			}
			// Falls back to the built-in English text when no manager is given or the manager
			// lacks the key.
			return contents == null ? defaultContents : contents;
		}

		private Image ResourceImage(ResourceManager resources, String nameKey) {
			if (resources != null) {
				Image image = resources.GetObject(nameKey) as Image;
				if (image != null) {
					return image;
				}
			}
			// Otherwise the image comes from this assembly's manifest resource with that name; a
			// missing resource leaves a null stream, and the Bitmap constructor then throws.
			return new Bitmap(this.GetType().Assembly.GetManifestResourceStream(nameKey));
		}

		private void OnToolStripButtonClick(object sender, EventArgs e) {
			if (sender is ToolStripButton) {
				ToolStripButton button = sender as ToolStripButton;
				// The two buttons act as a radio pair: the clicked one is checked and the other is
				// set to the opposite state.
				button.Checked = true;
				if (button.Equals(this._toolStripButtonShowRequired)) {
					this._toolStripButtonShowAll.Checked = !this._toolStripButtonShowRequired.Checked;
				}
				else {
					this._toolStripButtonShowRequired.Checked = !this._toolStripButtonShowAll.Checked;
				}
			}
			onDisplayContent();
		}

		private void OnTPGShowPasswordClick(object sender, EventArgs e) {
			OnClickTPGShowPasswordField(showPasswordMenuItem.Checked);
		}

		private void OnClickTPGShowPasswordField(bool showPassword) {
			passwordFilter.showPassword = showPassword;
			// The refresher rewrites the attributes of the existing entries, and the grid then
			// repaints to show the change.
			refresher.Refresh();
			this.Refresh();
		}
		private void onDisplayContent() {
			if (this._toolStripButtonShowRequired == null || this.checkBrowsableAttribute == null)
				return;

			// The attribute is added only if it is not already matched, so repeated clicks do not
			// stack copies.
			if (this._toolStripButtonShowRequired.Checked && !this.BrowsableAttributes.Matches(this.checkBrowsableAttribute)) {
				//add attribute
				addBrowsableAttributes(this.checkBrowsableAttribute);
				return;
			}
			if (!this._toolStripButtonShowRequired.Checked && this.BrowsableAttributes.Matches(this.checkBrowsableAttribute)) {
				//remove attribute
				removeBrowsableAttributes(this.checkBrowsableAttribute);
				return;
			}
		}

		private void addBrowsableAttributes(Attribute attribute) {
			if (attribute == null)
				return;

			// Builds a new collection with the attribute appended, because an AttributeCollection
			// cannot be changed in place.
			Attribute[] attributes = new Attribute[this.BrowsableAttributes.Count + 1];
			this.BrowsableAttributes.CopyTo(attributes, 0);
			attributes[this.BrowsableAttributes.Count] = attribute;
			this.BrowsableAttributes = new AttributeCollection(attributes);
		}
		private void removeBrowsableAttributes(Attribute attribute) {
			if (attribute == null)
				return;

			List<Attribute> att4List = new List<Attribute>();
			foreach (Attribute attributie in this.BrowsableAttributes) {
				// Removal compares by type, so every attribute of the given attribute's type is
				// dropped, whatever its value.
				if (!attributie.GetType().Equals(attribute.GetType())) {
					att4List.Add(attributie);
				}
			}
			this.BrowsableAttributes = new AttributeCollection(att4List.ToArray());
		}

		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
		}
	}
}
