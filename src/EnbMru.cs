/*
 * Keeps a most-recently-used list of strings with the newest at index 0 and a capped length. The
 * list is stored under the application's key in HKEY_CURRENT_USER, in values named m_mruName
 * followed by the index.
 */
using System;
using Microsoft.Win32;

namespace e_NoteBook {
    public class EnbMru : EnbStringArray {
        public EnbMru(string sMruName, int nMaxCount) {
            m_mruName = sMruName;
            // Holds the highest index kept. For example, a count of 30 gives 29.
            m_maxUb = nMaxCount - 1;
        }

        public int MaxUb() {
            return m_maxUb;
        }

        int m_maxUb;
        public void InsertItem(string sItem) {
            int ub = GetUpperBound();
            // When the item is already first, the list is left as it is. Otherwise every copy is
            // removed, the item is put at the front, and SetSize is called with the maximum count.
            if (ub >= 0 && GetAt(0) == sItem)
                return;
            // The loop runs backwards so that RemoveAt does not shift indexes that are still to be
            // checked.
            for (int i = ub; i >= 0 ; i--) {
                if (GetAt(i) == sItem)
                    RemoveAt(i);
            }
            InsertAt(0, sItem);
            SetSize(m_maxUb + 1);
        }

        public void RemoveItem(string sItem) {
            int ub = GetUpperBound();
            for (int i = ub; i >= 0; i--) {
                if (GetAt(i) == sItem)
                    RemoveAt(i);
            }
        }

        private string m_mruName;
        public void ReadRegistry() {
            RemoveAll();
            RegistryKey pk = Registry.CurrentUser.OpenSubKey("Software\\ixnoria\\e-NoteBook", false);
            if (pk != null) {
                for (int i = 0; i <= m_maxUb; i++) {
                    String s = (string)pk.GetValue(m_mruName + i.ToString(), "");
                    // Reading stops at the first empty or missing value, so an empty value marks
                    // the end of the list.
                    if (s == "")
                        break;
                    Add(s);
                }
            }
        }

        public void WriteRegistry() {
            RegistryKey pk = Registry.CurrentUser.OpenSubKey("Software\\ixnoria\\e-NoteBook", true);
            if (pk != null) {
                int ub = GetUpperBound();
                for (int i = 0; i <= m_maxUb; i++) {
                    // Unused slots are written as empty strings, so ReadRegistry stops there and
                    // entries left from a longer list are overwritten. Nothing is written when the
                    // key does not exist.
                    if (i <= ub)
                        pk.SetValue(m_mruName + i.ToString(), GetAt(i));
                    else
                        pk.SetValue(m_mruName + i.ToString(), "");
                }
            }
        }
    } // class EnbMru
} // namespace
