using System.IO;

namespace IxroRa.Lanravia.PelraLor
{
    public static class LanraviaUtil
    {
        /// <summary>
        /// Writes text as a 4-byte little-endian byte count followed by its UTF-8 bytes. Null is
        /// written as empty text.
        /// </summary>
        public static void WriteProperly(BinaryWriter writer, string text)
        {
            byte[] bytes = LanraviaConnection.StdEncoding.GetBytes(text ?? "");
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }
    }
}
