/*
 * A modal dialog that asks for a diary year. It offers a number box, an OK button and a Cancel
 * button, and the caller reads numericUpDown1.Value after ShowDialog returns OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace e_NoteBook {
    /// <summary>
    /// Asks for the year of the diary. The range reaches past 1 to 9999, so Form1 makes the check.
    /// </summary>
    public class EnbNikki : Form {
        public NumericUpDown numericUpDown1 = new NumericUpDown();
        private Label labelYear = new Label();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public EnbNikki() {
            // The bounds 0 and 10000 each lie one step outside the 1 to 9999 year range, so both
            // can come back from the dialog.
            numericUpDown1.Minimum = 0;
            numericUpDown1.Maximum = 10000;
            numericUpDown1.Location = new Point(12, 12);
            numericUpDown1.Size = new Size(80, 19);
            labelYear.Text = "年";
            labelYear.Location = new Point(96, 14);
            labelYear.AutoSize = true;
            buttonOK.Text = "OK";
            // Each button carries a DialogResult, so a click closes the modal dialog without any
            // handler. AcceptButton and CancelButton tie Enter and Esc to the same two buttons.
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(12, 44);
            buttonCancel.Text = "キャンセル";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(96, 44);
            Controls.AddRange(new Control[] { numericUpDown1, labelYear, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(240, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "日記帳を貼り付け";
        }
    }
}
