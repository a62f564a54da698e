using System;
using System.Xml;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// Defines a messaging format for the results from a server operation. The message format is defined (by the base class) as
    /// a <see cref="LanraviaResult">result value</see> combined with an optional <see cref="string"/> enclosed in the messaging
    /// base elements.
    /// </summary>
    public sealed class LanraviaReply : LanraviaMessage
    {
        /// <summary>
        /// A null outputString becomes an empty array, so GenerateXML writes an empty OutputValues
        /// element.
        /// </summary>
        public LanraviaReply(LanraviaResult result, String outputString, String errorMessage)
                    : this()
        {
            Result = result;
            OutputValues = outputString == null ? new string[] { } : new string[] { outputString };
            ErrorMessage = errorMessage;
        }

        public LanraviaReply()
        {
            // nop
        }

        public LanraviaResult Result { get; set; }
        public string[] OutputValues { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Elements are written in the order Result, OutputValues, ErrorMessage. OutputValues is
        /// always written, even when it is null.
        /// </summary>
        public override void GenerateXML(XmlWriter writer)
        {
            writer.WriteStartElement("LanraviaReply");
            writer.WriteElementString("Result", Result.ToString());
            writer.WriteStartElement("OutputValues");
            if (OutputValues != null)
            {
                foreach (string value in OutputValues)
                {
                    writer.WriteElementString("String", value);
                }
            }
            writer.WriteEndElement();
            writer.WriteElementString("ErrorMessage", this.ErrorMessage);
            writer.WriteEndElement();
        }

        /// <summary>
        /// A missing Result becomes LANRAVIA_SYNTAX_ERROR and a missing ErrorMessage becomes an empty
        /// string. Result text that is not a LanraviaResult name throws, and every failure is rethrown
        /// with the cause as its inner exception.
        /// </summary>
        public static LanraviaReply CreateLanraviaReplyFromXmlString(string replyXml)
        {
            try
            {
                var reply = new LanraviaReply();
                var replyDocument = new XmlDocument();
                replyDocument.XmlResolver = null;
                replyDocument.LoadXml(replyXml);
                var resultNode = replyDocument.SelectSingleNode("//LanraviaReply/Result");
                reply.Result = resultNode != null ? (LanraviaResult)Enum.Parse(typeof(LanraviaResult), resultNode.InnerText) : LanraviaResult.LANRAVIA_SYNTAX_ERROR;

                //OutputValues elements
                var outputValues = replyDocument.SelectNodes("//LanraviaReply/OutputValues/String");
                if (outputValues != null)
                {
                    reply.OutputValues = new string[outputValues.Count];
                    int i = 0;
                    foreach (XmlNode value in outputValues)
                    {
                        reply.OutputValues[i++] = value.InnerText;
                    }
                }

                var errorMessageNode = replyDocument.SelectSingleNode("//LanraviaReply/ErrorMessage");
                reply.ErrorMessage = errorMessageNode != null ? errorMessageNode.InnerText : string.Empty;
                return reply;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error creating LanraviaReply from an XML string: {0}", ex.Message), ex);
            }
        }
    }
}
