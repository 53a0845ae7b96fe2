// Stand-in for Windows PowerShell's System.Management.Automation under Mono: it runs the
// script with PowerShell 7 (pwsh on the PATH).
using System.Diagnostics;
using System.IO;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Threading;

namespace System.Management.Automation
{
public class InvocationInfo
{
    public int ScriptLineNumber;
    public string Line;
}

public class ErrorRecord
{
    public InvocationInfo InvocationInfo;
}

public class RuntimeException : Exception
{
    public ErrorRecord ErrorRecord;
    public RuntimeException(string message) : base(message) { }
}

public class PowerShell : IDisposable
{
    /// <summary>
    /// Invoke ignores this runspace and starts a new pwsh process each time, unlike the library,
    /// where the command runs in the assigned runspace.
    /// </summary>
    public Runspace Runspace;
    private string command;

    public static PowerShell Create() => new PowerShell();

    public PowerShell AddScript(string script)
    {
        // The script starts on the command's first line, so its line numbers stay its own.
        command = "& {" + script + "\n}";
        return this;
    }

    public PowerShell AddParameter(string name, bool value)
    {
        command += " -" + name + ":$" + value;
        return this;
    }

    // pwsh inherits this process's environment and folder; its error is thrown here.
    public void Invoke()
    {
        string errorFile = Path.GetTempPath() + Guid.NewGuid();
        string tried = "try { " + command + " } catch { $i = $_.InvocationInfo; Set-Content '" + errorFile
            + "' $i.ScriptLineNumber, ($i.Line -replace '\\s+$'), $_.Exception.Message }";
        Process.Start("pwsh", "-NoProfile -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes(tried))).WaitForExit();

        if (File.Exists(errorFile))
        {
            string[] error = File.ReadAllLines(errorFile);
            File.Delete(errorFile);
            ErrorRecord record = new ErrorRecord { InvocationInfo = new InvocationInfo { ScriptLineNumber = int.Parse(error[0]), Line = error[1] } };
            throw new RuntimeException(string.Join("\n", error, 2, error.Length - 2)) { ErrorRecord = record };
        }
    }

    public void Dispose() { }
}
}

namespace System.Management.Automation.Runspaces
{
public enum PSThreadOptions { UseCurrentThread }

public class InitialSessionState
{
    public static InitialSessionState CreateDefault() => new InitialSessionState();
}

public static class RunspaceFactory
{
    /// <summary>
    /// The state argument is ignored in this stub, unlike the library, which builds the runspace
    /// from it.
    /// </summary>
    public static Runspace CreateRunspace(InitialSessionState state) => new Runspace();
}

public class Runspace : IDisposable
{
    public ApartmentState ApartmentState;
    public PSThreadOptions ThreadOptions;

    public void Open() { }
    public void Dispose() { }
}
}
