/*
 * Logs a start entry, shows a console countdown of about three minutes, logs an end entry and
 * exits. WriteToLog rereads config.txt from the startup folder on every call, ends the process if
 * that file is missing or does not hold exactly 13 lines, and appends a timestamped line to
 * log.txt only when the config flag allows it or the caller forces it.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace LagTime
{
    class Program
    {
        /// <summary>
        /// A missing or malformed config ends the process with exit code 0 before anything is
        /// logged. Passing true for type prefixes the message with "&gt;--" and false prefixes it
        /// with "&gt;&gt;&gt;".
        /// </summary>
        public static void WriteToLog(bool type, string message, string filename, bool alwaysLog = false)
        {

            var toprint = "";

            if (!System.IO.File.Exists(Path.Combine(Application.StartupPath, "config.txt")))
            {
                MessageBox.Show(Application.StartupPath + "\\config.txt is not found");
                Environment.Exit(0);
            }

            string[] settings = System.IO.File.ReadAllLines(Application.StartupPath +
                                                             "\\config.txt");

            int expectedLines = 13; //this is also total number of settings (for checking)
            // Only the line count is checked here, and only the fifth line is read afterwards.
            if (settings.Length != expectedLines)
            {
                MessageBox.Show("Invalid data : " + Application.StartupPath + "\\config.txt data. Expected to have " +
                                expectedLines + " lines of settings. Please double check.");
                Environment.Exit(0);
            }
            //splits
            //                                   v         this is the index position
            string[] logFileLine = settings[4].Split('\t');
            // The fifth line must contain at least one tab, since field 1 is taken as the logging
            // flag with quotes stripped. For example, the line name, tab, "TRUE" yields TRUE, and
            // "2" also enables logging.
            string toLog = logFileLine[1].Replace("\"", "");

            //config data
            string logFile = Path.Combine(Application.StartupPath, "log.txt");
            // The "fffff" format gives five fractional digits of seconds.
            string timestamp = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");
            if (type == true)
            {
                toprint = ">--";
            }
            else
            {
                toprint = ">>>";
            }

            //only make entry if true (toLog)

            if (toLog.ToUpper() == "TRUE" || toLog.ToUpper() == "2" || alwaysLog == true)
            {
                //start of log
                if (!System.IO.File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                {
                    try
                    {
                        // Closing releases the handle that Create returns, so the append below can
                        // open the file.
                        System.IO.File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();
                    }
                    catch (System.IO.IOException e)
                    {
                        // A failed create is only reported, and the append loop still runs
                        // afterwards.
                        MessageBox.Show("Creating log.txt Failed." + e);
                    }
                }
                //end of log

                //---start multiple file open for writing data
                bool stop = false;
                var try_cnt = 0;
                string writeThis = timestamp + " MAIN V066       " + toprint + message;
                // Retries a failed append up to 10 times, 10 ms apart, so a file that stays
                // locked or unwritable does not hang the program.
                do
                {
                    try
                    {
                        // The entry records how many earlier attempts failed, so success on the
                        // third attempt writes "(no. of tries:2)".
                        System.IO.File.AppendAllText(logFile, "\r\n" + writeThis + " (no. of tries:" + try_cnt + ")");
                        stop = true;
                    }
                    catch
                    {
                        if (try_cnt < 10)
                        {
                            try_cnt++;
                            Thread.Sleep(10);
                        }
                        else
                        {
                            stop = true;
                        }
                    }
                } while (stop == false);
                //---end multiple file open for writing data
            }
        }

        static void Main(string[] args)
        {
            WriteToLog(true, "L.exe has started", "", false);

            // The loop counts from 180 down to 0 inclusive, which is 181 ticks of one second each.
            var t = 180;
            for (int i = t; i >= 0; i--)
            {
                // Each tick rewrites row 2 in place, and the trailing space clears the leftover
                // digit when the count drops from 100 to 99.
                Console.SetCursorPosition(0, 2);
                Console.Write("Seconds remaining before exit: {0} ", i);
                Thread.Sleep(1000);
            }
            WriteToLog(true, "L.exe has ended", "", false);
            Environment.Exit(0);
        }
    }
}
