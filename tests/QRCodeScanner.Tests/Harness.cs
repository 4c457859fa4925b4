// Test helpers: drive Form1 as the program joins it (reflection for private members),
// close the modal message boxes the code shows, and start the stand-ins of stubs/.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QRCodeScanner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QRCodeScanner.Tests
{
    /// <summary>
    /// Private fields, controls and event handlers of Form1 are reached through reflection. The
    /// Timer-based Dialogs helper keeps modal message boxes from blocking a test.
    /// </summary>
    static class H
    {
        /// <summary>
        /// The flags include NonPublic and Static, so Get, Set and Call reach private instance
        /// members such as the designer's controls, and static ones too.
        /// </summary>
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// This is the test output folder, where Servers.exe, vendor.json and the data/ PDFs are
        /// looked up.
        /// </summary>
        public static string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        public static string AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QRCodeScanner");

        /// <summary>Fresh settings and work folders, then the main window shown (Form1_Load run).</summary>
        public static Form1 Start(Action<QRCodeScanner.Properties.Settings> settings = null, bool reset = true)
        {
            if (reset)
            {
                // Settings go back to their defaults, and every AppData subfolder except log is
                // deleted. Files lying directly in AppData stay, and so do the logs, which the log
                // checks read across several starts.
                QRCodeScanner.Properties.Settings.Default.Reset();
                if (Directory.Exists(AppData))
                    foreach (string dir in Directory.GetDirectories(AppData).Where(d => Path.GetFileName(d) != "log"))
                        Directory.Delete(dir, true);
            }
            // The overrides go to Settings.Default after the reset and before the form is built,
            // so Form1 reads them during its load.
            settings?.Invoke(QRCodeScanner.Properties.Settings.Default);
            Form1 f = new Form1();
            // Show raises Load, and DoEvents then processes pending messages so that controls are
            // filled before the test touches them.
            f.Show();
            Application.DoEvents();
            return f;
        }

        public static T Get<T>(object o, string name)
        {
            Type t = o.GetType();
            // A field is tried first and then a property. If neither exists, GetProperty returns
            // null and the call throws NullReferenceException.
            FieldInfo fi = t.GetField(name, All);
            if (fi != null) return (T)fi.GetValue(o);
            return (T)t.GetProperty(name, All).GetValue(o);
        }

        /// <summary>
        /// Set reaches fields only.
        /// </summary>
        public static void Set(object o, string name, object value) => o.GetType().GetField(name, All).SetValue(o, value);

        public static object Call(object o, string name, params object[] args)
        {
            // The first method with a matching name and parameter count is taken. The
            // TargetInvocationException wrapper is removed, so the test sees the program's own
            // exception.
            try { return o.GetType().GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// The _Click handler is called with the control as sender. Button.PerformClick is not
        /// used, so the button's Enabled or Visible state doesn't stop the call.
        /// </summary>
        public static void Click(Form1 f, string button) => Call(f, button + "_Click", Get<Control>(f, button), EventArgs.Empty);

        /// <summary>Runs the action; every message box it opens is read and closed. Returns their texts.</summary>
        public static List<string> Dialogs(Action action, DialogResult answer = DialogResult.OK)
        {
            List<string> texts = new List<string>();
            // This WinForms Timer ticks on the UI thread. A modal message box runs its own message
            // loop, so the tick still fires while the box is open and can close it, which lets the
            // action return.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Boxes are found by their type name among the open forms. The text comes from the
                // private msgbox_text field when the type has one, otherwise from the caption.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                {
                    FieldInfo text = box.GetType().GetField("msgbox_text", All);
                    texts.Add(text != null ? (string)text.GetValue(box) : box.Text);
                    // The same answer goes to every box, so a test answering Yes to a confirmation
                    // also answers Yes to any informational box along the way.
                    box.DialogResult = answer;
                    box.Close();
                }
            };
            timer.Start();
            // Texts are only collected while the action and the single DoEvents after it run. A
            // box opened after that is not closed.
            try { action(); Application.DoEvents(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        static Process servers;
        /// <summary>
        /// The address is read once, when H is first used, from the WebURL setting. The servers are
        /// started on its port, so the program and the servers meet at the same place.
        /// </summary>
        public static string ServersUrl = QRCodeScanner.Properties.Settings.Default.WebURL;

        /// <summary>The stand-in servers (ARES, FlexiBee, iDoklad, vendor web) on 127.0.0.1, at the port App.config points at.</summary>
        public static void Servers()
        {
            if (servers != null && !servers.HasExited) return;
            servers = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, "Servers.exe") + "\" " + new Uri(ServersUrl).Port) { UseShellExecute = false, RedirectStandardOutput = true });
            servers.StandardOutput.ReadLine();
            // The child process is killed when the test process exits, and an error from an
            // already ended process is ignored.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { servers.Kill(); } catch { } };
        }

        public static string Log()
        {
            string dir = Path.Combine(AppData, "log");
            // FileShare.ReadWrite lets the reader open log files that the program still holds open
            // for writing. All files are joined with \n, and "" is returned when there is no log
            // folder.
            return Directory.Exists(dir) ? string.Join("\n", Directory.GetFiles(dir).Select(p => { using (var r = new StreamReader(new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return r.ReadToEnd(); })) : "";
        }
    }
}
