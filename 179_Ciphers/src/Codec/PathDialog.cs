using System.Threading;
using System.Windows.Forms;
using System.Drawing;

namespace Codec {
    internal sealed class PathDialog : Form {
        private Label pathLabel;
        private TextBox pathTextBox;
        private Button okButton;
        [System.Runtime.CompilerServices.SpecialName]
        public string PathText() {
            return (object)ChunkedSinkStream.GetControlText<Control>(pathTextBox, 413, 405) as string;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string NameText() {
            return (object)ChunkedSinkStream.GetControlText<Control>(editorControls.InputBox, 601, 593) as string;
        }
        private GraphicsPainter.EditorControls editorControls = new GraphicsPainter.EditorControls();
        public PathDialog() {
            InitializeComponent();
        }
        private void InitializeComponent() {
            pathLabel = new Label();
            editorControls.Title = new Label();
            pathTextBox = new TextBox();
            editorControls.InputBox = new TextBox();
            okButton = new Button();
            editorControls.SubmitButton = new Button();
            this.SuspendLayout();
            pathLabel.AutoSize = true;
            pathLabel.Location = new Point(12, 15);
            pathLabel.Name = MelmeTro.core.ConfigSetting.Ⴅ(4, 233230450, typeof(Block28));
            pathLabel.Size = new Size(58, 13);
            pathLabel.TabIndex = 0;
            pathLabel.Text = MelmeTro.core.ConfigSetting.Ⴅ(8, 233230450, typeof(MelmeTro.core.j2cs.JavaEnumeration));
            editorControls.Title.AutoSize = true;
            editorControls.Title.Location = new Point(12, 41);
            editorControls.Title.Name = ConstantLookup.Decode(1, 824807707, 9);
            editorControls.Title.Size = new Size(56, 13);
            editorControls.Title.TabIndex = 1;
            editorControls.Title.Text = CollectionVisitor.DecodeString(1539191390, 3, 1, 'j');
            pathTextBox.Anchor = (AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            pathTextBox.Location = new Point(76, 12);
            pathTextBox.Name = CollectionVisitor.DecodeString(1539191464, 14, 3, '\u0002');
            pathTextBox.Size = new Size(226, 20);
            pathTextBox.TabIndex = 0;
            editorControls.InputBox.Anchor = (AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            editorControls.InputBox.Location = new Point(76, 38);
            editorControls.InputBox.Name = NodeWriter.DecryptString(typeof(PathHelper.Separator), 3, 2032561055, 'y');
            editorControls.InputBox.PasswordChar = '*';
            editorControls.InputBox.Size = new Size(226, 20);
            editorControls.InputBox.TabIndex = 1;
            okButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(146, 64);
            okButton.Name = NumberHelper.Decode(1, 3, 1108394899);
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 3;
            okButton.Text = NumberHelper.Decode(1, 6, 1108394898);
            editorControls.SubmitButton.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right));
            editorControls.SubmitButton.DialogResult = DialogResult.Cancel;
            editorControls.SubmitButton.Location = new Point(227, 64);
            editorControls.SubmitButton.Name = CollectionVisitor.DecodeString(1539191471, 9, 0, 'F');
            editorControls.SubmitButton.Size = new Size(75, 23);
            editorControls.SubmitButton.TabIndex = 4;
            editorControls.SubmitButton.Text = NodeWriter.DecryptString(typeof(ResourceKey), 6, 2032561054, 'v');
            this.AcceptButton = okButton;
            this.AutoScaleDimensions = new SizeF(6.0f, 13.0f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = editorControls.SubmitButton;
            this.ClientSize = new Size(314, 99);
            this.Controls.Add(editorControls.SubmitButton);
            this.Controls.Add(okButton);
            this.Controls.Add(editorControls.InputBox);
            this.Controls.Add(pathTextBox);
            this.Controls.Add(editorControls.Title);
            this.Controls.Add(pathLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = AssemblyLoader.DecodeString(127055237, 3, null);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = AssemblyLoader.DecodeString(127054960, 5, null);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        static PathDialog() {
            PacketCodec.RegisterResourceResolver();
        }
        /// <summary>
        /// Releases the monitor only when (selector ^ key) equals 65. Any other pair leaves the
        /// lock held.
        /// </summary>
        internal static void ReleaseLock<T0>(T0 target, short selector, char key) {
            if (((selector ^ key) - 65) == 0) {
                Monitor.Exit((object)target);
            }
        }
    }
}
