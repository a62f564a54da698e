using System.Xml;

namespace IxroRa.Lanravia.PelraLor
{
    /// <summary>
    /// A command sent by the engine: the command name, its parameter slots and the connect
    /// options, carried as the payload of a command pipe packet.
    /// </summary>
    public sealed class LanraviaRequest : LanraviaMessage
    {
        public LanraviaRequest()
        {
            Parameters = new string[] { };
            Options = new LanraviaConnectOptions();
        }

        /// <summary>
        /// Reads a document written by GenerateXML. A missing or unknown Command throws
        /// LanraviaMalformedPacketException; missing parameters read as an empty array.
        /// </summary>
        public LanraviaRequest(XmlDocument document)
        {
            Command = ReadEnum<LanraviaCommand>(document, "Command");
            Parameters = ReadStringArray(document, "Parameters");
            Options = new LanraviaConnectOptions { AllowPrompt = ReadString(document, "Options/AllowPrompt") == "true" };
        }

        public LanraviaCommand Command { get; set; }
        public string[] Parameters { get; set; }
        public LanraviaConnectOptions Options { get; set; }

        /// <summary>
        /// Elements are written in the order Command, Parameters, Options. A null parameter is
        /// written as an empty String element and reads back as "".
        /// </summary>
        public override void GenerateXML(XmlWriter writer)
        {
            writer.WriteStartElement("LanraviaRequest");
            writer.WriteElementString("Command", Command.ToString());
            writer.WriteStartElement("Parameters");
            foreach (string parameter in Parameters)
            {
                writer.WriteElementString("String", parameter);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Options");
            writer.WriteElementString("AllowPrompt", Options.AllowPrompt ? "true" : "false");
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Slots 0 to 3 are filled by RunStandalone: query, pipe name, connect string and target
        /// path.
        /// </summary>
        public void InitializeStandaloneRequest()
        {
            Command = LanraviaCommand.LANRAVIA_EXECUTE_STANDALONE;
            Parameters = new string[4];
            Options = new LanraviaConnectOptions();
        }
    }
}
