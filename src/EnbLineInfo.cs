/*
 * Four public fields: array index, indent, status character and green flag.
 */
using System.Windows.Forms;

namespace e_NoteBook {
    public class EnbLineInfo {
        public int m_arIndex = 0;
        public int m_indent = 0;
        public char m_status = ' ';
        public bool m_green = false;
    }
}
