/*
 * Runs a PowerShell script embedded in the executable on the main STA thread, and shows any
 * startup failure in a message box. It reads the script resource, sets the executable path and a
 * process-level execution policy as environment variables, and moves the working directory to the
 * executable's folder. It then invokes the script with the NoElevate switch and returns 0, or 1
 * after any exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        try
        {
            string exePath = Assembly.GetExecutingAssembly().Location;
            string script;
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("BoCongCuVanPhong.ps1"))
            using (StreamReader reader = new StreamReader(stream, new UTF8Encoding(false), true))
            {
                script = reader.ReadToEnd();
            }

            Environment.SetEnvironmentVariable("BOCONGCUVP_EXE", exePath);
            Environment.SetEnvironmentVariable("PSExecutionPolicyPreference", "RemoteSigned");
            Directory.SetCurrentDirectory(Path.GetDirectoryName(exePath));

            InitialSessionState state = InitialSessionState.CreateDefault();
            using (Runspace runspace = RunspaceFactory.CreateRunspace(state))
            {
                // STA plus UseCurrentThread keep the script on this [STAThread] main thread, which
                // Windows Forms UI needs.
                runspace.ApartmentState = ApartmentState.STA;
                runspace.ThreadOptions = PSThreadOptions.UseCurrentThread;
                runspace.Open();

                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Runspace = runspace;
                    ps.AddScript(script).AddParameter("NoElevate", true);
                    ps.Invoke();
                }
            }

            return 0;
        }
        catch (Exception ex)
        {
            String message = ex.Message;
            RuntimeException rex = ex as RuntimeException;
            // Only PowerShell runtime errors carry an invocation location, so only they get the
            // script line number and trimmed source line appended.
            if (rex != null && rex.ErrorRecord != null && rex.ErrorRecord.InvocationInfo != null)
            {
                message += "\n\nDòng " + rex.ErrorRecord.InvocationInfo.ScriptLineNumber + ": " + rex.ErrorRecord.InvocationInfo.Line.Trim();
            }
            MessageBox.Show("Bộ Công Cụ Văn Phòng gặp lỗi khi khởi động:\n\n" + message,
                "Bộ Công Cụ Văn Phòng", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
