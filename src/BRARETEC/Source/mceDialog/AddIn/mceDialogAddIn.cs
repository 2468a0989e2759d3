/*
 * A Media Center add-in that creates a hidden window with a fixed caption, so that another process
 * can find the window and send it WM_COPYDATA messages. Launch stores the host's control and then
 * pumps messages forever, and this keeps WndProc receiving them. Each message carries UTF-16 text
 * of fields split by '¦'. The first, second and fourth fields become the dialog's caption, text
 * and timeout, and the third is an optional image path. No dialog can appear until Launch has
 * stored the host control.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.MediaCenter;
using Microsoft.MediaCenter.AddIn;

namespace MediaCenter.mceDialog.AddIn
{
    public class mceDialogAddIn : NativeWindow, Microsoft.MediaCenter.AddIn.IAddInModule, Microsoft.MediaCenter.AddIn.IAddInEntryPoint, IDisposable
    {
        #region  constructor
        public mceDialogAddIn()
        {
            // Only the caption is set, so the window is never shown. Senders find the server by
            // this caption.
            CreateParams cp = new CreateParams();
            cp.Caption = WINDOWTITLE_SERVER;
            this.CreateHandle(cp);
        }
        #endregion
        void IAddInEntryPoint.Launch(AddInHost host)
        {
            hControl = host.HostControl;
            // The loop never returns. It keeps Launch's thread dispatching window messages, and
            // without DoEvents no WM_COPYDATA would ever reach WndProc.
            while (true)
            {
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
            }
        }
        void IAddInModule.Initialize(System.Collections.IDictionary dictAppInfo, System.Collections.IDictionary dictEntryPoint)
        {
        }
        void IAddInModule.Uninitialize()
        {
        }
        #region variables
        public const int WM_COPYDATA = 74; // for Dialog
        Microsoft.MediaCenter.AddIn.HostControl hControl;
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        // Dialog class and server window handle
        private bool disposed = false;
        private string WINDOWTITLE_SERVER = "<? .: mceDialog.MessageServer :. ?>";
        #endregion
        #region message handling
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_COPYDATA:
                    {
                        COPYDATASTRUCT cds = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                        // cbData counts bytes, so halving it gives UTF-16 characters; 20 bytes
                        // read 10 characters. A null pointer or a non-positive size yields an
                        // empty string.
                        string strText = (cds.lpData == IntPtr.Zero || cds.cbData <= 0)
                            ? string.Empty
                            : Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2);
                        // Cuts the text at an embedded terminator, so a sender that counts the
                        // trailing null does not leave it in the last field.
                        int iNul = strText.IndexOf('\0');
                        if (iNul >= 0) strText = strText.Substring(0, iNul);
                        string[] parts = strText.Split('¦');

                        int iTimeout;
                        // Fewer than four fields, a non-numeric fourth field, or no host control
                        // yet means no dialog. The message still goes to the base handler.
                        if (parts.Length >= 4 && int.TryParse(parts[3], out iTimeout) && hControl != null)
                        {
                            string strImage = parts[2].Replace(@"\", @"\\");
                            // When the file is not found, the dialog is shown without an image
                            // rather than failing.
                            if (!File.Exists(strImage)) strImage = "";
                            hControl.Dialog(parts[1], parts[0], new object[] { 1 }, iTimeout, false, strImage, null);
                        }
                        base.WndProc(ref m);
                        break;
                    }
                default:
                    {
                        base.WndProc(ref m);
                        break;
                    }
            }
        }
        #endregion
        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        // This method is called by the public Dispose method and the Finalize method.
        // Dispose() invokes the protected Dispose(Boolean) method with the disposing 
        // parameter set to true. Finalize invokes Dispose with disposing set to false.
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                }
                // Releases the window handle only if one exists.
                if (!this.Handle.Equals(IntPtr.Zero))
                    this.ReleaseHandle();
            }
            this.disposed = true;
        }
        ~mceDialogAddIn()
        {
            Dispose(false);
        }
        #endregion


    }
}
