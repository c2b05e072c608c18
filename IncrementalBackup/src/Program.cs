/*
 * Reads a comma-separated settings string from the command line and mirrors a local extract
 * folder, named from a fixed prefix plus a number argument, onto a server share. Main runs three
 * steps in a fixed order, all on the same extract folder. First, distributeExtrasFolder copies the
 * extras files into each patient folder's "_" subfolder. Next, ReformatFolderStructure renames
 * server folders that share a patient's leading id. Last, getPatientFolders copies Calendar,
 * Accounting and patient folders to the share, then applies the deletions listed in the
 * deletedRecords file. Every step writes through WriteToLog, and every deletion goes through
 * permanentDeleteOrRecycleBin, both gated by LogFileSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace IncrementalBackup
{
    /// <summary>
    /// Holds the positional fields of the comma-separated string passed as args[2]; each field's
    /// meaning comes only from its index, so the order of values in that string must match the
    /// constructor.
    /// </summary>
    public class ConfigSettings
    {
        public string configFilename = "config.txt";
        /// <summary>
        /// Keeps the raw split array after construction, with every field in its original order.
        /// </summary>
        public string[] configSettings;
        /// <summary>
        /// Root folder on the server share; every server path below is built by appending a
        /// backslash and a name to it, as in "&lt;root&gt;\Calendar".
        /// </summary>
        public string LANServerSettings;
        public string LabelPrinterSettings;
        public string OrangePaperBinSettings;
        public string DownloadPathSettings;
        /// <summary>
        /// Used twice with different rules. WriteToLog logs when the upper-cased value is "TRUE" or
        /// "2". permanentDeleteOrRecycleBin uses the recycle bin only for the exact values "TRUE",
        /// "1" or "2".
        /// </summary>
        public string LogFileSettings;
        public int DelayInMillisecondsSettings;
        public string WEB_APP_NAMESettings;

        public string SUMEX_DirSettings;
        public string LanguageSettings;

        public string DownloadLinkSettings;

        /// <summary>
        /// Milliseconds slept at the start of distributeExtrasFolder and ReformatFolderStructure;
        /// Thread.Sleep waits forever on -1 and throws on any other negative value.
        /// </summary>
        public int SpecialDelaySettings;
        public double EsrPrint_Shift_Down_mmSettings;
        public double EsrPrint_Shift_Right_mmSettings;


        public ConfigSettings(string configData)
        {
            this.configSettings = configData.Split(',');
            this.LANServerSettings = configSettings[0];
            this.LabelPrinterSettings = configSettings[1];
            this.OrangePaperBinSettings = configSettings[2];
            this.DownloadPathSettings = configSettings[3];
            this.LogFileSettings = configSettings[4];
            this.DelayInMillisecondsSettings = Convert.ToInt32(configSettings[5]);
            this.WEB_APP_NAMESettings = configSettings[6];
            this.SUMEX_DirSettings = configSettings[7];
            this.LanguageSettings=configSettings[8];

            this.DownloadLinkSettings=configSettings[9];
            
            this.SpecialDelaySettings = Convert.ToInt32(configSettings[10]);
            this.EsrPrint_Shift_Down_mmSettings= Convert.ToDouble(configSettings[11]);
            this.EsrPrint_Shift_Right_mmSettings= Convert.ToDouble(configSettings[12]);

        }

        
    }

    class Program
    {
        /// <summary>
        /// Deletes a file or, when isDirectory is set, a whole folder tree, choosing between the
        /// recycle bin and permanent removal. Callers catch only IOException, so any other
        /// exception type thrown here, such as UnauthorizedAccessException, reaches the
        /// unhandled-exception handler set in Main.
        /// </summary>
        public static void permanentDeleteOrRecycleBin(Boolean isDirectory, String file, ConfigSettings config) 
        {
            // Only the presence of config.txt beside the executable is tested; its contents are
            // not read, and the settings come from the config object.
            if ((File.Exists(Path.Combine(Application.StartupPath, @"config.txt"))))
            {
                // This comparison is case-sensitive, unlike the one in WriteToLog, so "true" in
                // lower case leads to a permanent delete.
                if (config.LogFileSettings == "TRUE" || config.LogFileSettings == "1" || config.LogFileSettings == "2")
                {
                    if (isDirectory)
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(file, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                    else
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(file, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
                else 
                {
                    // The true argument makes Directory.Delete remove all contents; without it a
                    // non-empty folder throws IOException.
                    if (isDirectory)
                       Directory.Delete(file, true);
                    else
                       File.Delete(file);
                }
                
            }
            else
            {
                if (isDirectory)
                   Directory.Delete(file, true);
                else
                   File.Delete(file);
            }

        }


        /// <summary>
        /// Picks one of five texts by language code. The code must be exactly "EN", "DE", "FR",
        /// "IT" or "RU"; any other value, including lower case, makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static String TranslatedString(String Language, string EN, string DE, string FR, string IT, string RU)
        {
            IDictionary<string, string> Translated = new Dictionary<string, string>();
            Translated["EN"] = EN;
            Translated["DE"] = DE;
            Translated["FR"] = FR;
            Translated["IT"] = IT;
            Translated["RU"] = RU;

            return Translated[Language];
        }

        /// <summary>
        /// Appends one timestamped line to log.txt beside the executable, but only when logging is
        /// switched on. Type true marks a normal entry with "&gt;--", and false marks an error with
        /// "&gt;&gt;&gt;", as the callers pass false for failures.
        /// </summary>
        private static void WriteToLog(Boolean type, String message, String filename, ConfigSettings config)
        {
            String typeS = "";
            String path = Path.Combine(Application.StartupPath, @"log.txt");
            // Five fractional-second digits keep entries written within the same millisecond apart
            // in the log.
            String dt = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");
            if (type) typeS = ">--"; else typeS = ">>>";
            if (config.LogFileSettings.ToUpper() == "TRUE" || config.LogFileSettings.ToUpper() == "2")
            {



                // The file is created up front so the append below writes into an existing file.
                if (!(File.Exists(Path.Combine(Application.StartupPath, @"log.txt"))))
                {
                    try
                    {
                        File.Create(Path.Combine(Application.StartupPath, @"log.txt")).Close();


                    }
                    catch (IOException ioe)
                    {
                        // Logged only when another program has created log.txt meanwhile;
                        // otherwise the call would come back here without end.
                        if (File.Exists(Path.Combine(Application.StartupPath, @"log.txt")))
                            WriteToLog(false, "Creating log.txt Failed. " + ioe, "", config);
                    }

                }

                Boolean written = false;
                int tries = 0;
                // A line looks like "<timestamp> INCR V024       >--<message> no. of tries:0".
                String content = dt + " INCR V024       " + typeS + message;
                // The loop retries a failed append up to 10 times, 10 ms apart, so a locked or
                // unwritable log file does not block the caller. The try count is only written
                // into the line that finally succeeds.
                do
                {
                    try
                    {
                        System.IO.File.AppendAllText(path, "\r\n" + content + " no. of tries:" + tries);
                        written = true;
                    }
                    catch
                    {
                        // The first attempt plus ten retries makes eleven attempts. When the
                        // eleventh fails, tries is already 10, so written is set without writing
                        // and the line is dropped without notice.
                        if (tries < 10)
                        {
                            tries++;
                            System.Threading.Thread.Sleep(10);
                        }
                        else written = true;
                    }

                } while (written == false);

            }

        }


        
        /// <summary>
        /// Copies the local extract to the server share, then applies the deletions listed in the
        /// deletedRecords file. Each top-level local folder is handled by its name. Calendar and
        /// Accounting get their top-level files copied, and a name with exactly four
        /// underscore-separated parts gets its whole tree copied. Any other name is skipped.
        /// </summary>
        private static void getPatientFolders(String secondRandomNumber, ConfigSettings config)
        {
            WriteToLog(true, "getPatientFolders() ", "", config);

            List<String[]> sendResults = new List<String[]>();
            WriteToLog(true, "LAN_SERVER_PATH: " + config.LANServerSettings, "", config);
            

           
            // ReformatFolderStructure and distributeExtrasFolder build this same name, so all
            // three methods work on the same local folder.
            String local_client_extract = "TestExtract___Temp" + secondRandomNumber;
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Application.StartupPath + "\\" + local_client_extract);

            
            // A missing extract folder throws DirectoryNotFoundException here, outside any try, so
            // it reaches the unhandled-exception handler.
            System.IO.DirectoryInfo[] lDirs = di.GetDirectories();

            foreach (System.IO.DirectoryInfo dir in lDirs)
            {
                // Source path of this folder; the Replace calls below swap this prefix for the
                // server folder to map each file to its target.
                String folderPath = Application.StartupPath + "\\" +  local_client_extract + "\\" + dir.Name;

                String destinationFolder = config.LANServerSettings + @"\" + dir.Name;


                String calendarFolder = config.LANServerSettings + @"\Calendar";
                String accountingFolder = config.LANServerSettings + @"\Accounting";
                WriteToLog(true, "LAN_CLIENT_EXTRACTED: " + folderPath, "", config);
                WriteToLog(true, "Directory: " + dir, "", config);

                // For example, "7_x_y_z" splits into four parts and counts as a patient folder,
                // while "7_x_y" or "7_x_y_z_w" do not.
                String[] nameParts = dir.Name.Split('_');

                if (dir.Name == "Calendar")
                {

                    Boolean c = System.IO.Directory.Exists(calendarFolder);
                    if (c == true)
                        WriteToLog(true, "Calendar DIR is existing", "", config);
                    else
                    {
                        WriteToLog(true, "Calendar DIR is NOT existing. Trying to create the Calendar DIR...", "", config);
                        try
                        {
                            // A failure here is only logged; the copy loop below then runs against
                            // the missing folder and its File.Copy calls throw outside this try.
                            System.IO.Directory.CreateDirectory(calendarFolder);
                            WriteToLog(true, "Calendar DIR created successfully.", "", config);
                        }
                        catch (IOException ioe)
                        {
                            WriteToLog(false, "ERROR: Creating Directory: Calendar " + ioe, "", config);
                        }
                    }

                    // Only files directly inside the local Calendar folder are copied; its
                    // subfolders are not searched.
                    foreach (string newPath in Directory.GetFiles(folderPath))
                    {

                        WriteToLog(true, "Calendar File:" + newPath, "", config);
                        WriteToLog(true, "Calendar DIR:" + calendarFolder, "", config);
                        // Overwrite is true, so a newer local file replaces the server copy of the
                        // same name. For example, "<extract>\Calendar\a.html" becomes
                        // "<root>\Calendar\a.html".
                        System.IO.File.Copy(newPath, newPath.Replace(folderPath, calendarFolder), true);

                    }

                    Application.Exit();

                }
                else if (dir.Name == "Accounting")
                {
                    Boolean c = System.IO.Directory.Exists(accountingFolder);
                    if (c == true)
                        WriteToLog(true, "Accounting DIR is existing", "", config);
                    else
                    {
                        WriteToLog(true, "Accounting DIR is NOT existing. Trying to create the Calendar DIR...", "", config);
                        try
                        {
                            System.IO.Directory.CreateDirectory(accountingFolder);
                            WriteToLog(true, "Accounting DIR created successfully.", "", config);
                        }
                        catch (IOException ioe)
                        {
                            WriteToLog(false, "ERROR: Creating Directory: Accounting " + ioe, "", config);
                        }
                    }

                    foreach (string newPath in Directory.GetFiles(folderPath))
                    {

                        WriteToLog(true, "Accounting File:" + newPath, "", config);
                        WriteToLog(true, "Accounting DIR:" + accountingFolder, "", config);
                        // Same prefix swap as for Calendar: only top-level files, and existing
                        // server files are overwritten.
                        System.IO.File.Copy(newPath, newPath.Replace(folderPath, accountingFolder), true);

                    }

                    Application.Exit();

                } else if (nameParts.Count() == 4) // this is a valid patient folder
                {

                    WriteToLog(true, "folder is  in correct format: " + dir.Name, "", config);

                    try
                    {

                        // The patient folder and each of its subfolders are created on the share, so
                        // that every file below has a folder to be copied into.
                        Directory.CreateDirectory(destinationFolder);
                        foreach (string dirPath in Directory.GetDirectories(folderPath, "*.*", SearchOption.AllDirectories))
                        {
                            // *** CREATE NECESSARY FOLDERS INSIDE PATIENT FOLDER *** 
                            Directory.CreateDirectory(dirPath.Replace(folderPath, destinationFolder));

                        }

                        


                        // copy all files
                        foreach (string newPath in Directory.GetFiles(folderPath, "*.*", SearchOption.AllDirectories))
                        {

                            // One try covers this whole patient folder, so the first IOException
                            // stops the remaining files of this patient, logs the error, and moves
                            // on to the next folder.
                            System.IO.File.Copy(newPath, newPath.Replace(folderPath, destinationFolder), true);

                        }

                    }
                    catch (IOException ioe)
                    {
                        WriteToLog(false, "ERROR: Creating Directory: " + dir.Name + " " + ioe, "", config);
                    }

                }


            }


            //Delete files procedure
            String deletedRecordsFile = Application.StartupPath + "\\" + local_client_extract + "\\deletedRecords." + config.WEB_APP_NAMESettings;
            // The file name ends in the web application name from field 6 of the config, such as
            // "deletedRecords.<name>".
            Boolean deletedRecordCSVIsExisting = File.Exists(deletedRecordsFile);
            if (deletedRecordCSVIsExisting)
            {
                WriteToLog(true, "deletedRecordCSVIsExisting:" + deletedRecordCSVIsExisting, "", config);
                String csvPath = Application.StartupPath + "\\" + local_client_extract + "\\deletedRecords." + config.WEB_APP_NAMESettings;
                // Each line starts with a record letter, and its underscore-separated parts select
                // what to delete on the server.
                string[] lines = System.IO.File.ReadAllLines(csvPath);
                foreach (string line in lines)
                {
                    WriteToLog(true, "deletedRecord:" + line, "", config);
                    // An empty line throws IndexOutOfRangeException here, outside any try, and
                    // ends the run through the unhandled-exception handler.
                    char firstChar = line[0];
                    switch (firstChar)
                    {
                        //delete patient folder_
                        case 'P':
                            // Replace removes every "P_", not just the leading one. For "P_42" the
                            // pattern becomes "42_*", which matches server folders such as
                            // "42_a_b_c" but not "420_a_b_c".
                            String patientFolderToBeDeleted = line.Replace("P_", "");
                            var patientFolderDir = Directory.GetDirectories(config.LANServerSettings, patientFolderToBeDeleted + "_*", SearchOption.TopDirectoryOnly);
                            foreach (string pfolder in patientFolderDir)
                            {
                                try
                                {
                                    permanentDeleteOrRecycleBin(true, pfolder, config);
                                    WriteToLog(true, "done deleting the patient folder:" + pfolder, "", config);
                                }
                                catch (IOException ioe)
                                {
                                    WriteToLog(false, "error deleting patient folder:" + ioe, "", config);
                                }
                            }

                            break;
                        //delete file within _ folder
                        case 'T':
                            // The line needs at least three parts, or indexing throws. For
                            // "T_42_x.y", the id is "42", the treatment part is "x.y" and the
                            // extract below is "x".
                            String[] receivedInforTreatment = line.Split(new[] { '_' });
                            String tIdOfPatient = receivedInforTreatment[1];
                            String treatmentDateOfPatient = receivedInforTreatment[2];
                            String[] treatmentDateOfPatientExtract = treatmentDateOfPatient.Split(new[] { '.' });
                            var patientFolder = Directory.GetDirectories(config.LANServerSettings, "" + tIdOfPatient + "_*", SearchOption.TopDirectoryOnly);
                            foreach (string pfolder in patientFolder)
                            {
                                // The treatment file is looked for only in the "_" folder directly
                                // under each patient folder.
                                String treatmentFile = pfolder + "\\_\\T_" + tIdOfPatient + "_" + treatmentDateOfPatient;

                                if (File.Exists(treatmentFile))
                                {
                                    try
                                    {
                                        permanentDeleteOrRecycleBin(false, treatmentFile, config);
                                        WriteToLog(true, "done deleting the patient treatment:" + treatmentFile, "", config);
                                    }
                                    catch (IOException ioe)
                                    {
                                        WriteToLog(false, "error deleting patient treatment:" + treatmentFile + ioe, "", config);
                                    }
                                }

                                // Every folder named "_" at any depth under the patient folder is
                                // searched for consultation files tied to this treatment.
                                var underscoreDir = Directory.GetDirectories(pfolder, "_", SearchOption.AllDirectories);
                                foreach (string underscoreFolder in underscoreDir)
                                {
                                    WriteToLog(true, "inside the _ folder" + underscoreFolder, "", config);
                                    // Using the example "T_42_x.y", the pattern "C_42_*_x_*"
                                    // matches consultation files whose fourth part equals the
                                    // treatment part before its first dot.
                                    var consultationFile = Directory.GetFiles(underscoreFolder, "C_" + tIdOfPatient + "_*_" + treatmentDateOfPatientExtract[0] + "_*");
                                    WriteToLog(true, "consultation to be deleted:" + "C_" + tIdOfPatient + "_*_" + treatmentDateOfPatientExtract[0] + "_*", "", config);
                                    foreach (string fileToDelete in consultationFile)
                                    {

                                        try
                                        {
                                            permanentDeleteOrRecycleBin(false, fileToDelete, config);
                                            WriteToLog(true, "done deleting the patient consultation:" + fileToDelete, "", config);
                                        }
                                        catch (IOException ioe)
                                        {
                                            WriteToLog(false, "error deleting patient consultation:" + fileToDelete + ioe, "", config);
                                        }
                                    }
                                }


                            }


                            break;
                        //delete file within the patient folder, the file can be in any folder within the patient folder
                        case 'C':
                            // The line needs at least four parts; part 2 is not used. For
                            // "C_42_k_9", files matching "C_42_*_9" are deleted.
                            String[] receivedInforConsultation = line.Split(new[] { '_' });
                            String cIdOfPatient = receivedInforConsultation[1];

                            String consultationIdOfPatient = receivedInforConsultation[3];
                            // Unlike case P, this search goes through all levels of the share, so
                            // nested folders whose names start with the id are visited too.
                            var cpatientFolder = Directory.GetDirectories(config.LANServerSettings, cIdOfPatient + "_*", SearchOption.AllDirectories);
                            foreach (string pfolder in cpatientFolder)
                            {
                                WriteToLog(true, "getting inside the patient folder" + pfolder, "", config);
                                var underscoreDir = Directory.GetDirectories(pfolder, "_", SearchOption.AllDirectories);
                                foreach (string underscoreFolder in underscoreDir)
                                {
                                    WriteToLog(true, "inside the _ folder" + underscoreFolder, "", config);
                                    var consultationFiles = Directory.GetFiles(underscoreFolder, "C_" + cIdOfPatient + "_*_" + consultationIdOfPatient);
                                    WriteToLog(true, "consultation to be deleted:" + "C_" + cIdOfPatient + "_*_" + consultationIdOfPatient, "", config);
                                    foreach (string fileToDelete in consultationFiles)
                                    {
                                        try
                                        {
                                            permanentDeleteOrRecycleBin(false, fileToDelete, config);
                                            WriteToLog(true, "done deleting the patient consultation:" + fileToDelete, "", config);
                                        }
                                        catch (IOException ioe)
                                        {
                                            WriteToLog(false, "error deleting patient consultation:" + fileToDelete + ioe, "", config);
                                        }
                                    }
                                }
                            }


                            break;
                        //delete file within the calendar folder
                        case 'A':
                            String calendarFolderLocation = config.LANServerSettings + @"\Calendar";
                            String calendarFileLocation = line.Replace("A_", "");
                            WriteToLog(true, "getting inside the Calendar folder" + calendarFolderLocation, "", config);

                            // The rest of the line is used as a search pattern, so wildcards in it
                            // match several files. A missing Calendar folder throws
                            // DirectoryNotFoundException, outside any try.
                            var calendarFileFound = Directory.GetFiles(calendarFolderLocation, calendarFileLocation);
                            foreach (string fileToDelete in calendarFileFound)
                            {

                                try
                                {
                                    permanentDeleteOrRecycleBin(false, fileToDelete, config);
                                    WriteToLog(true, "done deleting the calendar date html:" + fileToDelete, "", config);
                                }
                                catch (IOException ioe)
                                {
                                    WriteToLog(false, "error deleting the calendar date html:" + fileToDelete + ioe, "", config);
                                }
                            }




                            break;
                        //do not delete files within 'B' folder, those will copied on on top of the existing files
                        case 'B':
                        // Case B falls through to the default branch, which only logs the letter
                        // and deletes nothing.
                        default:
                            WriteToLog(false, "out of bounce for the file to be deleted. expected is P,T,C,A we got: " + firstChar, "", config);
                            break;

                    }

                }
            }

        }

        /// <summary>
        /// Renames server folders so they carry the current four-part name of each local patient
        /// folder. Calendar is skipped by name. Accounting has no underscore, so it never gives
        /// four parts.
        /// </summary>
        public static void ReformatFolderStructure(String secondRandomNumber, ConfigSettings config)
        {
            System.Threading.Thread.Sleep(config.SpecialDelaySettings);
            String local_client_extract = "TestExtract___Temp" + secondRandomNumber;
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(Application.StartupPath + "\\" + local_client_extract);


            System.IO.DirectoryInfo[] lDirs = di.GetDirectories();

            //newFolderNames
            List<String> newFolderNames = new List<String>() { };

            foreach (System.IO.DirectoryInfo dir in lDirs)
            {
                if (dir.Name != "Calendar")
                {

                    String[] nameParts = dir.Name.Split('_');
                    // Joining the four parts again with '_' gives back the folder's own name, so
                    // newFolderName equals dir.Name.
                    if (nameParts.Length == 4)
                    {
                        //reformat the file name
                        String newFolderName = nameParts[0] + "_" + nameParts[1] + "_" + nameParts[2] + "_" + nameParts[3];
                        WriteToLog(true, "new folderName" + newFolderName, "", config);
                        newFolderNames.Insert(0, newFolderName);

                        // Finds server folders that share the leading id, such as "42_a_old_c" for
                        // local "42_a_b_c", whatever their later parts are.
                        var getFolders = Directory.GetDirectories(config.LANServerSettings, nameParts[0] + "_*_*");
                        foreach (var f in getFolders)
                        {
                            WriteToLog(true, "Directoryfolder: " + f.ToString(), "", config);
                            // A folder that already has the target name is left alone. If several
                            // folders match, the first Move takes the name and later Moves fail
                            // because the target exists, which is logged.
                            if (f != config.LANServerSettings + "\\" + newFolderName)
                            {
                                try
                                {
                                    // Runs before getPatientFolders, so the later copy writes into
                                    // the renamed folder instead of creating a second folder for
                                    // the same id.
                                    Directory.Move(f, config.LANServerSettings + "\\" + newFolderName );
                                    WriteToLog(true, "Updated the folder name to: " + config.LANServerSettings + "\\" + newFolderName, "", config);
                                }
                                catch (IOException ioe)
                                {
                                    WriteToLog(false, "ERROR: updating the folder name to: " + config.LANServerSettings + "\\" + newFolderName + " " + ioe, "", config);
                                }
                               
                            }
                            else
                            {
                                WriteToLog(true, "The Destination and new foldername is already updated for: " + f, "", config);
                            }
                            
                        }
                    }

                    
                }


            }



        }
        /// <summary>
        /// Copies every top-level file of the local extras folder into the "_" subfolder of each
        /// local patient folder. Main calls it before getPatientFolders copies those folders to the
        /// server, so the extras reach the server with them. Nothing happens when extras is
        /// missing.
        /// </summary>
        public static void distributeExtrasFolder(String secondRandomNumber, ConfigSettings config)
        {
            System.Threading.Thread.Sleep(config.SpecialDelaySettings);
            String local_client_extract = "TestExtract___Temp" + secondRandomNumber;
            String local_extras = Application.StartupPath + "\\" + local_client_extract + "\\extras";
            if (System.IO.Directory.Exists(local_extras))
            {

                // The pattern matches names with at least three underscores, so five-part names
                // are included here although getPatientFolders copies only four-part ones;
                // "extras" itself never matches.
                var patientFolders = Directory.GetDirectories(Application.StartupPath + "\\" + local_client_extract, "*_*_*_*");
                WriteToLog(true, "ServerPathSettings...." + config.LANServerSettings, "", config);
                WriteToLog(true, "about to loop each patient folder....", "", config);
                foreach (string patient in patientFolders)
                {
                    WriteToLog(true, "Patient Folder to add extras...." + patient, "", config);

                    String[] nameParts = patient.Split('_');
                    var files = Directory.GetFiles(local_extras, "*");

                    foreach (string file in files)
                    {
                        WriteToLog(true, "inside each file in extras...." + file, "", config);
                        String destinationFolder = patient + "\\_";
                        WriteToLog(true, "&&&&&-->>> " + Path.Combine(destinationFolder, Path.GetFileName(file)), "", config);



                        try
                        {
                            WriteToLog(true, "trying to copy...." + Path.GetFileName(file), "", config);
                            // If the patient folder has no "_" subfolder, File.Copy throws
                            // DirectoryNotFoundException, which is an IOException, so it is logged
                            // and the next file is tried.
                            File.Copy(file, Path.Combine(destinationFolder, Path.GetFileName(file)), true);


                        }
                        catch (IOException ioe)
                        {
                            WriteToLog(false, "ERROR: copying from extras: " + ioe, "", config);

                        }
                    }
                }



            }
        }
        /// <summary>
        /// The arguments are the extract folder prefix, the second random number, the
        /// comma-separated config string and the respectConfigSettings flag. Fewer than four
        /// arguments throw IndexOutOfRangeException before anything is logged. args[3] must be
        /// "True" or "False", or Convert.ToBoolean throws.
        /// </summary>
        static void Main(string[] args)
        {

            

            String extractFolderPrefix = args[0];

            String secondRandomNumber = args[1];

            String configData = args[2];
            Boolean respectConfigSettings = Convert.ToBoolean(args[3]);

            // A malformed config string throws here, before the handler below is registered, so
            // nothing is logged and no message box appears.
            ConfigSettings config = new ConfigSettings(configData);

  
            WriteToLog(true, "START", "", config);
        
            // An unknown language code throws here, before the handler is registered. This also
            // guarantees that the handler's own TranslatedString call gets a valid code.
            String translatedCTAText = TranslatedString(config.LanguageSettings,
                                                        @"INFO:  Please minimize this program (this black window), but do not close (quit) this program. Otherwise, your practice administration will also be limited: " + "\n" +
                                                                  @"*You will not be able to open the patient files." + "\n" +
                                                                  @"*You would not be able to write a letter concerning a patient." + "\n" + 
                                                                  @"*You would no longer be able to print a KG label." + "\n" + 
                                                                  @"*You would no longer be able to print or display an invoice on the screen."  + "\n" +
                                                                  @"- Do not pin this program to the taskbar. ",
                                                        @"HINWEIS: Bitte minimieren Sie dieses Programm (dieses schwarze Fenster), aber schliessen (beenden) Sie dieses Programm nicht. Sonst läuft auch Ihre Praxisadministration nur noch eingeschränkt:" + "\n" +
                                                                  @"*Sie könnten die Patientendossiers nicht mehr öffnen." + "\n" +
                                                                  @"*Sie könnten keinen Brief betreffend eines Patienten mehr schreiben." + "\n" +
                                                                  @"*Sie könnten keine KG-Etikette mehr drucken." + "\n" +
                                                                  @"*Sie könnten keine Rechnung mehr drucken oder am Bildschirm anzeigen." + "\n" +
                                                                  @"- Heften Sie dieses Programm nicht an der Taskleiste an. ",
                                                        @"INFO : Veuillez minimiser ce programme (cette fenêtre noire), mais ne fermez pas (quittez) ce programme. Sinon, l'administration de votre cabinet ne fonctionnera également que de manière limitée :" + "\n" +
                                                                  @"*Vous ne pourrez plus ouvrir les dossiers des patients." + "\n" +
                                                                  @"*Vous ne seriez pas en mesure d'écrire une lettre concernant un patient." + "\n" +
                                                                  @"*Vous ne pourrez plus imprimer d'étiquette KG." + "\n" +
                                                                  @"*Vous ne pourrez plus imprimer ou afficher une facture à l'écran." + "\n" +
                                                                  @"- N'épinglez pas ce programme à la barre des tâches. ",
                                                        @"INFO:  Per favore riducete a icona questo programma (questa finestra nera), ma non chiudete (quit) questo programma. Altrimenti anche la vostra amministrazione della pratica funzionerà solo in modo limitato:" + "\n" +
                                                                  @"*Non sareste più in grado di aprire i file dei pazienti." + "\n" +
                                                                  @"*Non saresti in grado di scrivere una lettera riguardante un paziente." + "\n" +
                                                                  @"*Non sareste più in grado di stampare un'etichetta KG." + "\n" +
                                                                  @"*Non sarà più possibile stampare o visualizzare una fattura sullo schermo." + "\n" +
                                                                  @"- Non appuntate questo programma sulla barra delle applicazioni. ",
                                                        @"ИНФО: Пожалуйста, сверните эту программу (это черное окно), но не закрывайте (не выходите из программы). В противном случае администрация вашей практики также будет работать только в ограниченном режиме:" + "\n" +
                                                                  @"*Вы больше не сможете открывать файлы пациентов." + "\n" +
                                                                  @"*Вы не сможете написать письмо, касающееся пациента." + "\n" +
                                                                  @"*Вы больше не сможете печатать этикетку KG." + "\n" +
                                                                  @"*Вы больше не сможете распечатать или отобразить счет-фактуру на экране." + "\n" +
                                                                  @"- Не закрепляйте эту программу на панели задач. ");

            Console.WriteLine("\n"+translatedCTAText);

            // Any exception not caught in the three steps lands here: it is logged as an error, a
            // translated message is shown, and the process exits with code 0, the same code as a
            // normal run.
            AppDomain.CurrentDomain.UnhandledException += (sender, arg) =>
            {
                WriteToLog(false, "Unhandled exception: " + arg.ExceptionObject, "", config);
                MessageBox.Show(TranslatedString(config.LanguageSettings,"ERROR: Sorry, the backup from yesterday (or the last days) was lost, but you can recreate it by resetting the date of the last backup in the practice settings.",
                "FEHLER: Entschuldigung, der Backup von gestern (oder der letzten Tage) ging verloren, aber Sie können ihn nochmals erzeugen, indem Sie in den Praxis-Einstellungen das Datum des letzten Backups zurücksetzen.",
                "ERREUR: Désolé, la sauvegarde d'hier (ou des derniers jours) a été perdue, mais vous pouvez la recréer en réinitialisant la date de la dernière sauvegarde dans les paramètres de la pratique.",
                "ERRORE: Spiacente, il backup di ieri (o degli ultimi giorni) è andato perso, ma è possibile ricrearlo reimpostando la data dell'ultimo backup nelle impostazioni dello studio.",
                "ОШИБКА: К сожалению, вчерашняя резервная копия (или последние дни) была утеряна, но ее можно восстановить, сбросив дату последней резервной копии в практических настройках."));
               Environment.Exit(0);
            };

            WriteToLog(true, "File 2nd Random Number: " + args[1], "", config);

            // The order matters. Extras are placed first, server folders renamed second, and
            // copying and deletions run last, so the copy carries the extras into folders that
            // already have their final names.
            distributeExtrasFolder(args[1], config);
            ReformatFolderStructure(args[1], config);
            getPatientFolders(args[1], config);
            Environment.Exit(0);
            
        }
    }
}
