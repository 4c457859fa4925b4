/*
 * Part of the main form, holding a shared logger, two native user32 calls, a disposable
 * wait-cursor scope and a web client whose requests time out after 5000 ms. Two plain property
 * types sit alongside for news and version data. HourGlass switches the wait cursor on when built
 * and back off in Dispose, so it fits a using block.
 */
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ClosedXML.Excel;
using NLog;
using Spire.Barcode;

namespace QRCodeScanner
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// A single static logger, shared by every Form1 instance and the nested classes.
        /// </summary>
        public static NLog.Logger logger = LogManager.GetLogger("QRCodeScannerLogger");

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        #region "Wait cursor"

        /// <summary>
        /// Its on or off state lives in the static Enabled property, so all instances share one
        /// flag.
        /// </summary>
        public class HourGlass : IDisposable
        {
            public HourGlass()
            {
                Cursor.Current = Cursors.WaitCursor;
                Enabled = true;
            }

            public void Dispose()
            {
                Cursor.Current = Cursors.Default;
                Enabled = false;
            }

            static public bool Enabled
            {
                get { return Application.UseWaitCursor; }
                set
                {
                    // Returning early when nothing changes skips the window message below.
                    if (value == Application.UseWaitCursor) return;
                    Application.UseWaitCursor = value;
                    // Sending WM_SETCURSOR (0x20) to the foreground window redraws the cursor at
                    // once rather than at the next mouse move.
                    IntPtr hWnd = GetForegroundWindow();
                    if (hWnd != null)
                        SendMessage(hWnd, 0x20, hWnd, (IntPtr)1);
                } //WM_SETCURSOR
            }
        }

        #endregion

        #region "Klasy"

        private class MyWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest w = base.GetWebRequest(uri);
                // The timeout is set on each request this client creates.
                w.Timeout = 5000; //Zastavení webu na 5s
                return w;
            }
        }

        #endregion
    }

    public class Json_News
    {
        public int Start { get; set; }

        public int Lenght { get; set; }

        public byte Important { get; set; }

        public byte Display { get; set; }

        public string Link { get; set; }

        public string Text { get; set; }
    }

    public class Json_Version
    {
        public string Cislo { get; set; }
        public string Stazeni { get; set; }

        public string StazeniXP { get; set; }

        public string Popis { get; set; }
    }
}
