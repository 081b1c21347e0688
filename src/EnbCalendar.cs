using System;
using Microsoft.Win32;

namespace e_NoteBook {
    /// <summary>
    /// The current date and time written in each of the culture's standard formats, the format
    /// last chosen first. The chosen format is kept in the registry key given to the constructor.
    /// </summary>
    public class EnbCalendar : EnbStringArray {
        private static readonly string[] m_formats = { "f", "g", "D", "d", "T", "t" };
        public const int m_maxUb = 5;
        private const string m_formatKey = "calendarFormat";
        private string m_registryName;
        private string[] m_entryFormats = new string[m_maxUb + 1];

        public EnbCalendar(string sRegistryName) {
            m_registryName = sRegistryName;
        }

        /// <summary>
        /// Fills the list anew; a stored value that is not one of the formats reads as the first.
        /// </summary>
        public void AddNow() {
            RemoveAll();
            DateTime now = DateTime.Now;
            int first = 0;
            RegistryKey pk = Registry.CurrentUser.OpenSubKey(m_registryName, false);
            if (pk != null)
                first = Math.Max(0, Array.IndexOf(m_formats, pk.GetValue(m_formatKey, "")));
            m_entryFormats[0] = m_formats[first];
            for (int i = 0, n = 1; i <= m_maxUb; i++) {
                if (i != first)
                    m_entryFormats[n++] = m_formats[i];
            }
            foreach (string format in m_entryFormats)
                Add(now.ToString(format));
        }

        /// <summary>
        /// Nothing is written when the key does not exist yet.
        /// </summary>
        public void WriteRegistry(int nIndex) {
            RegistryKey pk = Registry.CurrentUser.OpenSubKey(m_registryName, true);
            if (pk != null)
                pk.SetValue(m_formatKey, m_entryFormats[nIndex]);
        }
    } // class EnbCalendar
} // namespace
