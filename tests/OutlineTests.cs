/*
 * Exercises the outline window: adding items with Return, status marks, and moving items by drag
 * and by copy, cut, paste and delete. It also covers undo and redo, the heading box's clipboard
 * menus, the F8 to F10 view keys, the font dialogs, opening links and the diary generator.
 * Handlers are called by name, as their events would call them. Paint runs wherever rows must be
 * laid out first, since Row and RightClick find an item by its row on screen. Modals answers every
 * dialog and records each message box text, so each test either expects none or looks for one
 * message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using e_NoteBook;
using Xunit;
using static NoteBook.Tests.Program;

namespace NoteBook.Tests {
    public class OutlineTests {
        [Fact]
        public void ReturnAddsAnItemAfterTheCurrentOneAndTypingFillsIt() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 a", "0 b");
                Paint(f);
                Thread.Sleep(50);
                // Return goes to the form's own KeyDown handler. The following Paint maps the
                // heading box to the new blank item, so text typed there fills the item placed
                // after "a" at the same level.
                Call(f, "Form1_KeyDown", f, new KeyEventArgs(Keys.Return));
                Paint(f);
                Get<RichTextBox>(f, "m_txLine").Text = "new";
                Assert.Equal("0 a|0 new|0 b|", Outline(Ar(f)));
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void MarksShowInTheParentWhichCannotBeMarkedItselfAndReuseResetsThem() {
            // Yes answers every message box this test raises.
            using (Modals m = new Modals(DialogResult.Yes)) {
                Form1 f = Open("0 p", "1 c1", "1 c2");
                Ar ar = Ar(f);
                RightClick(f, "c1");
                Menu(f, "menuItemBtOpenEmergency_Click");
                RightClick(f, "c2");
                Menu(f, "menuItemBtOpenComplete_Click");
                // The array runs p begin (0), c1 begin (1), c1 end (2), c2 begin (3). Marking c1
                // as emergency also shows that mark on its parent p.
                Assert.True(ar.IsFlag(1, EnbArray.m_statusFlagIndex, EnbArray.m_statusFlagEmergency));
                Assert.True(ar.IsFlag(0, EnbArray.m_statusFlagIndex, EnbArray.m_statusFlagEmergency));
                RightClick(f, "p");
                Menu(f, "menuItemBtOpenCancel_Click");
                // Setting a mark directly on p, a parent, is refused with a message.
                Assert.Contains("親の標識は設定できません", m.Texts());
                Menu(f, "menuItemBtOpenClear_Click");
                // Checks index 0 (p) and index 3, the begin entry of c2, whose complete mark is
                // reset as well.
                for (int i = 0; i <= 3; i += 3)
                    Assert.True(ar.IsFlag(i, EnbArray.m_statusFlagIndex, EnbArray.m_statusFlagNone));
            }
        }

        [Fact]
        public void ItemsMoveByDragAndByCopyCutPasteAndDelete() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 p", "1 c", "0 q", "0 r");
                Label[] bt = Get<Label[]>(f, "m_btOpen");
                // With the clipboard empty, the item menu opened on q has Paste disabled.
                Clipboard.Clear();
                RightClick(f, "q");
                Menu(f, "contextMenuBtOpen_Popup");
                Assert.False(Get<ToolStripMenuItem>(f, "menuItemBtOpenPaste").Enabled);
                RightClick(f, "q");
                // q, the item right-clicked last, is dropped on p's button and lands before p.
                Call(f, "m_btOpen_DragDrop", bt[Row(f, "p")], null);
                Assert.Equal("0 q|0 p|1 c|0 r|", Outline(Ar(f)));
                RightClick(f, "p");
                // Copying p takes its child c along, and pasting on r puts the copy before r.
                Menu(f, "menuItemBtOpenCopy_Click");
                RightClick(f, "r");
                Menu(f, "menuItemBtOpenPaste_Click");
                Assert.Equal("0 q|0 p|1 c|0 p|1 c|0 r|", Outline(Ar(f)));
                RightClick(f, "q");
                Menu(f, "menuItemBtOpenCut_Click");
                Assert.Equal("0 p|1 c|0 p|1 c|0 r|", Outline(Ar(f)));
                RightClick(f, "r");
                // Delete removes r without replacing the clipboard. The later paste on p therefore
                // inserts the cut q before the first p.
                Menu(f, "menuItemBtOpenDelete_Click");
                Assert.Equal("0 p|1 c|0 p|1 c|", Outline(Ar(f)));
                RightClick(f, "p");
                Menu(f, "menuItemBtOpenPaste_Click");
                Assert.Equal("0 q|0 p|1 c|0 p|1 c|", Outline(Ar(f)));
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void UndoTakesAnAddedItemAwayRedoBringsItBackAndANewChangeEndsRedo() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 a", "0 b");
                Ar ar = Ar(f);
                RightClick(f, "a");
                int before = ar.GetUpperBound();
                Menu(f, "menuItemBtOpenAdd_Click");
                // One blank item adds two entries, a begin and an end.
                Assert.Equal(before + 2, ar.GetUpperBound());
                Menu(f, "menuItemBtOpenUndo_Click");
                Assert.Equal(before, ar.GetUpperBound());
                // Only one change was made, so after it is undone there is nothing left to undo.
                Assert.False(ar.m_undo.UndoAble());
                Menu(f, "menuItemBtOpenRedo_Click");
                Assert.Equal(before + 2, ar.GetUpperBound());
                // Redo puts the blank item back at index 2, just after a's begin (0) and end (1),
                // holding only the prefix.
                Assert.True(ar.IsBeginPrefix(2) && ar.GetAt(2).Length == EnbArray.m_prefixLength);
                Menu(f, "menuItemBtOpenUndo_Click");
                Assert.Equal("0 a|0 b|", Outline(ar));
                Assert.True(ar.m_undo.RedoAble());
                // Any new change, here an inserted blank line, ends the redo chain.
                ar.InsertBlankLine(0);
                Assert.False(ar.m_undo.RedoAble());
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void HeadingMenusCutAndPasteTextButRefuseTheDelimiter() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 a");
                Paint(f);
                RichTextBox line = Get<RichTextBox>(f, "m_txLine");
                line.Text = "abc";
                line.Select(0, 2);
                // Cutting the first two characters of "abc" leaves "c". Pasting them back at caret
                // 1 gives "cab", and the heading box writes this to the item.
                Menu(f, "menuItemTxLineCut_Click");
                Assert.Equal("c", line.Text);
                line.Select(1, 0);
                Menu(f, "menuItemTxLinePaste_Click");
                Assert.Equal("cab", line.Text);
                Assert.Equal("0 cab|", Outline(Ar(f)));
                // Text holding the delimiter character is refused with a message, and the heading
                // stays as it was.
                Clipboard.SetDataObject("x" + EnbArray.m_speChar, true);
                Menu(f, "menuItemTxLinePaste_Click");
                Assert.Equal("cab", line.Text);
                Assert.Contains("区切文字を含むデータ", m.Texts());
            }
        }

        [Fact]
        public void F8OpensOrClosesAllItemsAndF9HidesOrShowsTheOutline() {
            using (Modals m = new Modals()) {
                Form1 f = Open("0 p", "1 c", "0 q");
                Ar ar = Ar(f);
                Panel panel1 = Get<Panel>(f, "panel1");
                int width = panel1.Width;
                Key(f, Keys.F8);
                Assert.True(ar.IsMokuziShrinked());
                Paint(f);
                // After F8 closes all items, the child c has no row after painting, so Row throws.
                Assert.Throws<ArgumentException>(() => Row(f, "c"));
                Key(f, Keys.F8);
                Assert.False(ar.IsMokuziShrinked());
                Key(f, Keys.F9);
                // F9 collapses panel1 to width 0 and moves focus to the body. A second F9 restores
                // the old width, and F10 also moves focus to the body.
                Assert.Equal(0, panel1.Width);
                Assert.True(ar.m_bFocusTxText);
                Key(f, Keys.F9);
                Assert.Equal(width, panel1.Width);
                Key(f, Keys.F10);
                Assert.True(ar.m_bFocusTxText);
                Assert.Empty(m.m_texts);
            }
        }

        [Theory]
        [InlineData("toolBarFont_ClickSub", "m_font")]
        [InlineData("menuItemPrintFont_Click", "m_printFont")]
        public void TheScreenAndPrintFontsChosenAreTakenOnOkOnly(string handler, string field) {
            string button = "Cancel", current = null, chosen = null;
            // The handler picks the font name after the current one in the list that holds it,
            // wrapping at the end. It then presses the button named by button, which is Cancel
            // first and then OK.
            using (Modals m = new Modals(DialogResult.OK, delegate(Form dialog) {
                ListBox names = Find<ListBox>(dialog, l => l.Items.Contains(current));
                names.SelectedIndex = (names.SelectedIndex + 1) % names.Items.Count;
                chosen = (string)names.SelectedItem;
                Press(dialog, button);
            })) {
                Form1 f = Start("");
                Font before = Get<Font>(Ar(f), field);
                current = before.Name;
                // The toolbar handler ending in "Sub" takes no arguments, while the menu handler
                // takes a sender and event args.
                object[] args = handler.EndsWith("Sub") ? new object[0] : new object[] { null, EventArgs.Empty };
                Call(f, handler, args);
                // After Cancel, the field still holds the very same Font object.
                Assert.Same(before, Get<Font>(Ar(f), field));
                button = "OK";
                Call(f, handler, args);
                Assert.Equal(chosen, Get<Font>(Ar(f), field).Name);
                if (field == "m_font")
                    Assert.Same(Ar(f).m_font, Get<RichTextBox>(f, "m_txText").Font);
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void AClickedLinkIsHandedToXdgOpenOnlyWhenTheUserAgrees() {
            string dir = Dir(), log = Path.Combine(dir, "log"), path = Environment.GetEnvironmentVariable("PATH");
            // A script named xdg-open, put first on PATH, appends its argument count and first
            // argument to log, so the test sees what Link starts.
            File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$#:$1\" >> " + log + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try {
                using (Modals m = new Modals(DialogResult.No)) {
                    Form1 f = Start("");
                    // Answered No, Link returns false and starts nothing.
                    Assert.False((bool)Call(f, "Link", "http://localhost/x"));
                    m.m_answer = DialogResult.Yes;
                    // The "*" in the file link reaches the opener as a space, still inside a
                    // single argument.
                    Assert.True((bool)Call(f, "Link", "file:///tmp/my*doc.txt"));
                    Assert.True((bool)Call(f, "Link", "http://localhost/y"));
                    // Waits up to 100 × 50 ms for both lines from the separately run openers, then
                    // sorts them, since the order they arrive in is not fixed.
                    for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++)
                        Thread.Sleep(50);
                    string[] lines = File.ReadAllLines(log);
                    Array.Sort(lines);
                    Assert.Equal(new[] { "1:file:///tmp/my doc.txt", "1:http://localhost/y" }, lines);
                    // One confirmation is asked for each of the three Link calls.
                    Assert.Equal(3, m.m_texts.Count);
                }
            } finally {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void TheDiaryOfALeapYearHasTwelveMonthsAnd366DaysAndYear0IsRefused() {
            // The dialog handler reads year each time the diary dialog opens.
            decimal year = 0;
            using (Modals m = new Modals(DialogResult.OK, delegate(Form dialog) {
                EnbNikki nikki = (EnbNikki)dialog;
                nikki.numericUpDown1.Value = year;
                nikki.DialogResult = DialogResult.OK;
            })) {
                Form1 f = Open("0 a");
                Paint(f);
                Menu(f, "menuItemNikki_Click");
                // Year 0 is refused with the range message, and the outline is left unchanged.
                Assert.Contains("1から9999までの値を指定して", m.Texts());
                Assert.Equal("0 a|", Outline(Ar(f)));
                year = 2024;
                Menu(f, "menuItemNikki_Click");
                string[] items = Outline(Ar(f)).Split('|');
                Assert.Equal("0 2024年　日記", items[0]);
                Assert.Equal(12, Array.FindAll(items, s => s.StartsWith("1 ")).Length);
                // Year 2024 gives 12 level-1 months and 366 level-2 days, including February 29.
                Assert.Equal(366, Array.FindAll(items, s => s.StartsWith("2 ")).Length);
                Assert.Contains("2 2024年1月1日(月)", items);
                Assert.Contains("2 2024年2月29日(木)", items);
                // Outline ends with "|", so Split leaves a trailing empty string, and the old item
                // "a" is the last real entry.
                Assert.Equal("0 a", items[items.Length - 2]);
                Assert.True(Ar(f).IsValidAr());
            }
        }
    }
}
