using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace UniversalStarter
{
    /// <summary>
    /// An executable that executes either applicationx64.exe or applicationx86.exe
    /// depending on the current process architecture. This can be used so that anyone
    /// that executes your application gets transparently launched the correct
    /// architecture dependent version.
    /// </summary>
    static class Program
    {
        [STAThread()]
        static int Main(string[] args)
        {
            System.String processExeName = Application.ExecutablePath;
            if (System.Environment.Is64BitProcess)
                processExeName = System.Text.RegularExpressions.Regex.Replace(processExeName, @"(\.exe)\z", "x64$1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            else
                processExeName = System.Text.RegularExpressions.Regex.Replace(processExeName, @"(\.exe)\z", "x86$1", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            Process proc = new Process();
            proc.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
            proc.StartInfo.FileName = processExeName;

            // Build up a string of the original command line arguments.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // With no arguments the upper bound is -1, the loop never runs and Arguments is empty.
            for (Int32 i = 0; i <= args.GetUpperBound(0); i++)
            {
                // Each argument is wrapped in quotes and separated by one space, so arguments with
                // spaces stay whole; a quote in it becomes \" and the backslashes before a quote or
                // before the closing quote are doubled, so that it arrives unchanged.
                if (i > 0)
                    sb.Append(" \"");
                else
                    sb.Append("\"");
                String arg = System.Text.RegularExpressions.Regex.Replace(args[i], @"(\\*)""", @"$1$1\""");
                sb.Append(System.Text.RegularExpressions.Regex.Replace(arg, @"(\\+)\z", "$1$1"));
                sb.Append("\"");
            }
            proc.StartInfo.Arguments = sb.ToString();

            // StartInfo.UseShellExecute has to be false in order to keep
            // the output in the same console as this application.
            proc.StartInfo.UseShellExecute = false;
            try
            {
                if (proc.Start())
                {
                    proc.WaitForExit();
                    // The child's exit code becomes this launcher's exit code; -1 marks a failed
                    // start.
                    return proc.ExitCode;
                }
                else
                    return -1;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // A missing target executable shows up here as a Win32Exception.
                System.Windows.Forms.MessageBox.Show(ex.Message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
            catch (System.SystemException ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -1;
            }
        }
    }
}
