using System;

namespace IxroRa.Lanravia.PelraLor {

    /// <summary> Exception for each malformed networking packet.</summary>
    internal class LanraviaMalformedPacketException : Exception {

        /// <summary> Construct a LanraviaMalformedPacketException with the specified message.</summary>
        internal LanraviaMalformedPacketException(string message) : base(message) {
        }

        /// <summary>
        /// Keeps the error that revealed the malformed packet as InnerException, so its stack trace
        /// survives.
        /// </summary>
        internal LanraviaMalformedPacketException(string message, Exception innerException) : base(message, innerException) {
        }

    }
}
