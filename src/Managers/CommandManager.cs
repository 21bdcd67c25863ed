/*
 * Runs a software entry's silent installer in a hidden window and turns its exit code into a
 * result. Environment variable names between percent signs in the arguments are expanded first.
 * After the installer exits, if the entry asks for it, all running processes are polled until none
 * created by the installer remains, skipping names in the entry's ignore list. The exit code is
 * then mapped to 0 through the entry's return code list or pass code list, and an exception
 * outside the per-process checks gives -1.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Diagnostics;
using Mellaza.Units;


namespace Mellaza.Managers
{
    class CommandManager
    {
        /// <summary>
        /// The Worker function to monitor processes, launch install program, and get return code.
        /// </summary>
        public static int Worker_InstallSoftware(System.ComponentModel.BackgroundWorker worker, SoftwareEntry entry)
        {
            LogManager.NewLine();
            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("  CommandManager.Worker_InstallSoftware - Start"));

            int retCode = 0;

            try
            {
                string ExePathName = entry.SilentInstallExe;
                string Para = entry.SilentInstallPara;
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("    [IN] ExePathName = {0}", ExePathName));
                LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("    [IN]        Para = {0}",Para));

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = ExePathName;
                string exeDir = "";
                // The working directory is the text before the last backslash, so
                // C:\Setup\setup.exe runs in C:\Setup.
                int pos = ExePathName.LastIndexOf("\\");
                exeDir = ExePathName.Substring(0, pos);
                startInfo.WorkingDirectory = exeDir;

                startInfo.Arguments = Para;
                startInfo.UseShellExecute = false;
                bool FoundREP = false;
                // Each pass takes the first %NAME% pair and replaces every occurrence of it with
                // the variable's value, for example "/log %TEMP%\a.log" becomes "/log
                // C:\Temp\a.log". Passes repeat until no percent sign is left. A variable that is
                // not set yields null, which Replace treats as empty, so its token is removed.
                do
                {
                    FoundREP = false;
                    int findREP = startInfo.Arguments.IndexOf("%");
                    if (findREP != -1)
                    {
                        int findREP2 = startInfo.Arguments.IndexOf("%", findREP + 1);
                        string EnvName = startInfo.Arguments.Substring(findREP, (findREP2 - findREP + 1));
                        string EnvName2 = EnvName.Substring(1, EnvName.Length - 2);
                        string EnvValue = Environment.GetEnvironmentVariable(EnvName2);
                        startInfo.Arguments = startInfo.Arguments.Replace(EnvName, EnvValue);
                        FoundREP = true;
                    }
                } while (FoundREP);

                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;

                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    Execute Command"));
                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("      File Name: {0}", startInfo.FileName));
                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("      Parameter: {0}", startInfo.Arguments));
                if (startInfo.Arguments != Para)
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("      New Parameter: {0}", startInfo.Arguments));
                }

                Process process = new Process();
                process.StartInfo = startInfo;
                process.Start();
                // The installer's ID is read while it is running, so that the child scan below can
                // compare each process's creating process ID against it after the installer has
                // exited.
                int pid = process.Id;
                // Polls every 10 ms until the installer exits, and Refresh discards cached process
                // information between checks.
                while (true)
                {
                    System.Threading.Thread.Sleep(10);
                    if (process.HasExited ) break;
                    process.Refresh();
                }
                // now monitoring the child processes until clean up
                if (entry.MonitorChildProc)
                {
                    // Each round snapshots all processes and stops at the first non-ignored one
                    // whose creator is the installer. Rounds repeat every 100 ms until a round
                    // finds none. Only direct children match, so processes they start are not
                    // waited for once their parent has ended.
                    bool KeepMonitor = false;
                    do
                    {
                        System.Threading.Thread.Sleep(100);
                        Process[] currentProcesses = Process.GetProcesses();
                        KeepMonitor = false;
                        foreach (Process p in currentProcesses)
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(10);
                                if (p == null) continue;
                                // A process that throws here or in the counter reads, for example
                                // one that has just exited, is logged by the catch below and the
                                // scan moves on to the next.
                                if (entry.IgnorePNameList.Contains(p.ProcessName.ToUpper()))
                                {
                                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    Ignore child process - {0}", p.ProcessName));
                                    continue;
                                }
                                Process[] procsByName = Process.GetProcessesByName(p.ProcessName);
                                if (procsByName.Length > 0)
                                {
                                    // Processes sharing a name are the counter instances "name",
                                    // "name#1" and so on; the one whose ID is this process's is read.
                                    string instanceName = p.ProcessName;
                                    // Starting from the bare name, each candidate's ID counter is
                                    // read; on a match the current name is kept, otherwise the
                                    // next "#n" name is tried. The last candidate is taken without
                                    // being read. With three same-name processes, "name" and
                                    // "name#1" are checked and "name#2" is used if neither
                                    // matched.
                                    for (int n = 1; n < procsByName.Length; n++)
                                    {
                                        using (PerformanceCounter idCounter = new PerformanceCounter("Process", "ID Process", instanceName))
                                        {
                                            if ((int)idCounter.RawValue == p.Id) break;
                                        }
                                        instanceName = String.Format("{0}#{1}", p.ProcessName, n);
                                    }
                                    // The "Creating Process Id" counter gives the ID of the
                                    // process that started this instance, and the counter is
                                    // released right after it is read.
                                    PerformanceCounter performanceCounter = new PerformanceCounter("Process", "Creating Process Id", instanceName);
                                    int parentPid = (int)performanceCounter.RawValue;
                                    performanceCounter.Dispose();
                                    foreach (Process sameName in procsByName) sameName.Dispose();
                                    // A match keeps monitoring for another round and ends this
                                    // round's scan early. Every snapshot entry is still disposed
                                    // after the loop.
                                    if (parentPid == pid)
                                    {
                                        KeepMonitor = true;
                                        LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    Child process is running - PID {0}  Name: {1}", p.Id, p.ProcessName));
                                        break;
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                string CommentTag = String.Format("CommandManager.Worker_InstallSoftware");
                                LogManager.LogException(CommentTag, e);
                            }
                        }
                        foreach (Process p in currentProcesses) p.Dispose();
                    } while (KeepMonitor);
                }
                else
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    Skip monitoring child process"));
                }

                LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    ExitCode: {0}", process.ExitCode));
                retCode = process.ExitCode;
                // Each list entry is "code:label". An entry labelled SUCCESS in any case, whose
                // code equals the exit code as decimal text, turns the result into 0; for example
                // "3010:success" maps exit code 3010 to 0. Exit codes not listed, or listed with
                // another label, are returned unchanged. An entry without a colon makes words[1]
                // throw, giving -1.
                if (entry.ReturnCodeList != null)
                {
                    LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    Set ExitCode = 0"));
                    foreach (string Str in entry.ReturnCodeList)
                    {
                        string[] words = Str.Split(':');
                        if (words[1].ToUpper() == "SUCCESS")
                        {
                            if (process.ExitCode.ToString() == words[0])
                            {
                                retCode = 0;
                            }
                        }
                    }
                }
                else if (entry.PassCodeList!=null)
                {
                    // PassCodeList is consulted only when ReturnCodeList is null. An exit code
                    // that the list given does not pass is returned as it is.
                    if (entry.PassCodeList.Contains(process.ExitCode))
                    {
                        LogManager.LogMsg(LogManager.E_LEVEL.DEBUG, String.Format("    Set ExitCode = 0"));
                        retCode = 0;
                    }
                }
                else
                {
                    // With neither list, the raw exit code already stored above is returned.
                    retCode = process.ExitCode;
                }

                process.Dispose();
                process = null;
                startInfo = null;
            }
            catch (Exception e)
            {
                // Any failure outside the per-process checks returns -1. Examples are an installer
                // that cannot start, a path with no backslash, or a lone percent sign in the
                // arguments.
                string CommentTag = String.Format("CommandManager.Run");
                LogManager.LogException(CommentTag, e);
                retCode = -1;
                LogManager.LogMsg(LogManager.E_LEVEL.EXCEPTION, String.Format("Set ExitCode = -1"));
            }

            LogManager.LogMsg(LogManager.E_LEVEL.NORMAL, String.Format("  CommandManager.Worker_InstallSoftware - End"));

            return retCode;
        }
    }
}
