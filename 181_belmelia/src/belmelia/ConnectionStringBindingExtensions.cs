/*
 * Keeps a DbConnectionStringBuilder in step with an editor of type Je. The builder's connection
 * string is passed to the editor's Y method. The editor's i() result is then copied back into the
 * builder at binding time and again after each property value change.
 */
using System;

namespace belmelia
{
	internal static class ConnectionStringBindingExtensions
	{
		internal static void BindConnectionString(this Je editor, System.Data.Common.DbConnectionStringBuilder builder)
		{
			ConnectionStringBinding binding = new ConnectionStringBinding(editor, builder);
			binding.LoadIntoEditor();
			// Copying back at once makes the builder match i() before the first change event
			// fires.
			builder.ConnectionString = editor.i();
			// The delegate keeps the binding object alive for as long as this subscription exists.
			editor.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(binding.OnPropertyValueChanged);
		}

		sealed class ConnectionStringBinding {
			private Je editor;

			private System.Data.Common.DbConnectionStringBuilder builder;

			public ConnectionStringBinding(Je editor, System.Data.Common.DbConnectionStringBuilder builder) {
				this.editor=editor;
				this.builder=builder;
			}

			public void LoadIntoEditor() {
				editor.Y(builder.ConnectionString);
			}

			public void OnPropertyValueChanged(object sender, System.EventArgs e) {
				builder.ConnectionString=editor.i();
			}
		}
	}
}
