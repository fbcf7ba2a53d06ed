/*
 * Buffers timestamped log text in memory and appends it to a per-application text file under the
 * user's local application data folder, in Tobii\GameExtensions. One shared instance is used, and
 * every public call does nothing unless IsEnabled is true, which starts false. Info adds to the
 * buffer and writes it out once it passes 8192 characters. Error and the finalizer also write it
 * out. Set ApplicationName before the first enabled call, because the file path is fixed once it
 * is built.
 */
using System;
using System.IO;
using System.Text;

namespace Tobii.EyeTracking
{
    public class SimpleLog
    {
        private readonly static SimpleLog instance = new SimpleLog();
        public static SimpleLog Instance { get { return instance; } }
        
        /// <summary>
        /// Built lazily once by EnsureLogFile, so later ApplicationName changes never move the
        /// file.
        /// </summary>
        private string logFileName;

        private SimpleLog() 
        {
            ApplicationName = "Generic Unity Game";
        }
        
        ~SimpleLog()
        {
            Flush();
        }
        
        public string ApplicationName { get; set; }
        
        public bool IsEnabled { get; set; }        

        /// <summary>
        /// Replaced by a new builder after each Flush, so text is written exactly once.
        /// </summary>
        StringBuilder sb = new StringBuilder();

        private void EnsureFolder(string logFileName)
        {
            if (!Directory.Exists(logFileName))
            {
                Directory.CreateDirectory(logFileName);
            }
        }

        private void EnsureLogFile()
        {
            if (!IsEnabled)
            {
                return;
            }

            if (String.IsNullOrEmpty(this.logFileName))
            {
                this.logFileName = Path.Combine(
                     Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                     "Tobii");
                EnsureFolder(this.logFileName);
                this.logFileName = Path.Combine(this.logFileName, "GameExtensions");
                EnsureFolder(this.logFileName);
                this.logFileName = Path.Combine(this.logFileName, this.ApplicationName + ".txt");
            }
        }

        public void Info(params string[] text)
        {
            if (!IsEnabled)
            {
                return;
            }

            this.EnsureLogFile();

            // One timestamp per call, even when several strings are passed.
            this.sb.Append(DateTime.Now.ToString("hh:mm:ss:fff: "));
            foreach (var i in text)
            {
                if (i.EndsWith(Environment.NewLine))
                {
                    this.sb.Append(i);
                }
                else
                {
                    this.sb.AppendLine(i);
                }

                // Checked after each string, so the buffer may pass 8192 by one string's length.
                if (sb.Length > 8192)
                {
                    this.Flush();
                }
            }
        }

        public void Error(string text)
        {
            if (!IsEnabled)
            {
                return;
            }

            // The framed text already ends in a newline, so Info appends it unchanged.
            Info(String.Format("************{0}{1}{0}************{0}", Environment.NewLine, text));
            Flush();
        }

        public void Flush()
        {
            if (!IsEnabled)
            {
                return;
            }

            this.EnsureLogFile();
            File.AppendAllText(this.logFileName, this.sb.ToString());
            this.sb = new StringBuilder();
        }
    }
}
