/*
 * Prints an EnbPrintStringArray either as plain wrapped text or in book style, where each element
 * starts with a title in an indent-dependent font under a running header. In book style with
 * contents enabled, the first PrintPage event lays out the whole book once with drawing off,
 * letting SaveTitle record each title and its page into m_contentArray, and then prints those
 * contents pages before the text. Pagination carries across events through the array cursor,
 * m_overflowText and the page counters. Pages outside the printer's range are laid out without
 * being drawn.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Printing;
using System.Drawing;

namespace e_NoteBook {
    public class EnbTextPrintDocument : PrintDocument {
        /// <summary>
        /// Ten spaces that start every contents entry; a contents line shorter than this is drawn
        /// as a heading in the large font.
        /// </summary>
        private const string m_contentSpace = "          ";
        /// <summary>
        /// Body-font lines reserved at the top of each book page for the header text and its rule.
        /// </summary>
        private const int m_headerLines = 2;
        // 印刷用変数 *************************
        private bool m_bStartMakeContent;
        /// <summary>
        /// True only during the undrawn layout pass, when SaveTitle adds contents entries.
        /// </summary>
        private bool m_bMakeContent;
        private bool m_bHeaderPrinted;
        // 追加 2007/02/08
        private bool m_bAllowPrint;

        private bool m_bBook;
        private bool m_bNoPrintContents;

        /// <summary>
        /// Header page number. It is reset to 0 whenever the printed array changes, so text pages
        /// start at 1 in both the layout pass and the real pass.
        /// </summary>
        private int m_pageNumber;
        // 追加 2007/02/08
        private int m_absolutePageNumber;

        private string m_fileName = null;
        private EnbPrintStringArray m_arrayToPrint = null;
        private Font m_font = null;
        // 書籍用変数 **************************
        private Font m_largeFont = null;
        private Font m_middleLargeFont = null;
        private Font m_middleFont = null;
        private Font m_regularBoldFont = null;    //普通、太字
        private Font m_italicBoldFont = null;     // 斜体、太字
        private Font m_italicUnderlineBoldFont = null;    //斜体、下線、太字
        private Font m_smallBoldFont = null;
        private string m_overflowText = null;
        private EnbPrintStringArray m_textArray = null;
        private EnbPrintStringArray m_contentArray = new EnbPrintStringArray();
        private string m_contentsStr = "";
        private string m_headerTitle = "";
        // タブストップ用 *********************
        private StringFormat m_tabFormat = new StringFormat();
        private float m_tabInterval = 50;
        /// <summary>
        /// Ten stops at 50-unit intervals, set on m_tabFormat and copied into every StringFormat
        /// used for drawing.
        /// </summary>
        private float[] m_tabStops = new float[10];

        public EnbTextPrintDocument(string sFileName,
                                    EnbPrintStringArray aPrintStringArray,
                                    Font fPrintFont, bool bBook, bool bEnglish,
                                    bool bNoPrintContents) {

            m_fileName = Path.GetFileNameWithoutExtension(sFileName);
            m_textArray = aPrintStringArray;
            m_font = fPrintFont;
            m_bBook = bBook;
            m_bNoPrintContents = bNoPrintContents;
            // Title fonts by indent: 0 to 2 are bold at body size +5, +3 and +1, and 3 is bold at
            // body size. Level 4 is bold italic and level 5 bold italic underlined, both one point
            // smaller. Deeper levels are plain bold one point smaller.
            m_largeFont = new Font(m_font.Name, m_font.Size + 5, FontStyle.Bold);
            m_middleLargeFont = new Font(m_font.Name, m_font.Size + 3, FontStyle.Bold);
            m_middleFont = new Font(m_font.Name, m_font.Size + 1, FontStyle.Bold);
            m_regularBoldFont = new Font(m_font, FontStyle.Bold);
            m_italicBoldFont
                = new Font(m_font.Name, m_font.Size - 1, FontStyle.Bold | FontStyle.Italic);
            m_italicUnderlineBoldFont
                = new Font(m_font.Name, m_font.Size - 1,
                           FontStyle.Bold | FontStyle.Italic | FontStyle.Underline);
            m_smallBoldFont = new Font(m_font.Name, m_font.Size - 1, FontStyle.Bold);
            // -------------------------
            int nC = m_tabStops.GetUpperBound(0);
            while (nC >= 0) {
                m_tabStops[nC] = m_tabInterval;
                nC--;
            }
            m_tabFormat.SetTabStops(0, m_tabStops);
            if (bEnglish) {
                m_contentsStr = "Contents";
            }
            else {
                m_contentsStr = "目次";
            }
        }
        /// <summary>
        /// Runs before each print job, so every job rebuilds the contents and restarts the
        /// page-range count.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs ev) {
            base.OnBeginPrint(ev);
            m_bStartMakeContent = true;
            m_absolutePageNumber = 0;
        }

        /// <summary>
        /// Restarts at the first element with a fresh page count and no pending overflow. Setting
        /// HasMorePages to true starts the layout loop below and keeps the job going when
        /// BookPrintPage moves from the contents to the text.
        /// </summary>
        private void ChangeArrayToPrint(EnbPrintStringArray aPrintStringArray,
                                        PrintPageEventArgs ev) {
            m_arrayToPrint = aPrintStringArray;
            m_arrayToPrint.GoToHomePosition();
            m_overflowText = null;
            m_pageNumber = 0;
            // Each pass starts with no chapter title, so no title from an earlier pass or from a
            // contents line reaches its header.
            m_headerTitle = "";
            ev.HasMorePages = true;
        }

        protected override void OnPrintPage(PrintPageEventArgs ev) {
            base.OnPrintPage(ev);
            if (m_bStartMakeContent) {
                m_bStartMakeContent = false;
                ChangeArrayToPrint(m_textArray, ev);

                if (m_bBook && !m_bNoPrintContents) {
                    // Add section headers to this array
                    m_contentArray.RemoveAll();
                    // Uses the same "indent text" format as the text: a heading and two blank
                    // lines, followed by SaveTitle's entries.
                    m_contentArray.Add("0 " + m_contentsStr);
                    m_contentArray.Add("0 ");
                    m_contentArray.Add("0 ");
                    // Loop through whole book ####
                    m_bMakeContent = true;
                    m_bAllowPrint = false;
                    while (ev.HasMorePages) {
                        BookPrintPage(ev);
                    }
                    m_bMakeContent = false;
                    // Change printing array to contents page
                    ChangeArrayToPrint(m_contentArray, ev);
                    // BookPrintPage increments first, so the first contents page is numbered 3.
                    m_pageNumber = 2;
                }
            }
            // Main printing loop ###############################
            while (true) {
                // Counts every page produced, contents included, against FromPage and ToPage.
                // Pages before FromPage are laid out undrawn and the loop moves on, so each event
                // draws one page. With FromPage 3, the first event lays out pages 1 and 2 undrawn
                // and draws page 3.
                m_absolutePageNumber++;
                if (PrinterSettings.PrintRange == PrintRange.SomePages) {
                    if (m_absolutePageNumber >= PrinterSettings.FromPage) {
                        if (m_absolutePageNumber <= PrinterSettings.ToPage) {
                            m_bAllowPrint = true;
                        }
                        else {
                            ev.HasMorePages = false;
                            return;
                        }
                    }
                    else {
                        m_bAllowPrint = false;
                    }
                }
                else {
                    m_bAllowPrint = true;
                }
                if (m_bBook) {
                    BookPrintPage(ev);
                }
                else {
                    PlainPrintPage(ev);
                }
                // Once ToPage has been laid out, the job ends even if lines remain.
                if (PrinterSettings.PrintRange == PrintRange.SomePages
                    && m_absolutePageNumber >= PrinterSettings.ToPage) {
                    ev.HasMorePages = false;
                    return;
                }
                if (m_bAllowPrint) {
                    break;
                }
            }
        }

        private void PlainPrintPage(PrintPageEventArgs ev) {
            // Page height in body-font lines: a 900-unit margin height with an 18-unit line gives
            // 50. nUsedY counts the lines used so far.
            float yMax = ev.MarginBounds.Height / m_font.GetHeight(ev.Graphics);
            float yStartPos = 0.0f;
            int nUsedY = 0;
            string sPtrLine = null;
            // print overflow text -- if any exists -------
            if (m_overflowText != null) {
                yStartPos = ev.MarginBounds.Top + nUsedY * m_font.GetHeight(ev.Graphics);
                nUsedY += PrintLine(ev, m_overflowText, yStartPos);
                // An overflow that still does not fit fills this page and continues on the next.
                if (m_overflowText != null) {
                    ev.HasMorePages = true;
                    return;
                }
            }
            int nIndent;
            // A line that does not fit leaves its remainder in m_overflowText and ends the page.
            while ((nUsedY < yMax) && ((sPtrLine = m_arrayToPrint.ReadLine(out nIndent)) != null)) {
                yStartPos = ev.MarginBounds.Top + nUsedY * m_font.GetHeight(ev.Graphics);
                nUsedY += PrintLine(ev, sPtrLine, yStartPos);
                if (m_overflowText != null) {
                    ev.HasMorePages = true;
                    return;
                }
            }
            if (m_arrayToPrint.HasMoreLines()) {
                ev.HasMorePages = true;
            }
            else {
                ev.HasMorePages = false;
            }
        }

        private void BookPrintPage(PrintPageEventArgs ev) {
            float yMax = ev.MarginBounds.Height / m_font.GetHeight(ev.Graphics);
            float yStartPos = 0.0f;
            int nUsedY = 0;
            string sPtrLine = null;

            m_pageNumber++;
            m_bHeaderPrinted = false;

            // The header lines are counted first, so the first element on a page starts at line
            // m_headerLines.
            nUsedY += m_headerLines;

            // Print overflow text -- if any exists ------
            if (m_overflowText != null) {
                // Continued overflow never reaches SaveTitle, which otherwise draws the header, so
                // the header is drawn here with the current chapter title.
                PrintHeader(ev, m_headerTitle);
            }
            if (m_overflowText != null) {
                yStartPos = ev.MarginBounds.Top + nUsedY * m_font.GetHeight(ev.Graphics);
                nUsedY += PrintLine(ev, m_overflowText, yStartPos);
                if (m_overflowText != null) {
                    ev.HasMorePages = true;
                    return;
                }
            }
            // Main print loop --------------------------
            int nMarginBottom;
            // Text pages keep 5 lines free at the bottom: with yMax 50, no element starts once 45
            // lines are used. Contents pages use the full height.
            if (m_arrayToPrint == m_contentArray) {
                nMarginBottom = 0;
            }
            else {
                nMarginBottom = 5;
            }
            int nIndent;
            string sLine;
            int nSpIdx;
            while ((nUsedY < yMax - nMarginBottom)
                  && ((sPtrLine = m_arrayToPrint.ReadLine(out nIndent)) != null)) {
                // A leading blank line is dropped directly below the header, so a page does not
                // open with a gap.
                if (nUsedY == m_headerLines && sPtrLine.StartsWith("\r\n")) {
                    sPtrLine = sPtrLine.Substring(2);
                }
                // Runs before the title is split off. SaveTitle extracts the title itself, records
                // contents entries during layout and draws the header for the first element on a
                // page.
                SaveTitle(ev, nUsedY, nIndent, sPtrLine);
                // Only text elements are split into a title and a body; contents lines go straight
                // to PrintLine.
                if (m_arrayToPrint != m_contentArray) {
                    if (sPtrLine.StartsWith("\r\n")) {
                        sPtrLine = sPtrLine.Substring(2);
                        nUsedY++;
                    }
                    // タイトル上の空行(nIndent 0, 1)
                    if (nIndent == 0 || nIndent == 1) {
                        nUsedY++;
                    }
                    // The title runs up to the first CRLF, and the remainder becomes body text for
                    // PrintLine.
                    nSpIdx = sPtrLine.IndexOf("\r\n");
                    if (nSpIdx >= 0) {
                        sLine = sPtrLine.Substring(0, nSpIdx);
                        sPtrLine = sPtrLine.Substring(nSpIdx + 2);
                    }
                    else {
                        sLine = sPtrLine;
                        sPtrLine = null;
                    }
                    yStartPos = ev.MarginBounds.Top + nUsedY * m_font.GetHeight(ev.Graphics);
                    // The title advances one body-font line whatever the size of its font.
                    PrintTitle(ev, sLine, yStartPos, nIndent);
                    nUsedY++;
                    // タイトル下の空行(nIndent 0, 1)
                    if (nIndent == 0 || nIndent == 1) {
                        nUsedY++;
                    }
                    // タイトル行だけの場合は次の行へ進む
                    if (sPtrLine == null) {
                        continue;
                    }
                }
                yStartPos = ev.MarginBounds.Top + nUsedY * m_font.GetHeight(ev.Graphics);
                nUsedY += PrintLine(ev, sPtrLine, yStartPos);
                if (m_overflowText != null) {
                    ev.HasMorePages = true;
                    return;
                }
            }
            // When the contents run out, the next page switches to the text with the count reset.
            // HasMorePages stays true through ChangeArrayToPrint.
            if (m_arrayToPrint.HasMoreLines()) {
                ev.HasMorePages = true;
            }
            else if (m_arrayToPrint == m_contentArray) {
                ChangeArrayToPrint(m_textArray, ev);
            }
            else {
                ev.HasMorePages = false;
            }
        }

        /// <summary>
        /// Fits the text into the space between yStartPos and the bottom margin and draws the part
        /// that fits if drawing is allowed. The rest goes to m_overflowText, and the number of
        /// body-font lines used is returned.
        /// </summary>
        private int PrintLine(PrintPageEventArgs ev, string text, float yStartPos) {
            Graphics cGrfx = ev.Graphics;
            StringFormat cTabFormatPrint = new StringFormat(m_tabFormat);
            cTabFormatPrint.Trimming = StringTrimming.Word; // 長い行は打ち切る
            cTabFormatPrint.FormatFlags |= StringFormatFlags.NoClip; // 禁則文字対策
            // The measuring box is as tall as the space left: a 900-high margin with yStartPos 200
            // below its top gives 700.
            RectangleF rcfLayout = new RectangleF(0, 0, ev.MarginBounds.Width,
                                                        ev.MarginBounds.Height
                                                        - (yStartPos - ev.MarginBounds.Top));
            RectangleF rcfDraw = new RectangleF(ev.MarginBounds.Left, yStartPos,
                                                      ev.MarginBounds.Width,
                                                      ev.MarginBounds.Height + 100);
            int nLines, nChars;
            cGrfx.MeasureString(text, m_font, rcfLayout.Size, cTabFormatPrint,
                                out nChars, out nLines);
            if (m_bAllowPrint) {
                string sText = text.Substring(0, nChars);
                if (m_arrayToPrint == m_contentArray) {
                    // An entry is split at its first "..": the title is drawn left-aligned and the
                    // leader and page number right-aligned, so page numbers line up at the right
                    // margin.
                    int nSpIdx = sText.IndexOf("..");
                    if (nSpIdx >= 0) {
                        string sL = sText.Substring(0, nSpIdx);
                        string sR = sText.Substring(nSpIdx);
                        cTabFormatPrint.Alignment = StringAlignment.Near;
                        cGrfx.DrawString(sL, m_font, Brushes.Black, rcfDraw, cTabFormatPrint);
                        cTabFormatPrint.Alignment = StringAlignment.Far;
                        cGrfx.DrawString(sR, m_font, Brushes.Black, rcfDraw, cTabFormatPrint);
                    }
                    else if (sText.Length < m_contentSpace.Length) {
                        cGrfx.DrawString(sText, m_largeFont, Brushes.Black, rcfDraw, cTabFormatPrint);
                    }
                    else {
                        cGrfx.DrawString(sText, m_font, Brushes.Black, rcfDraw, cTabFormatPrint);
                    }
                }
                else {
                    cGrfx.DrawString(sText, m_font, Brushes.Black, rcfDraw, cTabFormatPrint);
                }
            }
            cTabFormatPrint.Dispose();
            // The overflow is recomputed on every call, so a call that fits everything clears any
            // earlier remainder.
            if (nChars < text.Length) {
                m_overflowText = text.Substring(nChars);
            }
            else {
                m_overflowText = null;
            }
            // 空行の場合の対策
            if (nLines == 0) {
                nLines = 1;
            }
            return nLines;
        }
        /// <summary>
        /// Takes the title as the element's first line, after one optional leading CRLF. The title
        /// of an indent-0 element becomes the chapter title for later headers.
        /// </summary>
        private void SaveTitle(PrintPageEventArgs ev, int nCount,
                               int nIndent, string sLine) {
            string sTitle = sLine;
            if (sTitle.StartsWith("\r\n")) {
                sTitle = sTitle.Substring(2);
            }
            int nSpIdx = sTitle.IndexOf("\r\n");
            if (nSpIdx >= 0) {
                sTitle = sTitle.Substring(0, nSpIdx);
            }
            if (m_bMakeContent) {
                Graphics cGrfx = ev.Graphics;
                StringFormat cTabFormat = new StringFormat(m_tabFormat);
                RectangleF rcLayout = new RectangleF(0, 0,
                                                     ev.MarginBounds.Width,
                                                     m_font.GetHeight(ev.Graphics));
                // Five spaces per level: indent 2 gives ten.
                string sIndent = new string(' ', nIndent * 5);
                string sTtl = sTitle;
                // Measures the tail of an entry (spaces, indent, three dots and page number) and
                // cuts the title to the width that is left. If no characters fit, the title is
                // kept whole.
                string sPgN = m_contentSpace + sIndent + "..." + Convert.ToString(m_pageNumber);
                SizeF cSzL = cGrfx.MeasureString(sPgN, m_font, rcLayout.Size, cTabFormat);
                SizeF cSzD = new SizeF(rcLayout.Width - cSzL.Width, rcLayout.Height);
                // タイトルが長い場合は省略する ----------
                int nLines;
                cGrfx.MeasureString(sTtl, m_font, cSzD, cTabFormat, out nSpIdx,
                                    out nLines);
                if (nSpIdx > 0) {
                    sTtl = sTitle.Substring(0, nSpIdx);
                }
                // ---------------------------------
                string sLeft = m_contentSpace + sIndent + sTtl + Convert.ToString(m_pageNumber);
                SizeF cSzRatio = cGrfx.MeasureString("..................................................",
                                                     m_font, rcLayout.Size, cTabFormat);
                SizeF cSzDraw = cGrfx.MeasureString(sLeft, m_font, rcLayout.Size, cTabFormat);
                // Scales the leader from the width of 50 dots: with a 600-unit line, 400 used and
                // 50 dots measuring 200, it adds 50 dots. With no room left, the number follows
                // the title directly.
                int nLdrCn = (int)((rcLayout.Width - cSzDraw.Width) * 50 / cSzRatio.Width);
                if (nLdrCn > 0) {
                    string sLeader = new string('.', nLdrCn);
                    sLeft = m_contentSpace + sIndent + sTtl + sLeader + Convert.ToString(m_pageNumber);
                }
                // The indent prefix lets EnbPrintStringArray.GetAt split the entry like a text
                // line.
                m_contentArray.Add(Convert.ToString(nIndent) + " " + sLeft);
                cTabFormat.Dispose();
            }
            // The header goes with the first element on a page. An indent-0 element names its own
            // chapter; otherwise the last chapter title is used.
            if ((nCount == m_headerLines) && (!m_bHeaderPrinted)) {
                string sModeHeaderTitle = "";
                if (nIndent == 0) {
                    sModeHeaderTitle = sTitle;
                }
                else {
                    sModeHeaderTitle = m_headerTitle;
                }
                PrintHeader(ev, sModeHeaderTitle);
            }
            if (nIndent == 0) {
                m_headerTitle = sTitle;
            }
        }
        /// <summary>
        /// Contents pages take their number from the sRoman tables: one character for pages 1-10
        /// (page 3 uses index 2) and two for pages 11-20 (page 13 uses (13-10-1)*2 = 4). Above 20
        /// the decimal number stays.
        /// </summary>
        private void PrintHeader(PrintPageEventArgs ev, string sHeaderTitle) {
            string sPageNumber = Convert.ToString(m_pageNumber);
            // ローマ数字対策 -------
            if (m_arrayToPrint == m_contentArray) {
                if (m_pageNumber <= 10) {
                    string sRoman = "ⅰⅱⅲⅳⅴⅵⅶⅷⅸⅹ";
                    sPageNumber = sRoman.Substring(m_pageNumber - 1, 1);
                }
                else if (m_pageNumber <= 20) {
                    string sRoman = "ⅹⅰⅹⅱⅹⅲⅹⅳⅹⅴⅹⅵⅹⅶⅹⅷⅹⅸⅹⅹ";
                    sPageNumber = sRoman.Substring((m_pageNumber - 10 - 1) * 2, 2);
                }
            }
            // --------------------------------------
            string sTitleString = "";
            if (m_arrayToPrint == m_contentArray) {
                sTitleString = m_contentsStr;
            }
            else {
                sTitleString = sHeaderTitle;
            }
            // Set even when drawing is off, so the layout pass tracks headers the same way real
            // pages do.
            m_bHeaderPrinted = true;
            Graphics cGrfx = ev.Graphics;
            StringFormat cTabFormat = new StringFormat(m_tabFormat);
            cTabFormat.FormatFlags |= StringFormatFlags.NoClip; // 一行の高さで切られないように
            RectangleF rcfDraw
                = new RectangleF(ev.MarginBounds.Left, ev.MarginBounds.Top,
                                 ev.MarginBounds.Width, m_font.GetHeight(ev.Graphics));
            string sText = "";
            if (m_pageNumber % 2 == 0) {
                // 偶数ページは左にページ数とタイトル
                cTabFormat.Alignment = StringAlignment.Near;
                sText = sPageNumber + "     " + sTitleString;
            }
            else {
                // 奇数ページは右にタイトルとページ数
                cTabFormat.Alignment = StringAlignment.Far;
                sText = sTitleString + "     " + sPageNumber;
            }
            if (m_bAllowPrint) {
                cGrfx.DrawString(sText, m_font, Brushes.Black, rcfDraw, cTabFormat);
                // The rule sits one body line below the top, inside the lines reserved by
                // m_headerLines.
                rcfDraw.Offset(0.0f, m_font.GetHeight(ev.Graphics));
                cGrfx.DrawLine(Pens.Black, new PointF(rcfDraw.Left, rcfDraw.Top),
                               new PointF(rcfDraw.Right, rcfDraw.Top));
            }
            cTabFormat.Dispose();
        }
        /// <summary>
        /// The title box is one line of the title font high, and NoClip keeps larger fonts from
        /// being cut to that height.
        /// </summary>
        private void PrintTitle(PrintPageEventArgs ev, string text,
            float yStartPos, int nIndent) {
            Font cTitleFont;
            if (nIndent == 0) {
                cTitleFont = m_largeFont;
            }
            else if (nIndent == 1) {
                cTitleFont = m_middleLargeFont;
            }
            else if (nIndent == 2) {
                cTitleFont = m_middleFont;
            }
            else if (nIndent == 3) {
                cTitleFont = m_regularBoldFont;
            }
            else if (nIndent == 4) {
                cTitleFont = m_italicBoldFont;
            }
            else if (nIndent == 5) {
                cTitleFont = m_italicUnderlineBoldFont;
            }
            else {
                cTitleFont = m_smallBoldFont;
            }
            Graphics cGrfx = ev.Graphics;
            StringFormat cTabFormat = new StringFormat(m_tabFormat);
            cTabFormat.FormatFlags |= StringFormatFlags.NoClip; // 一行の高さで切られないように
            RectangleF rcLayout
                = new RectangleF(ev.MarginBounds.Left, yStartPos,
                                 ev.MarginBounds.Width, cTitleFont.GetHeight(ev.Graphics));
            if (m_bAllowPrint) {
                cGrfx.DrawString(text, cTitleFont, Brushes.Black, rcLayout, cTabFormat);
            }
            cTabFormat.Dispose();
        }
    }
}
