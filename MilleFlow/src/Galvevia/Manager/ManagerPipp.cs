/*
 * Writes either fixed-width AccessiPipp records or a caller-supplied text to a file path, first
 * renaming any existing file there to a timestamped backup. Both methods return true whenever they
 * finish, and any failure reaches the caller as an exception from File.Move or StreamWriter. The
 * second argument of StreamWriter is false, so the file is created fresh rather than appended to.
 */
namespace MilleFlow.Galvevia.Manager
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Collections.Generic;

	public class ManagerPipp
	{
		public ManagerPipp() { }

		public Boolean SetPrestazioneAggiuntiva(String tracciato_complete_path, List<MilleFlow.Galvevia.StruttureDati.AccessiPipp> l_accessiPipp)
		{
			if (File.Exists(tracciato_complete_path))
			{
				// The backup goes in the same directory as "BK_" + timestamp
				// (dd-MM-yyyy-HH-mm-ss-fff-) + "BK_" + original name. If that name already exists,
				// File.Move throws and no file is written.
				String newpath = Path.Combine(Path.GetDirectoryName(tracciato_complete_path),"BK_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss-fff-") + "BK_" + Path.GetFileName(tracciato_complete_path));
				File.Move(tracciato_complete_path,newpath);
			}
			using(StreamWriter sw = new StreamWriter(tracciato_complete_path,false))
			{
				Boolean primaVolta = true;
				foreach(MilleFlow.Galvevia.StruttureDati.AccessiPipp row in l_accessiPipp)
				{
					// The separator is written before a record rather than after it, so the
					// records are joined by newlines and the file does not end with one.
					if(!primaVolta)
					{
						sw.Write(Environment.NewLine);
					}
					string my = StruttureDati.AccessiPipp.Serialize(row);
					if(!String.IsNullOrEmpty(my))
					{
						sw.Write(my);
						primaVolta = false;
					}
					else
					{
						primaVolta = true;
					}
				}
				sw.Close();
			}
			return(true);
		}

		public Boolean CreaReportImpegnative(String tracciato_complete_path, String testo)
		{
			// This uses the same backup naming as SetPrestazioneAggiuntiva, and then writes testo
			// exactly as given, with no line ending added.
			if (File.Exists(tracciato_complete_path))
			{
				String newpath = Path.Combine(Path.GetDirectoryName(tracciato_complete_path),"BK_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss-fff-") + "BK_" + Path.GetFileName(tracciato_complete_path));
				File.Move(tracciato_complete_path,newpath);
			}
			using(StreamWriter sw = new StreamWriter(tracciato_complete_path,false))
			{
				// A null or empty testo still leaves an empty file at the path, because the
				// StreamWriter has already created it.
				sw.Write(testo);
				sw.Close();
			}
			return(true);
		}

	}
}
