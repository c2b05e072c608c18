/*
 * Shows one warning box telling the user not to open files of an extension named in config.txt, in
 * a language also taken from config.txt, and then exits with code 0. Main reads config.txt, and
 * WriteToLog reads it again on every call, exiting unless it exists and has exactly 13 lines.
 * WriteToLog appends timestamped entries to log.txt beside the executable only when the fifth
 * config line's value is TRUE. TranslatedString picks one of five texts by language code, falling
 * back to English, and logs its choice through WriteToLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace O
{
    class Program
    {

        /// <summary>
        /// The code must match "EN", "DE", "FR", "IT" or "RU" exactly, because Contains compares
        /// strings ordinally; for example "de" or "DE " falls back to the English text. Each call
        /// writes one log entry, and that call can end the process if config.txt is invalid.
        /// </summary>
        public static string TranslatedString(string Language, string EN, string DE, string FR, string IT, string RU)
        {
            IDictionary<string, string> translations = new Dictionary<string, string>();

            string[] SupportedLanguages = { "EN", "DE", "IT", "FR", "RU" };

            string SelectedString = "";

            translations["EN"] = EN;
            translations["DE"] = DE;
            translations["FR"] = FR;
            translations["IT"] = IT;
            translations["RU"] = RU;

            if (SupportedLanguages.Contains(Language))
            {
                WriteToLog(false, "Language settings(" + Language + ")  found. Choosing this language as default.", "");
                SelectedString = translations[Language];
            }
            else
            {
                WriteToLog(false, "Language settings(" + Language + ") not found. Choosing EN as default.", "");
                SelectedString = translations["EN"];
            }

            return SelectedString;
        }


        /// <summary>
        /// Every call reads config.txt from disk, so a file that goes missing or changes its line
        /// count between calls stops the program at the next log call. A true type marks the entry
        /// with "&gt;--" and false marks it with "&gt;&gt;&gt;".
        /// </summary>
        private static void WriteToLog(bool type, string message, string filename)
        {
            string TypeString = "";

            if (!(File.Exists(Path.Combine(Application.StartupPath, "config.txt"))))
            {
                MessageBox.Show(Application.StartupPath + "\\config.txt is not found");
                System.Environment.Exit(0);
            }

            string[] Lines = System.IO.File.ReadAllLines(Application.StartupPath + "\\config.txt");

            int EXPECTEDLINES = 13;


            if (Lines.Length != EXPECTEDLINES)
            {
                MessageBox.Show("Invalid data : " + Application.StartupPath + "\\config.txt data. Expected to have " + EXPECTEDLINES + " lines of settings. Please double check.");
                System.Environment.Exit(0);
            }

            // Config values are the second tab-separated field with double quotes removed; a line
            // like "x\t\"True\"" yields True, which ToUpper below accepts. A fifth line without a
            // tab throws IndexOutOfRangeException.
            string EnableDebugging = Lines[4].Split(new char[] { '\t' })[1].Replace("\"", "");

            string LogPath = Path.Combine(Application.StartupPath, "log.txt");


            // The timestamp is day-month-year with five fractional-second digits.
            string DateNow = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff");

            if (type)
            {
                TypeString = ">--";
            }
            else
            {
                TypeString = ">>>";
            }

            if (EnableDebugging.ToUpper() == "TRUE")
            {
                if (!(File.Exists(Path.Combine(Application.StartupPath, "log.txt"))))
                {
                    try
                    {
                        // File.Create returns an open stream; closing it at once releases the file
                        // so the append below can open it. If creation fails, the error is shown
                        // and the append loop still runs.
                        File.Create(Path.Combine(Application.StartupPath, "log.txt")).Close();
                    }
                    catch (IOException E)
                    {
                        MessageBox.Show("Creating log.txt Failed." + E);
                    }
                }

                bool done = false;
                int TryCounter = 0;

                // An entry is the timestamp, the fixed text "DEFAULT V001", padding, the type
                // marker and the message; the try count is added when the line is written.
                string Complete_Message = DateNow + " " + "DEFAULT" + " V001" + "       " + TypeString + message;

                // Retries a failed append up to 10 times, 10 ms apart, so a log file held by another
                // process delays the call rather than losing the entry, and one that stays
                // unwritable does not hang the program. Each written line ends with the number of
                // failed attempts before it.
                do
                {
                    try
                    {
                        // The line break comes before the entry, so log.txt starts with an empty
                        // line and each entry sits on its own line.
                        File.AppendAllText(LogPath, "\r\n" + Complete_Message + " (no. of tries:" + TryCounter + ")");
                        done = true;

                    }
                    catch
                    {
                        if (TryCounter < 10)
                        {
                            TryCounter++;
                            System.Threading.Thread.Sleep(10);
                        }
                        else
                        {
                            done = true;
                        }

                    }
                }
                while (done == false);


            }
        }

        /// <summary>
        /// Depends on config.txt keeping its layout: the ninth line holds the language code and the
        /// seventh holds the extension text.
        /// </summary>
        static void Main(string[] args)
        {
            if (File.Exists(Application.StartupPath + "\\config.txt"))
            {
                string[] Lines = System.IO.File.ReadAllLines(Application.StartupPath + "\\config.txt");
                
                // The call to WriteToLog also checks config.txt, so a file without 13 lines ends
                // the program with its notice before the lines below are read.
                WriteToLog(true, "SHowing pop up message for default app", System.String.Empty);

                string LanguageLine = Lines[8].Split(new char[] { '\t' })[1].Replace("\"", "");

                // The extension text is inserted unchanged into every translation, so it appears
                // as written, for example with or without a leading dot.
                string UsefileExtension = Lines[6].Split(new char[] { '\t' })[1].Replace("\"", "");

                // The arguments follow the parameter order EN, DE, FR, IT, RU. The box blocks
                // until the user dismisses it, and only then does the program exit.
                MessageBox.Show(TranslatedString(LanguageLine, "WARNING: You should not open the " + UsefileExtension + " file.\nPossibly your browser settings are wrong:\nyour browser should save the " + UsefileExtension + " files; your browser should not try to open the " + UsefileExtension + " files.\nYour browser should do this automatically; it should not ask you each time.", "WARNUNG: Sie sollten die " + UsefileExtension + "-Datei nicht öffnen\nMöglicherweise sind Ihre Browsereinstellungen falsch:\nIhr Browser sollte die " + UsefileExtension + "-Dateien speichern; Ihr Browser sollte nicht versuchen, die " + UsefileExtension + "-Dateien zu öffnen.\nIhr Browser sollte dies automatisch tun; er sollte Sie nicht jedes Mal danach fragen.", "Attention: Vous ne devez pas ouvrir le fichier " + UsefileExtension + ".\nIl est possible que les paramètres de votre navigateur soient incorrects :\nvotre navigateur doit enregistrer les fichiers " + UsefileExtension + " ; votre navigateur ne doit pas essayer d'ouvrir les fichiers " + UsefileExtension + ".\nVotre navigateur devrait le faire automatiquement ; il ne devrait pas vous le demander à chaque fois.", "Attenzione: Non si dovrebbe aprire il file " + UsefileExtension + ".\nÈ possibile che le impostazioni del browser siano sbagliate: \nil vostro browser dovrebbe salvare i file " + UsefileExtension + "; il vostro browser non dovrebbe cercare di aprire i file " + UsefileExtension + ".\nIl vostro browser dovrebbe farlo automaticamente; non dovrebbe chiederlo ogni volta.", "Предупреждение: Вы не должны открывать файл " + UsefileExtension + ".\nВозможно, настройки Вашего браузера неправильные: \nВаш браузер должен сохранить файлы " + UsefileExtension + "; Ваш браузер не должен пытаться открыть файлы " + UsefileExtension + ".\nВаш браузер должен делать это автоматически; он не должен спрашивать Вас каждый раз."));

            }
            else
            {
                // WriteToLog ends the program with its own "not found" message when config.txt is
                // missing, so this entry is never written.
                WriteToLog(false, "config.txt not found!", "");
            }

            System.Environment.Exit(0);

        }
    }
}
