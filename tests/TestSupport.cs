using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using e_NoteBook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoteBook.Tests {
    /// <summary>
    /// Builds Form1 as Main does, with a fresh registry, and reaches its private handlers and
    /// fields the way its own events do.
    /// </summary>
    static class Program {
        /// <summary>
        /// Mono keeps the current user's registry under $HOME/.mono/registry, but reads HOME once
        /// at start; the folder is set where Mono's registry keeps it, before its first use.
        /// </summary>
        static Program() {
            string store = Path.Combine(Dir(), ".mono", "registry");
            typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")
                .GetField("user_store", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, store);
        }

        public static string Dir() {
            string dir = Path.Combine(Path.GetTempPath(), "enb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string D = EnbArray.m_delimiter;

        /// <summary>
        /// An outline file: each item is "level text", e.g. "0 parent", "1 child".
        /// </summary>
        public static string WriteEnb(string path, params string[] items) {
            StringBuilder sb = new StringBuilder();
            int level = -1;
            foreach (string item in items) {
                int n = item[0] - '0';
                for (; level >= n; level--)
                    sb.Append("\r\n" + D + "}");
                sb.Append("\r\n" + D + "{100//\r\n" + item.Substring(2));
                level = n;
            }
            for (; level >= 0; level--)
                sb.Append("\r\n" + D + "}");
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
            return path;
        }

        public static Form1 Start(string arg) {
            Form1 form = new Form1(arg);
            GC.SuppressFinalize(form);
            return form;
        }

        /// <summary>
        /// Form1 started on an outline file of these items.
        /// </summary>
        public static Form1 Open(params string[] items) {
            return Start(WriteEnb(Path.Combine(Dir(), "o.enb"), items));
        }

        public static Ar Ar(Form1 form) {
            return Get<Ar>(form, "m_ar");
        }

        public static T Get<T>(object o, string name) {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public
                                          | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args) {
            foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
                if (m.Name == name && m.GetParameters().Length == args.Length)
                    return m.Invoke(o, args);
            throw new MissingMethodException(name);
        }

        /// <summary>
        /// Runs Form1's paint handler, which lays out the rows and maps them to items.
        /// </summary>
        public static void Paint(Form1 form) {
            Call(form, "Form1_Paint", null, null);
        }

        /// <summary>
        /// The row on screen of the item whose text starts with sText.
        /// </summary>
        public static int Row(Form1 form, string sText) {
            Ar ar = Ar(form);
            for (int i = 0; i <= ar.m_txLineUb; i++) {
                int arIndex = ar.m_lineInfo[i].m_arIndex;
                if (arIndex >= 0 && ar.GetAt(arIndex).Substring(EnbArray.m_prefixLength).StartsWith(sText))
                    return i;
            }
            throw new ArgumentException(sText);
        }

        public static void Key(Form1 form, Keys key) {
            Call(form, "CommonTextKeyDown", new KeyEventArgs(key));
        }

        /// <summary>
        /// Presses the button of a framework dialog that bears this text.
        /// </summary>
        public static void Press(Control dialog, string text) {
            Find<Button>(dialog, b => b.Text == text).PerformClick();
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control {
            foreach (Control c in parent.Controls) {
                T t = c as T;
                if (t != null && match(t))
                    return t;
                t = Find(c, match);
                if (t != null)
                    return t;
            }
            return null;
        }

        public static void Menu(Form1 form, string handler, object sender = null) {
            Call(form, handler, sender, EventArgs.Empty);
        }

        /// <summary>
        /// A right click on the item's button, as the item menu is opened.
        /// </summary>
        public static void RightClick(Form1 form, string sText) {
            Paint(form);
            Label bt = Get<Label[]>(form, "m_btOpen")[Row(form, sText)];
            Call(form, "m_btOpen_MouseDown", bt, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0));
        }

        /// <summary>
        /// The headings of the items that have text, in order, each as "level heading|".
        /// </summary>
        public static string Outline(EnbArray ar) {
            StringBuilder sb = new StringBuilder();
            int level = 0;
            for (int i = 0; i <= ar.GetUpperBound(); i++) {
                if (ar.IsBeginPrefix(i)) {
                    string s = ar.GetAt(i).Substring(EnbArray.m_prefixLength).Split('\r', '\n')[0];
                    if (s != "")
                        sb.Append(level + " " + s + "|");
                    level++;
                } else
                    level--;
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Answers the modal windows that a test's call opens: a message box is recorded and closed
    /// with m_answer, any other dialog is handed once to the test's handler.
    /// </summary>
    sealed class Modals : IDisposable {
        private Timer m_timer = new Timer();
        private HashSet<Form> m_handled = new HashSet<Form>();
        public List<string> m_texts = new List<string>();
        public DialogResult m_answer;

        public Modals(DialogResult answer = DialogResult.OK, Action<Form> dialog = null) {
            m_answer = answer;
            m_timer.Interval = 50;
            m_timer.Tick += delegate {
                Form form = null;
                foreach (Form open in Application.OpenForms)
                    if (open.Modal && open.Visible)
                        form = open;
                if (form != null) {
                    FieldInfo text = form.GetType().GetField("msgbox_text",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) {
                        m_texts.Add((string)text.GetValue(form));
                        form.DialogResult = m_answer;
                    } else if (dialog != null && m_handled.Add(form))
                        // Run from the message queue, not inside Tick, so that the timer goes on
                        // answering a message box that closing the dialog opens.
                        form.BeginInvoke(dialog, form);
                }
            };
            m_timer.Start();
        }

        public string Texts() {
            return string.Join("\n", m_texts);
        }

        public void Dispose() {
            m_timer.Dispose();
        }
    }
}
