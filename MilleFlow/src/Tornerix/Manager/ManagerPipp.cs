using MilleFlow.Tornerix.StruttureDati;
using System;
using System.Collections.Generic;
using System.IO;

namespace MilleFlow.Tornerix.Manager
{
    public class ManagerPipp
    {
        public ManagerPipp()
        {

        }

        /// <summary>
        /// Keeps any existing file by renaming it with a "PA" prefix and a timestamp to the millisecond,
        /// then writes records separated by newlines, with no trailing newline. Always returns
        /// true; IO errors are thrown to the caller.
        /// </summary>
        public bool SetPrestazioneAggiuntiva(String tracciato_complete_path, List<AccessiPipp> l_accessiPipp)
        {
            //rinomino eventuale file di prestazioni aggiuntive
            if (System.IO.File.Exists(tracciato_complete_path))
            {
                String nuovoNomeFile = Path.Combine(Path.GetDirectoryName(tracciato_complete_path), "PA"+ DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff")+ "_" + Path.GetFileName(tracciato_complete_path));
                File.Move(tracciato_complete_path, nuovoNomeFile);
            }

            using (System.IO.StreamWriter fs = new StreamWriter(tracciato_complete_path,false))
            {
                bool isfirst = true;
                foreach (AccessiPipp my in l_accessiPipp)
                {
                    if (!isfirst)
                    {
                        fs.Write(Environment.NewLine);
                    }
                    //verifico la riga attiva
                    String row = AccessiPipp.Serialize(my);
                    if (!String.IsNullOrEmpty(row))
                    {
                        fs.Write(row);
                        isfirst = false;
                    }
                    else
                    {
                        // Empty rows are skipped, and the separator before the next written row is
                        // left out.
                        isfirst = true;
                    }
                }

                fs.Close();
            }

            return true;
        }

        /// <summary>
        /// Same rename-then-overwrite rule as SetPrestazioneAggiuntiva, with an "RIMP" prefix; the
        /// text is written as given.
        /// </summary>
        public bool CreaReportImpegnative(String tracciato_complete_path, String testo) 
        {
            //rinomino eventuale file di report impegnative
            if (System.IO.File.Exists(tracciato_complete_path))
            {
                String nuovoNomeFile = Path.Combine(Path.GetDirectoryName(tracciato_complete_path), "RIMP"+ DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + "_" + Path.GetFileName(tracciato_complete_path));
                File.Move(tracciato_complete_path, nuovoNomeFile);
            }

            using (StreamWriter fs = new StreamWriter(tracciato_complete_path, false))
            {
                fs.Write(testo);
                fs.Close();
            }

            return true;
        }
    }

}
