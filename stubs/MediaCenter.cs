// Stand-in for Windows Media Center, which no registry serves: the add-in API members that
// mceDialogAddIn calls, and a host that loads the add-in by type name as Media Center does and
// sends it each line of standard input as a WM_COPYDATA request, as another program would.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.MediaCenter.AddIn;

namespace Microsoft.MediaCenter.AddIn
{
    public interface IAddInModule
    {
        void Initialize(IDictionary dictAppInfo, IDictionary dictEntryPoint);
        void Uninitialize();
    }
    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }
    public class AddInHost
    {
        public HostControl HostControl { get; } = new HostControl();
    }
    public class HostControl
    {
        // Shows the dialog as one line on standard output.
        public void Dialog(string text, string caption, object[] buttons, int timeout, bool modal, string imagePath, object callback)
        {
            // Nothing is shown on screen and the callback is never called in this stub, unlike
            // Media Center, which shows the dialog and calls the callback with the chosen button
            // when it closes.
            Console.WriteLine("Dialog caption=\"{0}\" text=\"{1}\" buttons={2} timeout={3} modal={4} image=\"{5}\"",
                caption, text, string.Join(",", buttons), timeout, modal, imagePath);
        }
    }
}

namespace Microsoft.MediaCenter
{
    public static class Host
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        // Usage: MediaCenter.exe "<add-in type name>"
        static void Main(string[] args)
        {
            object addIn = Activator.CreateInstance(Type.GetType(args[0], true));
            ((IAddInModule)addIn).Initialize(new Hashtable(), new Hashtable());

            // Mono has no user32 SendMessage; its Windows Forms dispatches through XplatUI.
            Assembly winForms = typeof(NativeWindow).Assembly;
            Type msgType = winForms.GetType("System.Windows.Forms.Msg", true);
            MethodInfo sendMessage = winForms.GetType("System.Windows.Forms.XplatUI", true).GetMethod("SendMessage",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null,
                new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
            TextReader input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
            Console.OutputEncoding = new UTF8Encoding(false);

            Timer timer = new Timer { Interval = 10 };
            timer.Tick += delegate
            {
                string line = input.ReadLine();
                if (line == null)
                {
                    ((IAddInModule)addIn).Uninitialize();
                    ((IDisposable)addIn).Dispose();
                    Environment.Exit(0);
                }
                COPYDATASTRUCT cds = new COPYDATASTRUCT { cbData = line.Length * 2, lpData = Marshal.StringToHGlobalUni(line) };
                IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
                Marshal.StructureToPtr(cds, lParam, false);
                sendMessage.Invoke(null, new object[] { ((NativeWindow)addIn).Handle, Enum.ToObject(msgType, 74), IntPtr.Zero, lParam });
                Marshal.FreeHGlobal(lParam);
                Marshal.FreeHGlobal(cds.lpData);
            };
            timer.Start();
            ((IAddInEntryPoint)addIn).Launch(new AddInHost());
        }
    }
}
