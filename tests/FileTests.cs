/*
 * xUnit tests of Form1's file handling. They cover starting with and without a file, New, Open and
 * its refusals, Save and Save As, Backup, the recent file and window bounds kept in the registry,
 * the bundled help document, and the licence dialog with the trial's refusal of files. Tests build
 * outline files with WriteEnb in folders from Dir and answer message boxes through a Modals scope
 * whose recorded texts they check. They release the file lock with ResetFileLock before reading
 * files or starting again, and tests that write the registry delete Form1's key in finally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using e_NoteBook;
using Microsoft.Win32;
using Xunit;
using static NoteBook.Tests.Program;

namespace NoteBook.Tests {
    public class FileTests {
        [Fact]
        public void StartHoldsOneBlankItemAndOpensAFileNamedByARelativePath() {
            string dir = Dir();
            WriteEnb(Path.Combine(dir, "a.enb"), "0 親", "1 子", "0 次");
            // The current directory is process-wide, so it is switched for the relative name
            // "a.enb" and put back in finally.
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try {
                using (Modals m = new Modals()) {
                    Ar blank = Ar(Start(""));
                    Assert.Equal(1, blank.GetUpperBound());
                    // A start with an empty name holds EnbArray.m_beginPrefix as its first item.
                    Assert.Equal(EnbArray.m_beginPrefix, blank.GetAt(0));
                    Ar ar = Ar(Start("a.enb"));
                    // Outline writes each item as level, space, heading and a bar, so three items
                    // give "0 親|1 子|0 次|".
                    Assert.Equal("0 親|1 子|0 次|", Outline(ar));
                    // The relative name is stored as the full path.
                    Assert.Equal(Path.Combine(dir, "a.enb"), ar.m_fileName);
                    Assert.Empty(m.m_texts);
                }
            } finally {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void NewAsksToSaveChangesFirst() {
            // Message boxes answer Cancel until m_answer is changed.
            using (Modals m = new Modals(DialogResult.Cancel)) {
                Form1 f = Start(WriteEnb(Path.Combine(Dir(), "n.enb"), "0 a"));
                Paint(f);
                Get<RichTextBox>(f, "m_txLine").Text = "b";
                // Cancel on the save prompt abandons New, so the typed heading b is still there.
                Call(f, "toolBarFileNew_ClickSub");
                Assert.Contains("変更を保存しますか", m.Texts());
                Assert.Equal("0 b|", Outline(Ar(f)));
                m.m_answer = DialogResult.No;
                // No discards the change and empties both the outline and the file name.
                Call(f, "toolBarFileNew_ClickSub");
                Assert.Equal("", Outline(Ar(f)));
                Assert.Equal("", Ar(f).m_fileName);
            }
        }

        [Fact]
        public void OpenRefusesBadFilesAndOpensReadOnlyFilesReadOnly() {
            string dir = Dir();
            string D = EnbArray.m_delimiter;
            using (Modals m = new Modals()) {
                Ar ar = Ar(Start(""));
                // Each row gives a file name, its contents and part of the expected message. The
                // first row is a well-formed item in a file with the wrong extension. Each later
                // row breaks the framing in one way: too short, no leading CRLF and delimiter, a
                // stray m_speChar, an item left open, or a close before any open.
                string[,] cases = {
                    { "a.txt", "\r\n" + D + "{000//\r\na\r\n" + D + "}", "拡張子が正しくありません" },
                    { "short.enb", "ab", "短すぎます" },
                    { "plain.enb", "plain text, no delimiter", "データの最初に改行と区切文字がありません" },
                    { "stray.enb", "\r\n" + D + "{000//\r\na" + EnbArray.m_speChar + "\r\n" + D + "}", "余分な区切文字があります" },
                    { "open.enb", "\r\n" + D + "{000//\r\na", "ファイルの開く区切が多すぎます" },
                    { "close.enb", "\r\n" + D + "}\r\n" + D + "{000//\r\na", "ファイルの閉じる区切が多すぎます" },
                };
                for (int i = 0; i < cases.GetLength(0); i++) {
                    string path = Path.Combine(dir, cases[i, 0]);
                    File.WriteAllText(path, cases[i, 1]);
                    Assert.False(ar.ReadFile(path));
                    // Each refusal returns false, and its message is the last one recorded.
                    Assert.Contains(cases[i, 2], m.m_texts[m.m_texts.Count - 1]);
                }
                Assert.False(ar.ReadFile(Path.Combine(dir, "missing.enb")));
                Assert.Contains("は存在しません", m.m_texts[m.m_texts.Count - 1]);

                string ro = WriteEnb(Path.Combine(dir, "ro.enb"), "0 読み取り専用");
                File.SetAttributes(ro, FileAttributes.ReadOnly);
                // A read-only file still opens, but its lock stream cannot write, so a save over
                // it is refused with a message.
                Assert.True(ar.ReadFile(ro));
                Assert.False(ar.m_fileLock.CanWrite);
                Assert.False(ar.SaveFile(ro));
                Assert.Contains("読み取り専用です", m.m_texts[m.m_texts.Count - 1]);
            }
        }

        [Fact]
        public void ExitRecordsTheRecentFileThatTheNextStartOpens() {
            string path = WriteEnb(Path.Combine(Dir(), "r.enb"), "0 r");
            try {
                using (Modals m = new Modals()) {
                    Form1 f = Start(path);
                    // Exit records the open file in the registry. The lock is then released so
                    // that the next Start can open the file.
                    Call(f, "toolBarExit_ClickSub");
                    Ar(f).ResetFileLock();
                    Assert.Equal(path, Ar(Start("")).m_fileName);
                    Assert.Empty(m.m_texts);
                }
            } finally {
                // The whole key is removed so the recorded file does not reach later tests.
                Registry.CurrentUser.DeleteSubKeyTree(Form1.m_registryName);
            }
        }

        [Fact]
        public void ClosingTheWindowAsksOnceCancelKeepsItOpenAndTheNextStartTakesItsPlace() {
            string path = WriteEnb(Path.Combine(Dir(), "c.enb"), "0 c");
            try {
                using (Modals m = new Modals(DialogResult.Cancel)) {
                    Form1 f = Start(path);
                    bool closed = false;
                    f.FormClosed += delegate { closed = true; };
                    f.Show();
                    f.Bounds = new Rectangle(20, 30, 520, 420);
                    Paint(f);
                    Get<RichTextBox>(f, "m_txLine").Text = "d";
                    // Cancel on the save prompt stops the close, so the form stays open with the
                    // typed heading.
                    f.Close();
                    Assert.False(closed);
                    Assert.Equal("0 d|", Outline(Ar(f)));
                    m.m_answer = DialogResult.No;
                    // No closes without saving, so the file still holds its old item c.
                    f.Close();
                    Assert.True(closed);
                    Ar(f).ResetFileLock();
                    // One save prompt per Close makes two messages.
                    Assert.Equal(2, m.m_texts.Count);
                    Assert.Contains("\r\nc", File.ReadAllText(path));
                    Form1 next = Start("");
                    Assert.Equal(path, Ar(next).m_fileName);
                    next.Show();
                    // The bounds set before closing come back on the next start, together with the
                    // recent file.
                    Assert.Equal(new Rectangle(20, 30, 520, 420), next.Bounds);
                    next.Close();
                    // Closing a window with no changes asks nothing.
                    Assert.Equal(2, m.m_texts.Count);
                }
            } finally {
                Registry.CurrentUser.DeleteSubKeyTree(Form1.m_registryName);
            }
        }

        [Fact]
        public void SaveWritesTheTypedHeadingAndKeepsThePreviousContentsAsNb() {
            string dir = Dir();
            string path = WriteEnb(Path.Combine(dir, "s.enb"), "0 old");
            string before = File.ReadAllText(path);
            using (Modals m = new Modals()) {
                Form1 f = Start(path);
                Paint(f);
                Get<RichTextBox>(f, "m_txLine").Text = "new";
                Call(f, "toolBarFileSave_ClickSub");
                Ar(f).ResetFileLock();
                Assert.Empty(m.m_texts);
            }
            Ar ar = new Ar();
            ar.StringToAr(File.ReadAllText(path));
            Assert.Equal("0 new|", Outline(ar));
            // The save first keeps the file's previous contents beside it as s.$nb.
            Assert.Equal(before, File.ReadAllText(Path.Combine(dir, "s.$nb")));
        }

        [Fact]
        public void SaveAsWritesANewFileThatSaveThenKeeps() {
            string dir = Dir();
            string b = Path.Combine(dir, "b.enb");
            using (Modals m = new Modals()) {
                Ar ar = Ar(Start(WriteEnb(Path.Combine(dir, "a.enb"), "0 a")));
                // NameFile gives the document the new path, and SaveFile writes it there. The lock
                // is released before the file is read back.
                Assert.True(ar.NameFile(b));
                Assert.Equal(b, ar.m_fileName);
                Assert.True(ar.SaveFile(b));
                ar.ResetFileLock();
                Assert.Empty(m.m_texts);
            }
            Assert.Contains("\r\na", File.ReadAllText(b));
        }

        [Fact]
        public void BackupWritesADatedReadOnlyCopyOfANamedFile() {
            string dir = Dir();
            using (Modals m = new Modals(DialogResult.Yes)) {
                // A document with no name is refused with a message. For the named file, Yes
                // answers the confirmation.
                Call(Start(""), "toolBarBackup_ClickSub");
                Assert.Contains("ファイルに名前が付いていません", m.Texts());
                Call(Start(WriteEnb(Path.Combine(dir, "k.enb"), "0 k")), "toolBarBackup_ClickSub");
                Assert.Contains("というファイル名でバックアップを取ります", m.Texts());
            }
            // The copy's name begins with the current year and ends in -k.$nb. Exactly one such
            // file must exist, and it must be read-only.
            string[] copies = Directory.GetFiles(dir, DateTime.Now.Year + "-*-k.$nb");
            Assert.Single(copies);
            Assert.Contains("\r\nk", File.ReadAllText(copies[0]));
            Assert.Equal(FileAttributes.ReadOnly, File.GetAttributes(copies[0]) & FileAttributes.ReadOnly);
        }

        [Fact]
        public void TheShippedHelpDocumentOpens() {
            string help = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                       Form1.m_productHelpName);
            using (Modals m = new Modals()) {
                Ar ar = Ar(Start(""));
                // m.Texts() is passed as the assertion message, so a failed read shows the
                // recorded error.
                Assert.True(ar.ReadFile(help), m.Texts());
                Assert.True(ar.IsValidAr());
                Assert.StartsWith("0 e-NoteBook操作解説書|1 新規作成(New)|", Outline(ar));
                Assert.Empty(m.m_texts);
            }
        }

        [Fact]
        public void LicenceEntryIsRefusedAndTheTrialStaysInForce() {
            string dir = Dir();
            string old = WriteEnb(Path.Combine(dir, "old.enb"), "0 old");
            // old.enb is dated 40 days back and fresh.enb is dated now.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-40));
            string fresh = WriteEnb(Path.Combine(dir, "fresh.enb"), "0 fresh");
            try {
                // The callback fills the version dialog with a user ID and a key and closes it
                // with OK.
                using (Modals m = new Modals(DialogResult.OK, delegate(Form dialog) {
                    EnbVersion v = (EnbVersion)dialog;
                    v.textBoxUserId.Text = "user";
                    v.textBoxPassword.Text = "12345";
                    v.DialogResult = DialogResult.OK;
                })) {
                    Form1 f = Start("");
                    Ar ar = Ar(f);
                    Menu(f, "menuItemHelpVersion_Click");
                    Assert.Equal(Form1.m_productName, ar.m_EnbVersion.labelProductName.Text);
                    // The pair is refused and the warning recorded, and both boxes return to the
                    // empty texts they held when shown.
                    Assert.Contains("ライセンスキーが正しくありません", m.Texts());
                    Assert.Equal("", ar.m_EnbVersion.textBoxUserId.Text);
                    Assert.Equal("", ar.m_EnbVersion.textBoxPassword.Text);

                    // Without a licence, a file last written 40 days ago is refused with a request
                    // for the key. A fresh file is also refused while m_startDate lies 40 days
                    // back, and it is read once m_startDate is now.
                    Assert.False(ar.ReadFile(old));
                    Assert.Contains("ライセンスキーを入力してください", m.m_texts[m.m_texts.Count - 1]);
                    ar.m_startDate = DateTime.Now.AddDays(-40);
                    Assert.False(ar.ReadFile(fresh));
                    ar.m_startDate = DateTime.Now;
                    Assert.True(ar.ReadFile(fresh));
                    Call(f, "toolBarExit_ClickSub");
                    // Exit disposes the version dialog along with the form.
                    Assert.True(ar.m_EnbVersion.IsDisposed);
                }
            } finally {
                Registry.CurrentUser.DeleteSubKeyTree(Form1.m_registryName);
            }
        }
    }
}
