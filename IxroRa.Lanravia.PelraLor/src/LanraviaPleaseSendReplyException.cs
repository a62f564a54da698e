using System;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// This exception must be used to produce an error message in Ixrora
    /// </summary>
    public class LanraviaPleaseSendReplyException : Exception
    {
        private readonly LanraviaReply _mMessage;
        internal LanraviaReply LanraviaReply { get { return _mMessage; } }
        public LanraviaPleaseSendReplyException( LanraviaResult result, string message )
            : base( message )
        {
            _mMessage = new LanraviaReply
                            {
                                Result = result,
                                ErrorMessage = message
                            };
        }
    }
}
