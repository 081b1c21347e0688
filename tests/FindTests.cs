/*
 * Drives Form1's find pane through the key handler its text boxes share. F2 marks the outline
 * items that hold the search text and F5 clears the marks. F3 finds in the body and F4 replaces
 * there. Each test opens a Form1 on an outline file written for it, under Modals, so an empty
 * m_texts means no message box appeared.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using e_NoteBook;
using Microsoft.Win32;
using Xunit;
using static NoteBook.Tests.Program;

namespace NoteBook.Tests {
    public class FindTests {
        /// <summary>
        /// Joins with "|" the text, after the prefix, of each item begin entry whose find flag is
        /// set to found; gives "" when nothing is marked.
        /// </summary>
        private static string Found(Ar ar) {
            List<string> found = new List<string>();
            for (int i = 0; i <= ar.GetUpperBound(); i++)
                if (ar.IsBeginPrefix(i) && ar.IsFlag(i, EnbArray.m_findFlagIndex, EnbArray.m_findFlagFound))
                    found.Add(ar.GetAt(i).Substring(EnbArray.m_prefixLength));
            return string.Join("|", found);
        }

        [Fact]
        public void F2MarksTheItemsThatHoldTheTextF5ClearsThemAndTheTextIsRecalledAfterARestart() {
            string path = WriteEnb(Path.Combine(Dir(), "f.enb"), "0 apple pie", "1 banana", "1 Apple tart", "0 cherry");
            try {
                using (Modals m = new Modals()) {
                    Form1 f = Start(path);
                    Ar ar = Ar(f);
                    Call(f, "toolBarFind_ClickSub");
                    Assert.True(ar.m_find.Visible);
                    ar.m_find.SetComboBoxFind("apple");
                    Key(f, Keys.F2);
                    // Without match case, "apple" marks both "apple pie" and the child "Apple
                    // tart", but not banana or cherry.
                    Assert.Equal("apple pie|Apple tart", Found(ar));
                    Key(f, Keys.F5);
                    Assert.Equal("", Found(ar));
                    Get<CheckBox>(ar.m_find, "checkBoxMatchCase").Checked = true;
                    // With match case ticked, only the lowercase "apple pie" still matches.
                    Key(f, Keys.F2);
                    Assert.Equal("apple pie", Found(ar));
                    ar.m_find.SetComboBoxFind("");
                    Key(f, Keys.F5);
                    Key(f, Keys.F2);
                    // After F5, F2 with an empty search text marks nothing.
                    Assert.Equal("", Found(ar));
                    Key(f, Keys.F6);
                    Assert.False(ar.m_find.Visible);
                    Call(f, "toolBarExit_ClickSub");
                    ar.ResetFileLock();
                    // The second Form1, started with no file, reads back the search history saved
                    // on exit, with "apple" at its head.
                    Assert.Equal("apple", Ar(Start("")).m_find.m_findMru.GetAt(0));
                    Assert.Empty(m.m_texts);
                }
            } finally {
                // Removes the settings key that the exit wrote, so the recalled history does not
                // carry into later tests.
                Registry.CurrentUser.DeleteSubKeyTree(Form1.m_registryName);
            }
        }

        [Fact]
        public void F3FindsInTheBodyAndF4ReplacesTheFoundPlaceOnly() {
            using (Modals m = new Modals()) {
                Form1 f = Start(WriteEnb(Path.Combine(Dir(), "b.enb"), "0 a"));
                Paint(f);
                RichTextBox text = Get<RichTextBox>(f, "m_txText");
                text.Text = "foo bar foo";
                // Putting the caret at 0 makes F3 find the first "foo" at 0, with length 3.
                text.Select(0, 0);
                Call(f, "toolBarFind_ClickSub");
                EnbFind find = Ar(f).m_find;
                find.SetComboBoxFind("foo");
                Get<ComboBox>(find, "comboBoxReplace").Text = "baz";
                Key(f, Keys.F3);
                Assert.Equal(0, text.SelectionStart);
                Assert.Equal(3, text.SelectionLength);
                // F4 replaces the selected "foo" with "baz" and moves on to the next match, the
                // second "foo" at 8, without a message.
                Key(f, Keys.F4);
                Assert.Equal("baz bar foo", text.Text);
                Assert.Equal(8, text.SelectionStart);
                Assert.Empty(m.m_texts);
                // The second F4 replaces the last match, then shows the not-found message.
                Key(f, Keys.F4);
                Assert.Equal("baz bar baz", text.Text);
                Assert.Contains("見つかりません", m.Texts());
                // The replaced body text is now the item's first line.
                Assert.Equal("0 baz bar baz|", Outline(Ar(f)));
                Assert.Equal("baz", find.m_replaceMru.GetAt(0));
                find.buttonCloseSub();
            }
        }
    }
}
