/*
 * Keeps the editor's shared state on top of an outline array and turns that array into screen,
 * print and search results. Each entry is a begin line, which carries flag characters and the
 * entry text, followed by its children and then a matching end delimiter, so the methods walk the
 * array with a depth counter. Initialize and SetM_h reset the view state and derive the line
 * metrics from m_font. UpdateLineInfo maps screen rows to array indexes, and FindTree and
 * CloseForward set the open flags it reads. ArToPrintArray flattens the tree into m_printArray,
 * and the insert methods record an undo snapshot before they change the array.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace e_NoteBook {

    public class EnbArrayVariables : EnbArray {
        /// <summary>
        /// A hidden text box that FindTree loads with each entry's text to run the search;
        /// Initialize keeps it invisible.
        /// </summary>
        private RichTextBox m_findRichTextBox = new RichTextBox();
        public EnbArrayVariables() {
            // Every slot must hold an object before Initialize runs, because Initialize writes
            // m_arIndex on each slot. The array itself already exists here because field
            // initializers run before the constructor body.
            for (int i = 0; i <= m_maxTxLineUb; i++)
                m_lineInfo[i] = new EnbLineInfo();
            this.Initialize();
        }
        public string m_fileName = "";
        /// <summary>
        /// Empties the outline and resets the view: the index fields go back to -1, meaning none,
        /// and each screen slot is marked as showing no array line.
        /// </summary>
        public void Initialize() {
            RemoveAll();
            SetM_h();
            m_fileName = "";
            m_txLineUb = -1;
            m_txIndex = -1;
            m_arIndexSave = -1;
            m_arTextSave = "";
            for (int i = 0; i <= m_maxTxLineUb; i++)
                m_lineInfo[i].m_arIndex = -1;
            m_findRichTextBox.Visible = false;
        }
        public Font m_font = new Font("ＭＳ Ｐ明朝", 10);	//フォント
        public int m_h = 10;
        public int m_delta = 5;
        /// <summary>
        /// Integer math truncates. For example, a font Height of 16 gives m_h = 1920 / 100 = 19 and
        /// m_delta = 9.
        /// </summary>
        public void SetM_h() {
            m_h = m_font.Height * 120 / 100;	//１行の高さ
            m_delta = m_h / 2;					//行とのギャップ
        }
        public int m_scrollbarValue = -1;
        public int m_btOpenMouseDownIndex = -1;
        public EnbMru m_fileMru = new EnbMru("FileMru", 30);
        public EnbCalendar m_calendar = new EnbCalendar("Software\\ixnoria\\e-NoteBook");
        public int m_split = 0;
        /// <summary>
        /// Returns an empty string unless the button option is on, so printed lines get no marker
        /// by default. Any other status prints as the none marker.
        /// </summary>
        private String StatusButton(char flag) {
            if (m_bPrintButtonOption == false)return "";
            else if (flag == m_statusFlagComplete) return m_completeButton;
            else if (flag == m_statusFlagCancel) return m_cancelButton;
            else if (flag == m_statusFlagEmergency) return m_emergencyButton;
            else if (flag == m_statusFlagQuestion) return m_questionButton;
            else return m_noneButton;
        }
        /// <summary>
        /// Only begin lines are tested, because flags sit on begin lines and end delimiters carry
        /// none.
        /// </summary>
        public bool IsSelected() {
            int ub = this.GetUpperBound();
            for (int i = 0; i <= ub; i++)
                if (IsBeginPrefix(i) && IsFlag(i, m_selectFlagIndex, m_selectFlagSelect))
                    return true;
            return false;
        }
        /// <summary>
        /// Copies each selected entry together with its whole subtree. Copying starts at a begin
        /// line whose select flag is set and stops when its matching end delimiter brings the depth
        /// back to zero.
        /// </summary>
        private void CopySelected(EnbArray ar) {
            bool bCopy = false;
            int nLevel = 0;
            int ub = this.GetUpperBound();
            for (int i = 0; i <= ub; i++) {
                // While not copying, lines are skipped until a selected begin line appears. A
                // selected entry nested inside a copied subtree is copied once, as part of its
                // parent.
                if (bCopy == false) {
                    if (IsBeginPrefix(i) && IsFlag(i, m_selectFlagIndex, m_selectFlagSelect))
                        bCopy = true;
                    else
                        continue;
                }
                ar.Add(GetAt(i));
                if (IsBeginPrefix(i))
                    nLevel++;
                else if (IsEndDelimiter(i)) {
                    if (nLevel > 0) {
                        nLevel--;
                        if (nLevel == 0)
                            bCopy = false;
                    } else
                        MessageBox.Show("Error: CopySelected1");
                } else
                    MessageBox.Show("Error: CopySelected2");
            }
        }
        private void CopyAll(EnbArray ar) {
            int ub = this.GetUpperBound();
            for (int i = 0; i <= ub; i++)
                ar.Add(GetAt(i));
        }
        public bool m_bPrintNumberOption = true;
        public bool m_bPrintButtonOption = false;
        public bool m_bPrintEnglishOption = false;
        public bool m_bPrintBunsyoOption = true;
        public bool m_bNoPrintContentsOption = true;
        public bool m_bCloseForwardOption = true;
        /// <summary>
        /// With bContent true, each entry prints only its first line, indented five spaces per
        /// level. Otherwise its full text prints under a line break. Each printed line starts with
        /// the entry's depth and a space.
        /// </summary>
        public void ArToPrintArray(bool bContent) {
            // Holds one sibling counter per depth, indexed by nLevel, for building outline
            // numbers.
            int[] nSerial = new int[100];
            EnbArray ar = new EnbArray();
            bool bPrintSelectedOnly = false;
            bool bPrintThis = true;

            m_printArray.RemoveAll();
            m_printArray.GoToHomePosition();

            // With the m_bPrintBunsyoOption on, only the selected subtrees are copied. With it
            // off, the whole array is copied and each begin line is printed only if its own select
            // flag is set. Unselected children of a selected entry are then left out, but they
            // still advance the numbering.
            if (IsSelected()) {
                if (m_bPrintBunsyoOption)
                    CopySelected(ar);
                else {
                    CopyAll(ar);
                    bPrintSelectedOnly = true;
                }
            } else
                CopyAll(ar);

            ar.RemoveBlankLines(false);

            int nLevel = 0;
            nSerial[nLevel] = 0;
            int ub = ar.GetUpperBound();
            for (int i = 0; i <= ub; i++) {
                if (ar.IsBeginPrefix(i)) {
                    if (bPrintSelectedOnly) {
                        if (ar.IsFlag(i, m_selectFlagIndex, m_selectFlagSelect))
                            bPrintThis = true;
                        else
                            bPrintThis = false;
                    }
                    nSerial[nLevel]++;
                    string s = ar.GetAt(i).Substring(m_textBeginIndex);
                    // Turning CRLF into LF and back makes every lone LF a CRLF without doubling
                    // the existing pairs.
                    s = s.Replace(m_crlf, "\n");
                    s = s.Replace("\n", m_crlf);
                    string sButton = StatusButton(ar.GetAt(i)[m_statusFlagIndex]);
                    string sNumber = "";
                    int j;
                    if (m_bPrintNumberOption) {
                        // The counters from the top level down to this depth are joined with dots
                        // and followed by two spaces. For example, with nSerial = [2, 3] at nLevel
                        // 1, the loop builds "2.3  ".
                        for (j = 0; j <= nLevel; j++) {
                            if (j == nLevel)
                                sNumber += nSerial[j].ToString() + "  ";
                            else
                                sNumber += nSerial[j].ToString() + ".";
                        }
                    }
                    // Trailing line breaks are removed two characters at a time, so an entry adds
                    // no blank lines at its end.
                    while (true)
                        if (s.EndsWith(m_crlf))
                            s = s.Substring(0, s.Length - 2);
                        else
                            break;
                    int k = s.IndexOf(m_crlf);//２行目をサーチ
                    if (bContent) {
                        if (k >= 0)
                            s = s.Substring(0, k);
                        string sIndent = new string(' ', nLevel * 5);
                        if (bPrintThis)
                            m_printArray.Add(nLevel + " " + sIndent + sButton + sNumber + s);
                    } else {
                        // The first line is kept and a second line break is added after it, so
                        // "A\r\nB" becomes "A\r\n\r\nB", with a blank line between the first line
                        // and the rest.
                        if (k >= 0)
                            s = s.Substring(0, k) + m_crlf + s.Substring(k);
                        if (bPrintThis)
                            m_printArray.Add(nLevel + " \r\n" + sButton + sNumber + s);
                    }
                    // The next lines are this entry's children, so the counter for that depth
                    // starts at zero and the first child is numbered 1.
                    nLevel++;
                    nSerial[nLevel] = 0;
                }
                else if (ar.IsEndDelimiter(i)) {
                    // Leaving a subtree returns the counting to the parent depth, whose counter
                    // kept its value.
                    if (nLevel > 0)
                        nLevel--;
                    else
                        MessageBox.Show("Error:ArToPrintArray1");
                }
                else
                    MessageBox.Show("Error:ArToPrintArray2");
            }
        }

        public EnbPrintStringArray m_printArray = new EnbPrintStringArray();
        public Font m_printFont = new Font("ＭＳ Ｐ明朝", 14);	//印刷フォント

        public int m_txLineUb;
        public int m_txIndex;
        public int m_arIndexSave;
        public String m_arTextSave;
        
        /// <summary>
        /// First pass: the find flag is set to found on entries whose text matches and to not
        /// found on the others. The hidden RichTextBox lets Find apply the same RichTextBoxFinds
        /// options the editor uses.
        /// </summary>
        public void FindTree(string sText, RichTextBoxFinds c) {
            // The first pass overwrites the find flag on every begin line, so results from an
            // earlier search don't linger.
            int ub = this.GetUpperBound();
            for (int i = 0; i <= ub; i++) {
                if (IsBeginPrefix(i)) {
                    m_findRichTextBox.Text = GetAt(i).Substring(m_textBeginIndex);
                    if (m_findRichTextBox.Find(sText, 0, c) >= 0)
                        SetFlag(i, m_findFlagIndex, m_findFlagFound);
                    else
                        SetFlag(i, m_findFlagIndex, m_findFlagNotFound);
                }
            }
            // Second pass: for every entry that has children, the open flag is set when any
            // descendant matches and cleared otherwise. The scan stops when the subtree closes.
            for (int i = 0; i < ub; i++) {
                if (IsBeginPrefix(i) && IsBeginPrefix(i + 1)) {
                    // Each parent is first closed and then reopened only if a match is found. Its
                    // own match is not counted, because the scan starts at i + 1.
                    SetFlag(i, m_openFlagIndex, m_openFlagClose);
                    // The depth starts at 1 for the parent itself, so it reaches zero at the
                    // parent's own end delimiter.
                    int nLevel = 1;
                    for (int j = (i + 1); j <= ub; j++) {
                        if (IsBeginPrefix(j)) {
                            nLevel++;
                            if (IsFlag(j, m_findFlagIndex, m_findFlagFound)) {
                                SetFlag(i, m_openFlagIndex, m_openFlagOpen);
                                break;
                            }
                        } else if (IsEndDelimiter(j)) {
                            nLevel--;
                            if (nLevel == 0)
                                break;
                        } else
                            MessageBox.Show("Error:Ar.Find");
                    }//end for j
                }
            }
        }
        public DateTime m_startDate;
        public FileStream m_executeLock;
        public FileStream m_fileLock;
        public Rectangle m_dragBoxFromMouseDown;
        public EnbUndo m_undo = new EnbUndo();
        /// <summary>
        /// Converts the screen row of the last open-button press into an array index. It returns -1
        /// when no press is recorded.
        /// </summary>
        public int ArIndexFromBtOpen_MouseDownIndex() {
            if (m_btOpenMouseDownIndex < 0)
                return -1;
            else
                return m_lineInfo[m_btOpenMouseDownIndex].m_arIndex;
        }
        /// <summary>
        /// The snapshot is taken before the edit so that undo restores the earlier array. Inserting
        /// the end delimiter first and then the begin prefix at the same index leaves an empty
        /// leaf: the begin line at nArIndex and its end at nArIndex + 1.
        /// </summary>
        public void InsertBlankLine(int nArIndex) {
            m_undo.Insert(this);
            this.InsertAt(nArIndex, m_endDelimiter);
            this.InsertAt(nArIndex, m_beginPrefix);
            RemoveSelectFlags();
            SetParentsStatusFlag();
        }
        public DateTime m_lastKeyDown = DateTime.Now;
        public TimeSpan m_keyDelay = new TimeSpan(0, 0, 0, 0, 10);
        /// <summary>
        /// Holds one slot per screen row, 0 through m_maxTxLineUb.
        /// </summary>
        public EnbLineInfo[] m_lineInfo = new EnbLineInfo[m_maxTxLineUb + 1];
        public int m_txLineUbSave = 0;
        public bool m_bInitializeScrollBar = true;
        public EnbFind m_find = new EnbFind();
        /// <summary>
        /// Maps the visible rows, starting at outline row aStartIndex, to array indexes. Children
        /// of an entry that has children and its open flag not set are skipped through nOmitLevel,
        /// so those rows do not use screen lines.
        /// </summary>
        public void UpdateLineInfo(int aStartIndex) {
            String sTitle = "UpdateLineInfo";
            try {
                int ln;
                // Only the rows in use, up to m_txLineUb, are cleared, and rows with no entry keep
                // -1.
                for (ln = 0; ln <= m_txLineUb; ln++)
                    m_lineInfo[ln].m_arIndex = -1;
                int nArLine = -1;
                // Starts at -1 so that top-level entries get an indent of 0.
                int nLevel = -1;
                // Is zero while rows are visible. A closed parent sets it to 1, each nested begin
                // raises it and each end lowers it, so it returns to zero at that parent's own end
                // delimiter.
                int nOmitLevel = 0;
                int ub = this.GetUpperBound();
                for (int i = 0; i <= ub; i++) {
                    if (IsBeginPrefix(i)) {
                        nLevel++;
                        if (nOmitLevel > 0)
                            nOmitLevel++;
                        else {
                            nArLine++;
                            bool bHasChild;
                            // Despite its name, this flag is true only for an entry that has
                            // children and whose open flag is not set. Such a row is drawn with
                            // m_green and its subtree is hidden.
                            if (IsBeginPrefix(i + 1) && !IsFlag(i, m_openFlagIndex, m_openFlagOpen))
                                bHasChild = true;
                            else
                                bHasChild = false;
                            // Visible rows before aStartIndex are counted but not stored. With
                            // aStartIndex 3, for example, the fourth visible row fills screen row
                            // 0. The loop stops once the screen is full.
                            if (nArLine >= aStartIndex) {
                                ln = nArLine - aStartIndex;
                                if (ln > m_txLineUb)
                                    break;
                                m_lineInfo[ln].m_arIndex = i;
                                m_lineInfo[ln].m_indent = nLevel;
                                m_lineInfo[ln].m_status = Convert.ToChar(
                                    GetAt(i).Substring(m_statusFlagIndex, 1));
                                if (bHasChild)
                                    m_lineInfo[ln].m_green = true;
                                else
                                    m_lineInfo[ln].m_green = false;
                            }
                            if (bHasChild)
                                nOmitLevel++;
                        }
                    } else if (IsEndDelimiter(i)) {
                        nLevel--;
                        if (nOmitLevel > 0)
                            nOmitLevel--;
                    }
                    else
                        MessageBox.Show("Error: invalid delimiter", sTitle);
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, sTitle);
            }
        }
        /// <summary>
        /// Walks the subtree that follows index and clears the open flag on begin lines reached at
        /// depth zero. It returns at the first unmatched end delimiter.
        /// </summary>
        public void CloseForward(int index) {
            int ub = this.GetUpperBound();
            // The depth starts at 1 for the entry at index, so it reaches zero after that entry's
            // subtree. The begin lines seen next are its later siblings, and the parent's end
            // delimiter then ends the walk. For example, if A is followed by siblings B and C,
            // then B and C are closed and A's own flag is untouched.
            int nLevel = 1;
            for (int i = index + 1; i <= ub; i++) {
                if (IsBeginPrefix(i)) {
                    if (nLevel == 0)
                        SetFlag(i, m_openFlagIndex, m_openFlagClose);
                    nLevel++;
                }
                else if (IsEndDelimiter(i))
                    if (nLevel > 0)
                        nLevel--;
                    else
                        return;
                else {
                    MessageBox.Show("Error in: CloseForward");
                    return;
                }
            }
        }   // CloseForward
        public EnbVersion m_EnbVersion = new EnbVersion();
        public bool m_bDisposed = false;
        public bool m_bInPaint = false;

        /// <summary>
        /// Builds a diary subtree for year y at index i: one year entry, with an entry for each
        /// month and, inside it, an entry for each day. The weekday names are picked by DayOfWeek,
        /// which numbers Sunday as 0.
        /// </summary>
        public void InsertNikki(int i, int y) {
            m_undo.Insert(this);
            string[] a = { "日","月", "火", "水", "木", "金", "土" };
            DateTime d = new DateTime(y, 1, 1);
            this.InsertAt(i, m_endDelimiter);
            this.InsertAt(i, m_beginPrefix + (d.Year).ToString() + "年　日記\r\n");
            // Moving i past the year's begin line puts the later inserts inside the year entry,
            // before its end delimiter.
            i++;
            int nMonth = 0;
            try {
                while (true) {
                    if (d.Year > y) break;
                    if (d.Month > nMonth) {
                        // When a new month starts, i steps over the previous month's end
                        // delimiter, so each month becomes a sibling of the one before it.
                        if (nMonth > 0) i++;
                        this.InsertAt(i, m_endDelimiter);
                        this.InsertAt(i, m_beginPrefix + d.Year.ToString() + "年"
                                                       + d.Month.ToString() + "月" + "\r\n");
                        i++;
                        // nMonth tracks the last month written. d.Month goes above it exactly when
                        // d crosses into the next month.
                        nMonth++;
                    }
                    this.InsertAt(i, m_endDelimiter);
                    this.InsertAt(i, m_beginPrefix + d.Year.ToString() + "年"
                                                   + d.Month.ToString() + "月"
                                                   + d.Day.ToString() + "日(" 
                                                   + a[(int)d.DayOfWeek] + ")" + "\r\n");
                    // Each day is a leaf pair, so moving i by two puts the next day after the
                    // previous one, still inside the current month.
                    i += 2;
                    d = d.AddDays(1);
                }
            }
            catch { }
            RemoveSelectFlags();
            SetParentsStatusFlag();
        }
        public bool m_bFocusTxText = false;
        public bool m_monthCalendar1Used = false;
        public EnbArray m_unmodifiedENoteBookArray = new EnbArray();
    } // class EnbArrayVariables
} // namespace
