/*
 * An exception type with no state of its own beyond Exception, offering the usual constructors.
 */
using System;

namespace DAO.Sylenor
{
    /// <summary>
    /// Serializable so it can cross AppDomain or remoting boundaries.
    /// </summary>
    [Serializable()]
    public class CDACommonDataException : Exception
    {
        public CDACommonDataException()
        {
        }

        public CDACommonDataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The cause is kept as InnerException, so its type and stack trace survive wrapping.
        /// </summary>
        public CDACommonDataException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used by the formatter when rebuilding an instance from serialized data.
        /// </summary>
        protected CDACommonDataException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
