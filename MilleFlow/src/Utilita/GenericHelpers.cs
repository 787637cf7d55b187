using System;
using Millennium.Millewin.Contract;
using log4net;
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using System.Linq;
using System.Windows.Forms;
using MilleBridge;

namespace MilleFlow.Utilita
{
    /// <summary>
    /// Weeks run Sunday to Saturday. All helpers keep the time of day of their input.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Get FirstDayOfWeek (Sunday)
        /// </summary>
        /// <param name="sourceDateTime">The SourceDateTime</param>
        /// <returns>The date time</returns>
        public static DateTime GetFirstDayOfWeek(this DateTime sourceDateTime)
        {
            // For a Wednesday (3) this subtracts 3 days.
            int daysOffset = 0 - (int)sourceDateTime.DayOfWeek;
            sourceDateTime = sourceDateTime.AddDays(daysOffset);

            return sourceDateTime;
        }

        /// <summary>
        /// Get LastdayOfWeek (Saturday)
        /// </summary>
        /// <param name="sourceDateTime">The SourceDateTime</param>
        /// <returns>The date time</returns>
        public static DateTime GetLastDayOfWeek(this DateTime sourceDateTime)
        {
            // For a Wednesday this adds 3 days to reach Saturday.
            int daysOffset = 6 - (int)sourceDateTime.DayOfWeek;
            sourceDateTime = sourceDateTime.AddDays(daysOffset);

            return sourceDateTime;
        }

        /// <summary>
        /// Get first day of month
        /// </summary>
        /// <param name="dtDate">The date time to get month from</param>
        /// <returns>The date time</returns>
        public static DateTime GetFirstDayOfMonth(this DateTime dtDate)
        {
            DateTime result = dtDate;
            // For day 17 this subtracts 16 days.
            result = result.AddDays(-(result.Day - 1));

            return result;
        }

        /// <summary>
        /// Get first day of month
        /// </summary>
        /// <param name="iMonth">Int32</param>
        /// <returns>Date time</returns>
        public static DateTime GetFirstDayOfMonth(Int32 iMonth)
        {
            // Uses the current year. iMonth must be 1 to 12, or the constructor throws
            // ArgumentOutOfRangeException. Day is already 1, so the next line subtracts zero.
            DateTime result = new DateTime(DateTime.Now.Year, iMonth, 1);
            result = result.AddDays(-(result.Day - 1));

            return result;
        }

        /// <summary>
        /// Get the last day of month
        /// </summary>
        /// <param name="dtDate">The date time to get month from</param>
        /// <returns>The date time</returns>
        public static DateTime GetLastDayOfMonth(this DateTime dtDate)
        {
            DateTime result = dtDate;
            // For 31 Jan, adding a month clamps to 28 or 29 Feb, and subtracting that day count
            // returns 31 Jan.
            result = result.AddMonths(1);
            result = result.AddDays(-result.Day);

            return result;
        }

        /// <summary>
        /// Get the last day of month
        /// </summary>
        /// <param name="iMonth">Int32</param>
        /// <returns>Date time</returns>
        public static DateTime GetLastDayOfMonth(Int32 iMonth)
        {
            DateTime result = new DateTime(DateTime.Now.Year, iMonth, 1);
            result = result.AddMonths(1);
            result = result.AddDays(-result.Day);

            return result;
        }
    }

    /// <summary>
    /// Shared database access used before the region is known. The connection parameters are read
    /// from the DSN when the object is built.
    /// </summary>
    public class LogicaComune
    {
        public LogicaComune()
        {
            log = LogManager.GetLogger(typeof(LogicaComune));

            Utility.DBConnectionParams dbConnectionParams = Utility.GenericUtils.GetParamsFromMillePs_dsn(Utility.GenericUtils.MilleDbCnnString());
            this.milleDbStorage = new MilleBridge.MilleDbStorage(dbConnectionParams);
        }



        public string GetRegione()
        {
            // The returned code is compared in WMain with "CAM", "PIE" and "TOS".
            return milleDbStorage.GetRecuperaCodiceRegione();
        }


        #region Properties
        private log4net.ILog log;
        private MilleBridge.MilleDbStorage milleDbStorage;
        #endregion Properties
    }
}
