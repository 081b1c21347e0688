using System.Drawing;
using System.Windows.Forms;

namespace e_NoteBook {
    /// <summary>
    /// The version dialog with the licence entry. However it closes, the user ID and key boxes
    /// keep only a pair that ENoteBookLicense accepts, else what they held when it opened.
    /// </summary>
    public class EnbVersion : Form {
        public Label labelProductName = new Label();
        public Label labelVersion = new Label();
        public Label labelCopyRight = new Label();
        public TextBox textBoxUserId = new TextBox();
        public TextBox textBoxPassword = new TextBox();
        private Label labelUserId = new Label();
        private Label labelPassword = new Label();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();
        /// <summary>
        /// These hold the box texts from the last time the dialog became visible, and FormClosing
        /// writes them back after a refused pair.
        /// </summary>
        private string m_userId = "";
        private string m_password = "";

        public EnbVersion() {
            labelProductName.SetBounds(12, 12, 360, 20);
            labelVersion.SetBounds(12, 36, 360, 20);
            labelCopyRight.SetBounds(12, 60, 360, 20);
            labelUserId.Text = "ユーザーＩＤ";
            labelUserId.SetBounds(12, 96, 110, 20);
            textBoxUserId.SetBounds(126, 94, 246, 19);
            labelPassword.Text = "ライセンスキー";
            labelPassword.SetBounds(12, 124, 110, 20);
            textBoxPassword.SetBounds(126, 122, 246, 19);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(216, 156);
            buttonCancel.Text = "キャンセル";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(297, 156);
            Controls.AddRange(new Control[] { labelProductName, labelVersion, labelCopyRight,
                labelUserId, textBoxUserId, labelPassword, textBoxPassword, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(384, 192);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "バージョン情報";
            VisibleChanged += new System.EventHandler(EnbVersion_VisibleChanged);
            FormClosing += new FormClosingEventHandler(EnbVersion_FormClosing);
        }

        /// <summary>
        /// The handler runs both when the dialog is shown and when it is hidden. Only showing
        /// records, so hiding after a close never overwrites the saved texts with typed ones.
        /// </summary>
        private void EnbVersion_VisibleChanged(object sender, System.EventArgs e) {
            if (Visible) {
                m_userId = textBoxUserId.Text;
                m_password = textBoxPassword.Text;
            }
        }

        private void EnbVersion_FormClosing(object sender, FormClosingEventArgs e) {
            // A matching key returns at once and leaves the typed pair in the boxes. Any other
            // result falls through to the restore below.
            if (ENoteBookLicense.ENoteBookUserKey(textBoxUserId.Text) == textBoxPassword.Text)
                return;
            // The warning appears only after OK and only when a box differs from what was
            // recorded. Cancel, the close box, or OK on an untouched pair all close without a
            // message.
            if (DialogResult == DialogResult.OK
                && (textBoxUserId.Text != m_userId || textBoxPassword.Text != m_password))
                MessageBox.Show("ユーザーＩＤまたはライセンスキーが正しくありません。",
                                "ライセンスキー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            // The restore runs for every refused close, including the silent ones, so refused text
            // never reaches the next showing.
            textBoxUserId.Text = m_userId;
            textBoxPassword.Text = m_password;
        }
    }
}
