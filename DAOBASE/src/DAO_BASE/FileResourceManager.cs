/*
 * Serves text resources read as UTF-8 from the xslt folder under the application base directory,
 * returning an empty string for a missing file. add and remove store nothing and return true.
 */
using System;
using System.IO;
using System.Text;
using Millennium.Millewin.Contract;

namespace DAO_BASE {

	public class FileResourceManager : IResourceManager {

		public string getResource(string key) {
			string destFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.IO.Path.Combine("xslt", key));
			if(File.Exists(destFileName)) {
				return File.ReadAllText(destFileName, Encoding.UTF8);
			}
			return string.Empty;
		}

		public bool remove(string key) {
			return true;
		}

		public bool add(string key, string value, bool replace = false) {
			return true;
		}

	}
}
