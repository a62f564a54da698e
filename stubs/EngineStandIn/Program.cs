// A plain stand-in for the engine (the host program that starts connectors), for trying a
// connector by hand: runs a script over the command pipe or gRPC, or decodes a standalone file.
using System;
using System.IO;
using System.Linq;
using IxroRa.Lanravia.PelraLor;

namespace EngineStandIn
{
    /// <summary>
    /// Takes a mode from the first argument and checks the argument count: pipe runs a script
    /// against a connector process through EngineSession, file decodes and prints one table from a
    /// file, grpc gives the parsed script lines to GrpcMode.Run, and anything else prints usage and
    /// returns 1.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "pipe" when args.Length == 3:
                    return RunPipe(args[1], args[2]);
                case "file" when args.Length == 2:
                    using (var file = File.OpenRead(args[1]))
                    {
                        DecodedTable.Read(file).Print(Console.Out);
                    }
                    return 0;
                case "grpc" when args.Length == 3:
                    return GrpcMode.Run(int.Parse(args[1]), ScriptLines(args[2]));
                default:
                    Console.Error.WriteLine("usage: EngineStandIn.exe pipe <connector.exe> <script> | file <path> | grpc <port> <script>");
                    return 1;
            }
        }

        /// <summary>
        /// Script lines split at '|' into trimmed parts; blank lines and # comments are skipped.
        /// </summary>
        internal static string[][] ScriptLines(string path)
        {
            return File.ReadAllLines(path).Select(line => line.Trim())
                .Where(line => line.Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split('|').Select(part => part.Trim()).ToArray()).ToArray();
        }

        /// <summary>
        /// Each line is "NAME p0 | p1 …" with NAME a LanraviaCommand without its prefix.
        /// </summary>
        private static int RunPipe(string connectorExe, string script)
        {
            using (var session = EngineSession.Start(Path.GetFullPath(connectorExe)))
            {
                foreach (string[] parts in ScriptLines(script))
                {
                    int space = parts[0].IndexOf(' ');
                    string name = space < 0 ? parts[0] : parts[0].Substring(0, space);
                    parts[0] = space < 0 ? "" : parts[0].Substring(space + 1).Trim();
                    var command = (LanraviaCommand)Enum.Parse(typeof(LanraviaCommand), "LANRAVIA_" + name, true);
                    string[] parameters = space < 0 && parts.Length == 1 ? new string[0] : parts;
                    Console.WriteLine(("> " + name + " " + string.Join(" | ", parameters)).TrimEnd());

                    DecodedTable table = null;
                    LanraviaReply reply = command == LanraviaCommand.LANRAVIA_EXECUTE
                        ? session.Execute(parameters[0], parameters.Skip(1).ToArray(), out table)
                        : session.Send(command, parameters);
                    Console.WriteLine("  {0} [{1}]{2}", reply.Result, string.Join(", ", reply.OutputValues ?? new string[0]),
                        string.IsNullOrEmpty(reply.ErrorMessage) ? "" : " error: " + reply.ErrorMessage);
                    table?.Print(Console.Out);
                    if (command == LanraviaCommand.LANRAVIA_TERMINATE)
                    {
                        Console.WriteLine("connector exit code: {0}", session.CloseAndWait());
                        break;
                    }
                }
            }
            return 0;
        }
    }
}
