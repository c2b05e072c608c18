using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// The programs' message boxes share one display, and OK is pressed there by key: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Webapp.Tests
{
    /// <summary>
    /// A temporary copy of the output folder (bin/ at the root), in which the programs run under
    /// Mono with MONO_IOMAP=all, from that folder, as the README starts them.
    /// </summary>
    public sealed class Programs : IDisposable
    {
        public readonly string Folder;

        public Programs()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(System.IO.Path.Combine(root, "Webapp.sln")))
            {
                root = System.IO.Path.GetDirectoryName(root.TrimEnd('/'));
            }
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "webapp-" + Guid.NewGuid().ToString("N"));
            Copy(System.IO.Path.Combine(root, "bin"), Folder);
            File.Delete(Path("log.txt"));
            File.Delete(Path("printed.txt"));
            foreach (string vpd in Directory.GetFiles(Path("Sumex", "XmlManagers", "generalInvoiceRequestManager"), "*.vpd"))
            {
                File.Delete(vpd);
            }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, System.IO.Path.Combine(to, System.IO.Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from).Where(d => System.IO.Path.GetFileName(d) != "LAN" && System.IO.Path.GetFileName(d) != "Downloads"))
            {
                Copy(dir, System.IO.Path.Combine(to, System.IO.Path.GetFileName(dir)));
            }
            Directory.CreateDirectory(System.IO.Path.Combine(to, "LAN"));
            Directory.CreateDirectory(System.IO.Path.Combine(to, "Downloads"));
        }

        /// <summary>A path below the copy, written with forward slashes.</summary>
        public string Path(params string[] parts)
        {
            return System.IO.Path.Combine(new[] { Folder }.Concat(parts).ToArray());
        }

        /// <summary>What the last started program wrote to its console.</summary>
        public readonly StringBuilder Output = new StringBuilder();

        public string Log
        {
            get { return File.Exists(Path("log.txt")) ? File.ReadAllText(Path("log.txt")) : ""; }
        }

        /// <summary>The 13 settings of config.txt as the main program hands them to its helpers.</summary>
        public string Settings
        {
            get { return string.Join(",", File.ReadAllLines(Path("config.txt")).Select(line => line.Split('\t')[1].Replace("\"", ""))); }
        }

        /// <summary>Replaces the value of one line of config.txt.</summary>
        public void SetConfig(string label, string value)
        {
            SetConfigLine(label, label + "\t\"" + value + "\"");
        }

        /// <summary>Replaces the line of config.txt that holds the label.</summary>
        public void SetConfigLine(string label, string newLine)
        {
            string[] lines = File.ReadAllLines(Path("config.txt"));
            int index = Array.FindIndex(lines, line => line.StartsWith(label + "\t"));
            lines[index] = newLine;
            File.WriteAllLines(Path("config.txt"), lines);
        }

        public bool OutputContains(string text)
        {
            lock (Output)
            {
                return Output.ToString().Contains(text);
            }
        }

        /// <summary>Runs a command of this machine (chmod, kill) to its end and gives its exit code.</summary>
        public static int Shell(string command, string args)
        {
            using (Process process = Process.Start(new ProcessStartInfo(command, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public Process Start(string program, params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path(program) + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(start);
            foreach (StreamReader stream in new[] { process.StandardOutput, process.StandardError })
            {
                new Thread(() =>
                {
                    int c;
                    while ((c = stream.Read()) >= 0)
                    {
                        lock (Output)
                        {
                            Output.Append((char)c);
                        }
                    }
                }) { IsBackground = true }.Start();
            }
            return process;
        }

        /// <summary>Starts a helper as UnzipWebappFile starts it, on TestExtract___Temp&lt;n&gt;.</summary>
        public Process StartHelper(string program, string n)
        {
            return Start(program, "TestExtract___Temp", n, Settings, "True");
        }

        /// <summary>Runs a program to its end, pressing OK on each message box it shows.</summary>
        public void Run(string program, params string[] args)
        {
            Process process = Start(program, args);
            Assert.True(WaitForExit(process, 60), program + " did not end");
        }

        public static bool WaitForExit(Process process, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!process.WaitForExit(700))
            {
                if (DateTime.Now > end)
                {
                    End(process);
                    return false;
                }
                PressOk();
            }
            return true;
        }

        /// <summary>Presses Return on the display, which closes a shown message box.</summary>
        public static void PressOk()
        {
            Shell("xdotool", "key Return");
        }

        public static void End(Process process)
        {
            try
            {
                process.Kill();
                process.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>Waits until the condition holds, at most the given seconds.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }

        /// <summary>Writes a zip file holding the given entries (name, text).</summary>
        public static void Zip(string file, params string[] entries)
        {
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(entries[i]).Open(), new UTF8Encoding(false)))
                    {
                        writer.Write(entries[i + 1]);
                    }
                }
            }
        }

        /// <summary>A GDTProcessing.bat in &lt;LAN&gt;\GDT that notes each file it is run for in ran.txt.</summary>
        public void AddGdtScript()
        {
            Directory.CreateDirectory(Path("LAN", "GDT"));
            File.WriteAllText(Path("LAN", "GDT", "GDTProcessing.bat"), "#!/bin/sh\necho \"$1\" >> \"$(dirname \"$0\")/ran.txt\"\n");
            Shell("chmod", "+x " + Path("LAN", "GDT", "GDTProcessing.bat"));
        }

        public void Dispose()
        {
            Shell("pkill", "-f " + Folder);
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
