using System;
using System.Drawing;
using System.Windows.Forms;

namespace e_NoteBook {
    /// <summary>
    /// The find and replace window. It is made once and hidden when closed, and searches the
    /// outline that Form1 hands it and the body editor.
    /// </summary>
    public class EnbFind : Form {
        public Form1 m_form1;
        public Ar m_ar;
        public RichTextBox m_txText;
        public EnbMru m_findMru = new EnbMru("FindMru", 10);
        public EnbMru m_replaceMru = new EnbMru("ReplaceMru", 10);
        private Label labelFind = new Label();
        private Label labelReplace = new Label();
        private ComboBox comboBoxFind = new ComboBox();
        private ComboBox comboBoxReplace = new ComboBox();
        private CheckBox checkBoxMatchCase = new CheckBox();
        private CheckBox checkBoxWholeWord = new CheckBox();
        private Button buttonFindTree = new Button();
        private Button buttonFindText = new Button();
        private Button buttonReplaceText = new Button();
        private Button buttonReset = new Button();
        private Button buttonClose = new Button();

        public EnbFind() {
            labelFind.Text = "検索する文字列";
            labelFind.SetBounds(12, 15, 100, 20);
            comboBoxFind.SetBounds(116, 12, 260, 20);
            labelReplace.Text = "置換後の文字列";
            labelReplace.SetBounds(12, 43, 100, 20);
            comboBoxReplace.SetBounds(116, 40, 260, 20);
            checkBoxMatchCase.Text = "大文字と小文字を区別する";
            checkBoxMatchCase.SetBounds(12, 70, 200, 20);
            checkBoxWholeWord.Text = "単語単位で検索する";
            checkBoxWholeWord.SetBounds(216, 70, 160, 20);
            buttonFindTree.Text = "目次を検索(F2)";
            buttonFindTree.SetBounds(12, 100, 120, 24);
            buttonFindTree.Click += delegate { buttonFindTreeSub(); };
            buttonFindText.Text = "本文を検索(F3)";
            buttonFindText.SetBounds(134, 100, 120, 24);
            buttonFindText.Click += delegate { buttonFindTextSub(); };
            buttonReplaceText.Text = "本文を置換(F4)";
            buttonReplaceText.SetBounds(256, 100, 120, 24);
            buttonReplaceText.Click += delegate { buttonReplaceTextSub(); };
            buttonReset.Text = "リセット(F5)";
            buttonReset.SetBounds(134, 128, 120, 24);
            buttonReset.Click += delegate { buttonResetSub(); };
            buttonClose.Text = "閉じる(F6)";
            buttonClose.SetBounds(256, 128, 120, 24);
            buttonClose.Click += delegate { buttonCloseSub(); };
            Controls.AddRange(new Control[] { labelFind, comboBoxFind, labelReplace, comboBoxReplace,
                checkBoxMatchCase, checkBoxWholeWord, buttonFindTree, buttonFindText,
                buttonReplaceText, buttonReset, buttonClose });
            ClientSize = new Size(388, 164);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "検索と置換";
            // The object is reused, so the close box only hides the window.
            FormClosing += delegate(object sender, FormClosingEventArgs e) {
                if (e.CloseReason == CloseReason.UserClosing) {
                    e.Cancel = true;
                    buttonCloseSub();
                }
            };
        }

        public void SetComboBoxFind(string sText) {
            comboBoxFind.Text = sText;
        }

        /// <summary>
        /// Lists the recent texts, newest first, and focuses the find box.
        /// </summary>
        public void FocusOnFindReplace() {
            SetItems(comboBoxFind, m_findMru);
            SetItems(comboBoxReplace, m_replaceMru);
            Activate();
            comboBoxFind.Focus();
            comboBoxFind.SelectAll();
        }

        public void buttonFindTreeSub() {
            string s = FindText();
            if (s == "")
                return;
            m_ar.FindTree(s, FindOptions());
            m_form1.Invalidate();
        }

        public void buttonFindTextSub() {
            string s = FindText();
            if (s != "")
                FindNext(s);
        }

        /// <summary>
        /// Replaces the body's selection when it is the find text, then finds the next place.
        /// </summary>
        public void buttonReplaceTextSub() {
            string s = FindText();
            if (s == "")
                return;
            StringComparison c = checkBoxMatchCase.Checked
                ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (string.Equals(m_txText.SelectedText, s, c)) {
                string sReplace = comboBoxReplace.Text;
                if (sReplace != "") {
                    m_replaceMru.InsertItem(sReplace);
                    SetItems(comboBoxReplace, m_replaceMru);
                }
                m_txText.SelectedText = sReplace;
            }
            FindNext(s);
        }

        /// <summary>
        /// Selects the next place after the body's selection where the text stands.
        /// </summary>
        private void FindNext(string s) {
            int start = m_txText.SelectionStart + m_txText.SelectionLength;
            int index = m_txText.Find(s, start, FindOptions());
            // Mono's Find does not select what it finds.
            if (index >= 0)
                m_txText.Select(index, s.Length);
            else
                MessageBox.Show("「" + s + "」は見つかりません。", "本文を検索");
        }

        public void buttonResetSub() {
            m_ar.RemoveFindFlags();
            m_form1.Invalidate();
        }

        public void buttonCloseSub() {
            Hide();
        }

        /// <summary>
        /// The text in the find box, recorded at the top of the recent list unless empty.
        /// </summary>
        private string FindText() {
            string s = comboBoxFind.Text;
            if (s != "") {
                m_findMru.InsertItem(s);
                SetItems(comboBoxFind, m_findMru);
            }
            return s;
        }

        private RichTextBoxFinds FindOptions() {
            RichTextBoxFinds c = RichTextBoxFinds.None;
            if (checkBoxMatchCase.Checked)
                c |= RichTextBoxFinds.MatchCase;
            if (checkBoxWholeWord.Checked)
                c |= RichTextBoxFinds.WholeWord;
            return c;
        }

        /// <summary>
        /// Refills the list and keeps the text that the box held.
        /// </summary>
        private void SetItems(ComboBox comboBox, EnbMru mru) {
            string s = comboBox.Text;
            comboBox.Items.Clear();
            for (int i = 0; i <= mru.GetUpperBound(); i++)
                comboBox.Items.Add(mru.GetAt(i));
            comboBox.Text = s;
        }
    } // class EnbFind
} // namespace
