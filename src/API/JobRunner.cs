using System;
using System.Diagnostics;
using System.IO;
using static MelneZo.NativeMethods;
using static MelneZo.TaskbarNotify.RunnerState;

namespace MelneZo.API
{
    /// <summary>
    /// Runs one job at a time: a command line through the system's shell, in a folder of its own under
    /// jobs/, its output going into the log line by line. What is sent while it runs is its input.
    /// </summary>
    class JobRunner
    {
        readonly MemoryLog _log;
        readonly RunnerSettings _settings;
        readonly object _sync = new object();
        Process _process;

        /// <summary>Raised from the job's threads with the state that the tray icon shows.</summary>
        public event Action<TaskbarNotify.RunnerState> StateChanged = state => { };

        public string ID { get; private set; } = "";
        public string Folder { get; private set; }
        public bool IsBusy => _process != null;

        public JobRunner(MemoryLog log, RunnerSettings settings)
        {
            _log = log;
            _settings = settings;
        }

        public void Send(string text)
        {
            lock (_sync)
            {
                if (_process != null)
                {
                    Debug("Input: " + text);
                    _process.StandardInput.WriteLine(text);
                    return;
                }
                if (string.IsNullOrEmpty(text)) return;

                ID = Guid.NewGuid().ToString();
                Folder = Path.GetFullPath(Path.Combine("jobs", ID));
                Directory.CreateDirectory(Folder);
                Debug($"Job {ID} in {Folder}");

                // Off Windows the shell leads a process group of its own, so that Kill ends its children too.
                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo = new ProcessStartInfo(IsWindows ? "cmd.exe" : "setsid",
                        IsWindows ? "/c " + text : "/bin/sh -c \"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")
                    {
                        WorkingDirectory = Folder,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    }
                };
                DataReceivedEventHandler toLog = (s, e) => { if (e.Data != null) _log.AddLine(e.Data); };
                process.OutputDataReceived += toLog;
                process.ErrorDataReceived += toLog;
                process.Exited += (s, e) => Finished(process);
                try
                {
                    _process = process;
                    process.Start();
                }
                catch (Exception ex)
                {
                    _process = null;
                    _log.AddLine($"Job {ID} could not start: {ex.Message}");
                    StateChanged(Error);
                    return;
                }
                _log.AddLine($"Job {ID} started: {text}");
                StateChanged(Busy);
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
        }

        void Finished(Process process)
        {
            lock (_sync)
            {
                // Once Send has begun reading, waits for the output to reach the log before the end line.
                process.WaitForExit();
                _process = null;
                _log.AddLine($"Job {ID} finished with exit code {process.ExitCode}");
            }
            StateChanged(process.ExitCode == 0 ? LastJubSuccess : LastJubFailure);
        }

        public void Kill()
        {
            var process = _process;
            if (process == null) return;
            Process.Start(new ProcessStartInfo(IsWindows ? "taskkill" : "kill",
                IsWindows ? $"/F /T /PID {process.Id}" : $"-KILL -- -{process.Id}") { UseShellExecute = false, CreateNoWindow = true });
        }

        /// <summary>Hands the job's folder to the system's file browser.</summary>
        public void OpenFolder()
        {
            if (Folder != null)
                Process.Start(new ProcessStartInfo(IsWindows ? "explorer.exe" : "xdg-open", $"\"{Folder}\"") { UseShellExecute = false });
        }

        void Debug(string line)
        {
            if (_settings.DebugInActivity) _log.AddLine("[debug] " + line);
        }
    }
}
