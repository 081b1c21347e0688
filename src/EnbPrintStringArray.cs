/*
 * Print lines are stored as "indent text" and are read either by index or through a cursor.
 * GoToHomePosition puts the cursor before the first element. Each ReadLine advances it and splits
 * off the indent, returning null and indent 0 once the last element has been read.
 */
using System;
using System.Windows.Forms;

namespace e_NoteBook {
    public class EnbPrintStringArray : EnbStringArray {
        public EnbPrintStringArray(){
            GoToHomePosition();
        }
        private int m_line;
        public void GoToHomePosition() {
            m_line = -1;
        }
        public bool HasMoreLines() {
            if (m_line < GetUpperBound()) {
                return true;
            }
            else {
                return false;
            }
        }
        public string GetAt(int nIndex) {
            int nIndent;
            return GetAt(nIndex, out nIndent);
        }
        /// <summary>
        /// "3 Title" gives indent 3 and "Title". Without a space the whole line comes back with
        /// indent 0. A non-numeric prefix also gives indent 0 but is still dropped. Both of these
        /// cases show an error message.
        /// </summary>
        public string GetAt(int nIndex, out int nIndent) {
            string sLine = base.GetAt(nIndex);
            int nSpace = sLine.IndexOf(" ");
            if (nSpace >= 0) {
                try {
                    nIndent = Convert.ToInt32(sLine.Substring(0, nSpace));
                }
                catch (Exception e) {
                    MessageBox.Show("Error:CPrintStringArray.GetAt1" + e.Message);
                    nIndent = 0;
                }
                return sLine.Substring(nSpace + 1);
            }
            else {
                MessageBox.Show("Error:CPrintStringArray.GetAt2");
                nIndent = 0;
                return sLine;
            }
        }
        public string ReadLine() {
            int nIndent;
            return ReadLine(out nIndent);
        }
        public string ReadLine(out int nIndent) {
            if (!HasMoreLines()) {
                nIndent = 0;
                return null;
            }
            else {
                m_line++;
                return GetAt(m_line, out nIndent);
            }
        }
    }
}
