using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace ExternalLaboratory
{
    class Program
    {
        /// <summary>
        /// To Delete Directory.
        /// </summary>
        [STAThread]
        public static void permanentDeleteOrRecycleBin(bool isDirectory, string file, ConfigSettings config)
        {
            // The delete method is chosen by whether the config file exists beside the executable,
            // not by its contents.
            string fileName = Path.Combine(Application.StartupPath, config.configFilename);

            if (File.Exists(fileName))
            {
                // When logging is on, deletions go to the Recycle Bin so they can be undone.
                // Otherwise items are removed permanently.
                if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings.ToUpper() == "2")
                {
                    if (isDirectory)
                        FileSystem.DeleteDirectory(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    else
                        FileSystem.DeleteFile(file, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                }
                else
                {
                    if (isDirectory)
                        Directory.Delete(file, true); // recursive
                    else
                        File.Delete(file);
                }
            }
            else
            {
                // Without a config file, deletion is always permanent.
                if (isDirectory)
                    Directory.Delete(file, true); // recursive
                else
                    File.Delete(file);
            }
        }
        /// <summary>
        /// Returns the text for a two-letter upper-case code: EN, DE, FR, IT or RU. Any other code
        /// throws KeyNotFoundException.
        /// </summary>
        public static string TranslatedString(string Language, string EN, string DE, string FR, string IT, string RU)
        {
            IDictionary<string, string> StringTable = new Dictionary<string, string>();

            StringTable["DE"] = DE;
            StringTable["FR"] = FR;
            StringTable["IT"] = IT;
            StringTable["EN"] = EN;
            StringTable["RU"] = RU;
            return StringTable[Language];
        }

        #region LOG
        /// <summary>
        /// Log Writter
        /// FileStreams are not thread safe. Therefore we used a retry method!
        /// </summary>
        private static void WriteToLog(bool type, string message, string filename, ConfigSettings config)
        {
            string logMessage = "";
            string errorFilePath = Path.Combine(Application.StartupPath, "log.txt");
            string currentTime = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");

            // This type is to determine if it is a chunk of a string
            //or an entire string to be saved!
            if (type == true)
                logMessage = ">--";
            else
                logMessage = ">>>";


            // Empty file names become five spaces so the column width stays the same. The value is
            // not written to the log.
            if (filename == "")
                filename = "     ";

            // We check if there is a setting for logfile this just means that we 
            // only want to log the error so that we can easily find it!
            if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings == "2")
            {
                //We create the log file here if it doesn't exist!
                if (!File.Exists(Path.Combine(Application.StartupPath, "log.txt")))
                    File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();

                bool retryOnError = false;
                int RetryCounter = 0;
                // For example: "05-03-2024 14:07:09.12345 LABOR V003.2nd       >--START OPEN
                // FOLDER", followed by " no. of tries:0".
                string writeThis = currentTime + " LABOR V003.2nd       " + logMessage + message;
                do
                {
                    try
                    {
                        // Retries while the append fails, for example while another process has
                        // the log open.
                        File.AppendAllText(errorFilePath, "\r\n" + writeThis + " no. of tries:" + RetryCounter);

                        retryOnError = true;
                    }
                    catch
                    {
                        // Gives up after 10 tries, 10 ms apart, so a log file that stays locked or
                        // unwritable does not hang the program.
                        if (RetryCounter < 10)
                        {
                            RetryCounter++;
                            System.Threading.Thread.Sleep(10);
                        }
                        else
                            retryOnError = true;
                    }
                } while (!retryOnError);
            }
        }
        #endregion LOG
        static void Main(string[] args)
        {
            // Needs at least four arguments. args[2] is the settings string, and args[3] must
            // parse as a bool or Convert throws.
            string extractFolderPrefix = args[0];
            string extractedDirName = args[1];
            // The source folder is the startup folder plus "TestExtract___Temp" plus the name
            // passed in args[1].
            string directoryOrigin = Application.StartupPath + @"\TestExtract___Temp" + extractedDirName;
            string configData = args[2];
            bool respectConfigSettings = Convert.ToBoolean(args[3]);

            ConfigSettings config = new ConfigSettings(configData);

            string gdt_path = Path.Combine(config.LANServerSettings + @"\GDT");
            // Files are listed before the target folder is checked. A missing source folder throws
            // DirectoryNotFoundException here.
            string[] gdts = Directory.GetFiles(directoryOrigin, "*.GDT");

            
                WriteToLog(true, "START OPEN FOLDER", "", config);
                WriteToLog(true, "Reading All Lines in Config", "", config);

                if (!Directory.Exists(gdt_path))
                {
                    WriteToLog(true, "We are creating GDT folder " + gdt_path, "", config);
                    try
                    {
                        Directory.CreateDirectory(gdt_path);
                    }
                    catch
                    {
                        // A failed create is only logged. Each move below then fails and shows its
                        // own message box.
                        WriteToLog(false, "Error: creating GDT folder ","", config);
                    }
                }

                foreach (var gdt in gdts)
                {
                    string gdt_filename = gdt_path + "\\" + Path.GetFileName(gdt);
                    string gdt_bat= Path.Combine(gdt_path, "GDTProcessing.bat");
                    try
                    {
                        // File.Move throws if a file with the same name is already there, so an
                        // older file of that name, whose script has run, is replaced by the new one.
                        if (File.Exists(gdt_filename))
                            File.Delete(gdt_filename);
                        File.Move(gdt, gdt_filename);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error: Moving GDT file " + ex.ToString());
                    }

                    if (File.Exists(gdt_bat))
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = gdt_bat;
                        p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                        // The path is quoted so that spaces in the share path reach the batch
                        // script as a single argument.
                        p.StartInfo.Arguments = "\"" + gdt_filename + "\"";
                        p.StartInfo.CreateNoWindow = true;
                        // The process is not awaited, so scripts for several files may run at the
                        // same time. Dispose releases only this program's handle to it.
                        p.Start();
                        p.Dispose();
                    }
                    else
                    {
                        MessageBox.Show("The "+ gdt_bat+" is not found.");
                    }
                }
            }
    }
}
