/*
 * Writes a list of AccessiAdp records to a text file, one serialized record per line, after moving
 * any file already at that path aside as a backup. It returns true whenever it finishes, and
 * failures surface only as exceptions.
 */
namespace MilleFlow.Galvevia.Manager
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Collections.Generic;

	public class ManagerAccessoDomiciliare
	{
		public ManagerAccessoDomiciliare() { }

		public bool setAccessoDomiciliare(String tracciato_complete_path, List<StruttureDati.AccessiAdp> l_accessiAdp)
		{
			if (File.Exists(tracciato_complete_path))
			{
				// The backup name is "BK_", the current time as dd-MM-yyyy-HH-mm-ss-fff-, "BK_",
				// then the original file name, in the same directory.
				String newpath = Path.Combine(Path.GetDirectoryName(tracciato_complete_path),"BK_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss-fff-") + "BK_" + Path.GetFileName(tracciato_complete_path));
				File.Move(tracciato_complete_path,newpath);
			}
			Boolean primaVolta = true;
			using(StreamWriter sw = new StreamWriter(tracciato_complete_path,false))
			{
				foreach(StruttureDati.AccessiAdp row in l_accessiAdp)
				{
					// The line break goes before each record after the first, so the file has no
					// trailing newline, and an empty list yields an empty file.
					if(!primaVolta)
					{
						sw.Write(Environment.NewLine);
					}
					string my = StruttureDati.AccessiAdp.Serialize(row);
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
	}
}
