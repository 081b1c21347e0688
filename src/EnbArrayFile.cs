/*
 * Loads, saves and backs up the note array on disk, keeping the open document's file held through
 * the FileStream in m_fileLock. ReadFile checks the name, the licence period and the contents
 * before it replaces the in-memory array, then keeps its opened stream as the lock. SaveFile
 * writes through that same stream, so it accepts only the locked name. NameFile writes a new file
 * and moves the lock to it. Before a file is overwritten, BackupCopy copies it to a read-only .$nb
 * beside it, and each successful load or save snapshots the array into m_unmodifiedENoteBookArray.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace e_NoteBook {
    public class EnbArrayFile : EnbArrayVariables {
        /// <summary>
        /// Every rejection shows a message and returns false, and closes only the newly opened
        /// stream. The document, its name and its lock change only after the new contents parse and
        /// validate.
        /// </summary>
        public  bool ReadFile(string sFileName) {
            string dCaption = "ファイル読み込み";
            // .$nb backups can be opened here, though SaveFile and BackupCopy refuse that
            // extension. The comparison is case-sensitive, so "A.ENB" is rejected.
            if (!IsDefaultExt(sFileName)
                && !IsBackupExt(sFileName)) {

                MessageBox.Show(sFileName + "は拡張子が正しくありません。", dCaption);
                return false;
            }
            else if (sFileName == m_fileName) {
                MessageBox.Show(sFileName + "はすでに読み込まれています。", dCaption);
                return false;
            }
            else if (!File.Exists(sFileName)) {
                MessageBox.Show(sFileName + "は存在しません。", dCaption);
                return false;
            }
            else if (IsExpired(sFileName)) {
                MessageBox.Show("ヘルプのプルダウンメニューの「バージョン情報」を開いてライセンスキーを入力してください。"
                               + "\r\n\r\nライセンスキーの購入方法については添付のｒｅａｄｍｅファイルを参照してください。",
                               "ｅ－ＮｏｔｅＢｏｏｋのライセンスキー", MessageBoxButtons.OK,
                               MessageBoxIcon.Exclamation);
                return false;
            }

            FileStream fsFileLock;
            // A read-only file is opened for reading only, so SaveFile's CanWrite check refuses it
            // later. Backups made read-only by BackupCopy take this path.
            if ((File.GetAttributes(sFileName) & FileAttributes.ReadOnly)
                       == FileAttributes.ReadOnly) {
                // 読み取り専用
                try {
                    fsFileLock
                        = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                catch (Exception e) {
                    MessageBox.Show(e.Message, dCaption);
                    return false;
                }
            }
            else {
                // 書き込みあるいは読み込み
                try {
                    // FileShare.Read lets other readers, File.Copy in BackupCopy among them, open
                    // the file while this stream holds it, but no other writer.
                    fsFileLock
                        = new FileStream(sFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                }
                catch {
                    // If the writable open throws for any reason, the file is still opened for
                    // reading, so it can be viewed but not saved.
                    try {
                        fsFileLock
                            = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    }
                    catch (Exception e) {
                        MessageBox.Show(e.Message, dCaption);
                        return false;
                    }
                }
            }
            string sFileContents;
            try {
                // The reader is not closed, because closing it would close fsFileLock, which is
                // kept as the document's lock.
                StreamReader sr = new StreamReader(fsFileLock);
                sFileContents = sr.ReadToEnd();
            }
            catch (Exception e) {
                MessageBox.Show(e.Message, dCaption);
                fsFileLock.Close();
                return false;
            }
            if (sFileContents.Length < m_beginPrefix.Length) {
                MessageBox.Show(sFileName + "は短すぎます。", dCaption);
                fsFileLock.Close();
                return false;
            }
            EnbArray aNewENoteBookArray = new EnbArray();
            if (!aNewENoteBookArray.StringToAr(sFileContents)) {
                fsFileLock.Close();
                return false;
            }
            if (!aNewENoteBookArray.IsValidAr()) {
                fsFileLock.Close();
                return false;
            }
            // ここから正常な処理 ************************
            UpdateFileLock(fsFileLock);
            // Initialize runs before Copy. Selection flags and undo are reset afterwards, so the
            // snapshot taken last holds the loaded array with nothing selected.
            Initialize();
            Copy(aNewENoteBookArray);
            RemoveSelectFlags();
            m_fileName = sFileName;
            m_txIndex = 0;
            m_bInitializeScrollBar = true;
            m_fileMru.InsertItem(sFileName);
            m_undo.Initialize();
            m_unmodifiedENoteBookArray.Copy(this);
            m_bFocusTxText = false;
            return true;
        }
        /// <summary>
        /// Saves only the file held by m_fileLock. The name must equal the lock stream's Name, the
        /// stream must be writable and the extension must be .enb.
        /// </summary>
        public bool SaveFile(string sFileName) {
            string dCaption = "ファイル保存";
            if (m_fileLock == null) {
                MessageBox.Show("Error:Lock is null", dCaption);
                return false;
            }
            if (sFileName != m_fileLock.Name) {
                MessageBox.Show("Error:is not locked name", dCaption);
                return false;
            }
            if (!m_fileLock.CanWrite) {
                MessageBox.Show(sFileName + "は読み取り専用です。", dCaption);
                return false;
            }
            if (!IsDefaultExt(sFileName)) {
                MessageBox.Show(sFileName + "は拡張子が正しくありません。", dCaption);
                return false;
            }
            // ここから正常な処理 ***********************
            try {
                // The backup is taken before truncation, so the .$nb holds the previously saved
                // contents. A failed backup only shows messages and the save goes on.
                BackupCopy(sFileName);
                // Truncates through the lock instead of reopening the file, so the file stays held
                // throughout the save.
                m_fileLock.SetLength(0);
                // FileString also removes blank lines from the in-memory array itself.
                string sFileContents = FileString();
                // AutoFlush pushes the text into m_fileLock without closing the writer, because
                // closing it would close the lock stream.
                StreamWriter sw
                    = new StreamWriter(m_fileLock, Encoding.UTF8, sFileContents.Length + 100);
                sw.AutoFlush = true;
                sw.Write(sFileContents);
            }
            catch (Exception e) {
                MessageBox.Show(e.Message, dCaption);
                return false;
            }
            m_unmodifiedENoteBookArray.Copy(this);
            return true;
        }
        /// <summary>
        /// Writes to a new path and makes that file the lock. The target must not be the locked
        /// file, must not be read-only and must be .enb.
        /// </summary>
        public bool NameFile(string sFileName) {
            string dCaption = "名前を付けて保存";
            if (m_fileLock != null && sFileName == m_fileLock.Name) {
                MessageBox.Show("Error:is locked name", dCaption);
                return false;
            }
            if (File.Exists(sFileName)
              && (File.GetAttributes(sFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {

                MessageBox.Show(sFileName + "は読み取り専用です。", dCaption);
                return false;
            }
            if (!IsDefaultExt(sFileName)) {
                MessageBox.Show(sFileName + "は拡張子が正しくありません。", dCaption);
                return false;
            }
            // ここから正常な処理 **************************
            FileStream fsFileLock = null;
            try {
                // The existing target is backed up before FileMode.Create truncates it.
                if (File.Exists(sFileName)) {
                    BackupCopy(sFileName);
                }
                string sFileContents = FileString();
                // Uses the same sharing as ReadFile's writable lock: others may read the file but
                // not write it.
                fsFileLock
                    = new FileStream(sFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                StreamWriter sw
                    = new StreamWriter(fsFileLock, Encoding.UTF8, sFileContents.Length + 100);
                sw.AutoFlush = true;
                sw.Write(sFileContents);
            }
            catch (Exception e) {
                MessageBox.Show(e.Message, dCaption);
                // fsFileLock is still null if the open itself failed, which CloseAfterFailedWrite
                // accepts. The previous lock stays in place.
                CloseAfterFailedWrite(fsFileLock);
                return false;
            }
            // The old lock is closed only after the new file is written, and only when the names
            // differ.
            UpdateFileLock(fsFileLock);
            m_fileMru.InsertItem(sFileName);
            m_unmodifiedENoteBookArray.Copy(this);
            m_fileName = sFileName;
            return true;
        }
        /// <summary>
        /// Any non-empty user-id text turns the check off. Otherwise the file counts as expired
        /// when its creation time, or m_startDate, is more than 31 whole days back or a whole day
        /// or more ahead. TimeSpan.Days truncates toward zero, so 31 days and 23 hours gives 31 and
        /// passes, while 32 days fails.
        /// </summary>
        private bool IsExpired(string sFileName) {
            if (m_EnbVersion.textBoxUserId.Text != "") {
                return false;
            }
            // ヘルプのファイルは期限切れにしない
            if (sFileName == Path.GetDirectoryName(Application.ExecutablePath)
                             + "\\e-NoteBook操作解説書.enb") {

                if ((File.GetAttributes(sFileName) & FileAttributes.ReadOnly)
                    == FileAttributes.ReadOnly) {
                    return false;
                }
            }
            TimeSpan cTimeSpan;
            DateTime cCurrentDate = DateTime.Now;
            DateTime cFileDate = File.GetCreationTime(sFileName);
            cTimeSpan = cCurrentDate - cFileDate;
            if ((cTimeSpan.Days > 31) || (cTimeSpan.Days < 0)) {
                return true;
            }
            cTimeSpan = cCurrentDate - m_startDate;
            if ((cTimeSpan.Days > 31) || (cTimeSpan.Days < 0)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Drops the extension only for .enb: "memo.enb" gives "memo", while "memo.$nb" stays as it
        /// is.
        /// </summary>
        public string TitleFileName(string sPath) {
            if (Path.GetExtension(sPath) == ".enb") {
                return Path.GetFileNameWithoutExtension(sPath);
            }
            else {
                return Path.GetFileName(sPath);
            }
        }
        /// <summary>
        /// Adopts fs when no lock is held, or when fs names a different file, in which case the old
        /// stream is closed. If the names match, the held stream is kept.
        /// </summary>
        private void UpdateFileLock(FileStream fs) {
            if (m_fileLock == null) {
                m_fileLock = fs;
            }
            else if (fs.Name != m_fileLock.Name) {
                m_fileLock.Close();
                m_fileLock = fs;
            }
        }
        public void ResetFileLock() {
            if (m_fileLock != null) {
                m_fileLock.Close();
            }
            m_fileLock = null;
            return;
        }
        /// <summary>
        /// Each element is preceded by m_crlf, so elements "a" and "b" give m_crlf+"a"+m_crlf+"b".
        /// When GetUpperBound is -1 the result is empty.
        /// </summary>
        public string FileString() {
            RemoveBlankLines(false);
            string sFileContents = "";
            int nUb = GetUpperBound();
            for (int nC = 0; nC <= nUb; nC++) {
                sFileContents = sFileContents + m_crlf + GetAt(nC);
            }
            return sFileContents;
        }
        /// <summary>
        /// "C:\notes\memo.enb" gives "C:\notes\memo.$nb".
        /// </summary>
        public string BackupName(string sFileName) {
            return Path.GetDirectoryName(sFileName)
                   + "\\" + Path.GetFileNameWithoutExtension(sFileName)
                   + ".$nb";
        }
        public bool IsDefaultExt(string sFileName) {
            return (Path.GetExtension(sFileName) == ".enb");
        }
        public bool IsBackupExt(string sFileName) {
            return (Path.GetExtension(sFileName) == ".$nb");
        }
        /// <summary>
        /// Refuses .$nb sources, because BackupName would then return the source path itself.
        /// </summary>
        public void BackupCopy(string sFileName) {
            string dCaption = "バックアップコピー";
            if (IsBackupExt(sFileName)) {
                MessageBox.Show(Path.GetFileName(sFileName) + "はバックアップできません。",
                                dCaption);
                return;
            }
            string sFilePathB = BackupName(sFileName);
            try {
                // File.Copy cannot overwrite a read-only target, and earlier backups are left
                // read-only, so the attribute is cleared first.
                if (File.Exists(sFilePathB)) {
                    File.SetAttributes(sFilePathB, FileAttributes.Normal);
                }
                File.Copy(sFileName, sFilePathB, true);
                File.SetAttributes(sFilePathB, FileAttributes.ReadOnly);
            }
            catch (Exception e) {
                // Errors are only shown, not returned, so SaveFile goes on writing even when no
                // backup was made.
                MessageBox.Show(e.Message, dCaption);
                MessageBox.Show(Path.GetFileName(sFileName) + "はバックアップできませんでした。",
                                dCaption);
            }
        }
        /// <summary>
        /// Writes the current contents directly to a ".$nb" path, then marks it read-only. Unlike
        /// the lock stream, this writer is closed. A read-only copy already at that path is
        /// overwritten, as BackupCopy does.
        /// </summary>
        public bool BackupFile(string sFileName) {
            string dCaption = "バックアップファイル";
            if (!IsBackupExt(sFileName)) {
                MessageBox.Show(Path.GetFileName(sFileName) + "は拡張子が正しくありません。",
                                dCaption);
                return false;
            }
            FileStream fsFileBackup = null;
            try {
                // The contents are built before the target is touched, so a FileString failure
                // leaves any existing backup as it was.
                string sFileContents = FileString();
                if (File.Exists(sFileName)) {
                    File.SetAttributes(sFileName, FileAttributes.Normal);
                }
                fsFileBackup
                    = new FileStream(sFileName, FileMode.Create, FileAccess.Write,
                                     FileShare.None);
                StreamWriter sw
                    = new StreamWriter(fsFileBackup, Encoding.UTF8, sFileContents.Length + 100);
                sw.AutoFlush = true;
                sw.Write(sFileContents);
                sw.Close();
                File.SetAttributes(sFileName, FileAttributes.ReadOnly);
            }
            catch (Exception e) {
                MessageBox.Show(e.Message, dCaption);
                MessageBox.Show(Path.GetFileName(sFileName) + "はバックアップできませんでした。",
                                dCaption);
                CloseAfterFailedWrite(fsFileBackup);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Closing flushes what the failed write left buffered and fails the same way, but it
        /// releases the file all the same.
        /// </summary>
        public static void CloseAfterFailedWrite(IDisposable stream) {
            // Only IOException is swallowed; any other exception from Dispose reaches the caller.
            try {
                if (stream != null) {
                    stream.Dispose();
                }
            }
            catch (IOException) {
            }
        }
    }
}
