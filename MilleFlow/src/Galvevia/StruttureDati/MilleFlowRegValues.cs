/*
 * Holds six string settings (an application id, a user id, a certificate file and three service
 * URLs) as plain read/write properties. Nothing here validates values or supplies defaults, so
 * each one stays null until a caller assigns it.
 */
using System;

using Microsoft.Win32;

namespace MilleFlow.Galvevia.StruttureDati
{
	public class MilleFlowRegValues
	{

		/// <summary>
		/// Each backing field is read and written only through the property of the same name below.
		/// </summary>
		private string _ApplicationId;
		private string _UserId;
		private string _CertificateFile;
		private string _AccessoDomiciliareServiceUrl;
		private string _PianoAssistenzialeResidenzialeServiceUrl;
		private string _MedicoDiBaseServiceUrl;

		public string ApplicationId
		{
			set { _ApplicationId = value; }
			get { return _ApplicationId; }
		}

		public string UserId
		{
			set { _UserId = value; }
			get { return _UserId; }
		}

		public string CertificateFile
		{
			set { _CertificateFile = value; }
			get { return _CertificateFile; }
		}

		public string AccessoDomiciliareServiceUrl
		{
			set { _AccessoDomiciliareServiceUrl = value; }
			get { return _AccessoDomiciliareServiceUrl; }
		}

		public string PianoAssistenzialeResidenzialeServiceUrl
		{
			set { _PianoAssistenzialeResidenzialeServiceUrl = value; }
			get { return _PianoAssistenzialeResidenzialeServiceUrl; }
		}

		public string MedicoDiBaseServiceUrl
		{
			set { _MedicoDiBaseServiceUrl = value; }
			get { return _MedicoDiBaseServiceUrl; }
		}

	}
}
