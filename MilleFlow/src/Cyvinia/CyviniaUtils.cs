/*
 * Reports from the "environment" app setting whether the transcoder should use its test table.
 */
using log4net;
using System;
using System.Configuration;

namespace MilleFlow.Cyvinia
{
    public class CyviniaUtils
    {
        private static ILog Logger = LogManager.GetLogger(typeof(CyviniaUtils));

        public static bool IsTest()
        {
            bool isTest = false;
            try
            {
                // This is an exact, case-sensitive match; a missing setting makes ToString throw,
                // which is caught, giving false.
                if (ConfigurationManager.AppSettings["environment"].ToString() == "test")
                {
                    isTest = true;
                }

            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            return isTest;
        }

    }
}
