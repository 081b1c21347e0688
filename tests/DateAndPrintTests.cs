/*
 * xUnit tests for pasting the current date and time, the month calendar, page setup, and printing
 * both to a preview and through a PDF printer queue. Each test opens a Modals scope from the
 * shared Program helpers and drives Form1 by calling its handlers by name. Each test ends by
 * asserting that m.m_texts stayed empty.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using e_NoteBook;
using Xunit;
using static NoteBook.Tests.Program;

namespace NoteBook.Tests {
    public class DateAndPrintTests {
        /// <summary>
        /// Asserts that s is the current time in the format, taken on either side of a minute.
        /// </summary>
        private static void IsNow(string format, DateTime before, string s) {
            // The two readings bracket the paste, so a turn of the clock between them still
            // passes. For example, with "t" a paste at 10:59:59.9 matched against 11:00:00.1 gives
            // either "10:59" or "11:00", and both are accepted.
            Assert.Contains(s, new[] { before.ToString(format), DateTime.Now.ToString(format) });
        }

        [Fact]
        public void F7AndTheListPasteTheCurrentTimeInTheFormatLastChosenAtTheFocusedEditor() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 a");
                Ar ar = Ar(f);
                Paint(f);
                RichTextBox line = Get<RichTextBox>(f, "m_txLine");
                line.Text = "";
                DateTime before = DateTime.Now;
                // F7 is expected to paste in f, the format EnbCalendar puts first when the
                // registry holds no valid choice.
                Key(f, Keys.F7);
                IsNow("f", before, line.Text);
                Menu(f, "contextMenuCalendar_Popup");
                string[] formats = { "f", "g", "D", "d", "T", "t" };
                // GetUpperBound is the last index, so six entries give 5, which equals m_maxUb.
                Assert.Equal(EnbCalendar.m_maxUb, ar.m_calendar.GetUpperBound());
                // Before any choice is made, the list keeps the order of EnbCalendar's format
                // table.
                for (int i = 0; i <= EnbCalendar.m_maxUb; i++)
                    IsNow(formats[i], before, ar.m_calendar.GetAt(i));
                line.Text = "";
                // Item 3 of the menu is the d entry of the list just built. The later F7 shows
                // that choosing it also makes d the remembered format.
                Menu(f, "menuItemFileCalendar_Click", Get<MenuItem[]>(f, "menuItemFileCalendar")[3]);
                IsNow("d", before, line.Text);
                line.Text = "";
                Key(f, Keys.F7);
                IsNow("d", before, line.Text);
                Menu(f, "contextMenuCalendar_Popup");
                // With d moved to the front, f shifts from index 0 to index 1.
                IsNow("f", before, ar.m_calendar.GetAt(1));
                RichTextBox text = Get<RichTextBox>(f, "m_txText");
                // A left click on the body makes it the editor that receives the paste, instead of
                // the heading line.
                Call(f, "m_txText_MouseDown", text, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                text.Text = "x";
                text.Select(1, 0);
                // Index 1 is now f. The caret sits after "x", so Substring(1) is the pasted time
                // alone.
                Menu(f, "menuItemFileCalendar_Click", Get<MenuItem[]>(f, "menuItemFileCalendar")[1]);
                IsNow("f", before, text.Text.Substring(1));
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void TheMonthCalendarPastesTheChosenDateInTheHeading() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 a");
                Paint(f);
                RichTextBox line = Get<RichTextBox>(f, "m_txLine");
                line.Text = "";
                Menu(f, "menuItemTxLineDateTime_Click");
                MonthCalendar calendar = Get<MonthCalendar>(f, "monthCalendar1");
                calendar.SetDate(new DateTime(2024, 1, 1));
                // The handler gets null arguments, so the pasted date comes from the calendar's
                // selection. 1 January 2024 was a Monday, which gives 月曜日.
                Call(f, "monthCalendar1_DateSelected", null, null);
                Assert.Equal("2024年1月1日 月曜日", line.Text);
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void PrintNumbersTheHeadingsAndLaysOutContentsAndTextPages() {
            using (Modals m = new Modals()) {
                // Each string is an outline level, a space and a heading. ArToPrintArray(true)
                // numbers the level-0 items 1 and 2 and the level-1 items under the first chapter
                // 1.1 and 1.2, indented.
                Ar ar = Ar(Open("0 章1", "1 節", "1 項", "0 章2"));
                ar.ArToPrintArray(true);
                Assert.Equal("1  章1", ar.m_printArray.ReadLine());
                Assert.Equal("     1.1  節", ar.m_printArray.ReadLine());
                Assert.Equal("     1.2  項", ar.m_printArray.ReadLine());
                Assert.Equal("2  章2", ar.m_printArray.ReadLine());
                // With false the text pages are built. The preview controller renders them without
                // a printer, and GetPreviewPageInfo counts two pages.
                ar.ArToPrintArray(false);
                EnbTextPrintDocument document = new EnbTextPrintDocument(ar.m_fileName,
                    ar.m_printArray, ar.m_printFont, true, false, false);
                PreviewPrintController preview = new PreviewPrintController();
                document.PrintController = preview;
                document.Print();
                Assert.Equal(2, preview.GetPreviewPageInfo().Length);

                // Selected items that start below a chapter: the first text page takes its header
                // title from no earlier pass, nor from the contents line of the later chapter.
                ar.m_bPrintBunsyoOption = false;
                // Flag 8 set to '1' selects only the 節 item and the 章2 item, and 章1 above 節 stays
                // unselected.
                for (int i = 0; i <= ar.GetUpperBound(); i++)
                    if (ar.IsBeginPrefix(i) && (ar.GetAt(i).EndsWith("節") || ar.GetAt(i).EndsWith("章2")))
                        ar.SetFlag(i, 8, '1');
                ar.ArToPrintArray(false);
                document = new EnbTextPrintDocument(ar.m_fileName, ar.m_printArray, ar.m_printFont,
                                                    true, false, false);
                document.PrintController = new PreviewPrintController();
                string header = null;
                // The handler runs for every page but keeps the title only on page 0 of this
                // document, reading its fields by name.
                document.PrintPage += delegate {
                    if (Get<EnbPrintStringArray>(document, "m_arrayToPrint") == ar.m_printArray
                        && Get<int>(document, "m_pageNumber") == 0)
                        header = Get<string>(document, "m_headerTitle");
                };
                document.Print();
                // An empty title means neither 章1 nor 章2 leaked into the first page's header.
                Assert.Equal("", header);
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void PageSetupOkWithoutAChangeKeepsTheMargins() {
            // Every dialog returns OK, and the callback presses the page setup dialog's own OK
            // button.
            using (Modals m = new Modals(DialogResult.OK, delegate(Form dialog) {
                Press(dialog, "OK");
            })) {
                Form1 f = Start("");
                PageSettings settings = Get<PageSettings>(f, "storedPageSettings");
                // PageSettings keeps margins in hundredths of an inch. An OK with no edits must
                // hand back these exact values.
                settings.Margins = new Margins(157, 98, 98, 98);
                Menu(f, "menuItemPrintPageSetup_Click");
                Assert.Equal(new Margins(157, 98, 98, 98), settings.Margins);
                Assert.Empty(m.m_texts);
            }
        }

        /// <summary>
        /// The text of the first PDF that the printer stand-in (cups-pdf) writes into its output
        /// folder and that is not among those already there.
        /// </summary>
        private static string[] PrintedLines(string folder, string[] before) {
            // The loop polls up to 600 times with 100 ms sleeps, about a minute in all. Any file
            // that was already in the folder before printing is skipped by its path.
            for (int i = 0; i < 600; i++) {
                foreach (string pdf in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf") : new string[0]) {
                    if (Array.IndexOf(before, pdf) >= 0)
                        continue;
                    ProcessStartInfo info = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -");
                    info.UseShellExecute = false;
                    info.RedirectStandardOutput = true;
                    info.StandardOutputEncoding = System.Text.Encoding.UTF8;
                    string text = Process.Start(info).StandardOutput.ReadToEnd();
                    // pdftotext ends each page with a form feed, so text without one is passed
                    // over and the file is read again on a later round.
                    if (text.Contains("\f"))
                        return Array.ConvertAll(text.Split('\n', '\f'), l => Regex.Replace(l.Trim(), @"\s+", " "));
                }
                Thread.Sleep(100);
            }
            // After about a minute with no readable new PDF, the test fails and names the folder.
            throw new TimeoutException(folder);
        }

        [Fact]
        public void PrintSendsTheOutlineWithItsNumberedHeadingsToThePrinter() {
            // The Out line of the cups-pdf configuration names the output folder, and ${HOME} is
            // expanded by hand from the environment.
            string conf = Array.Find(File.ReadAllLines("/etc/cups/cups-pdf.conf"), l => l.StartsWith("Out "));
            string folder = conf.Substring(4).Trim().Replace("${HOME}", Environment.GetEnvironmentVariable("HOME"));
            // The PDFs already present are listed before printing so that PrintedLines reads only
            // the new one.
            string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf") : new string[0];
            using (Modals m = new Modals(DialogResult.OK, delegate(Form dialog) {
                // The print dialog is closed with OK by setting its result, which lets the print
                // go ahead.
                dialog.DialogResult = DialogResult.OK;
            })) {
                // Each string holds a heading, then CRLF, then its body. The printout must carry
                // both the numbered headings and the body text.
                Form1 f = Open("0 章1\r\n本文", "1 節\r\n節の本文");
                Menu(f, "menuItemPrintPrint_Click");
                Assert.Empty(m.m_texts);
            }
            string[] lines = PrintedLines(folder, before);
            Assert.Contains("1 章1", lines);
            Assert.Contains("1.1 節", lines);
            Assert.Contains("節の本文", lines);
        }
    }
}
