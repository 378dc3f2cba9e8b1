// Example client: stands in for the host program that spawns ElveDex, which is not to be had. It
// starts ElveDex (the ElveDex.exe beside it, or the one named on the command line), reads lines
// "name|param|param..." from standard input, sends each as a Command in ElveDex's framing
// (length-prefixed protobuf, Fixed32) and prints every reply as "name|param|param... data=N bytes".
// After each line it prints replies until ElveDex has been quiet for three seconds; at the end of
// the input it ends ElveDex with "kill" where the input did not, and stops it if it has not ended.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ProcessMessaging;
using ProtoBuf;

namespace ElveDexClient
{
    public class Client : IDisposable
    {
        private readonly Stream input;
        public readonly Process Process;
        public readonly BlockingCollection<Command> Replies = new BlockingCollection<Command>();

        public Client(string elveDexPath)
        {
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : elveDexPath, mono ? "\"" + elveDexPath + "\"" : "")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            Process = Process.Start(info);
            input = Process.StandardInput.BaseStream;
            Stream output = Process.StandardOutput.BaseStream;
            new System.Threading.Thread(() =>
            {
                try
                {
                    Command reply;
                    while ((reply = Serializer.DeserializeWithLengthPrefix<Command>(output, PrefixStyle.Fixed32)) != null)
                        Replies.Add(reply);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("reply stream broken: " + e.Message);
                }
                Replies.CompleteAdding();
            }) { IsBackground = true }.Start();
        }

        public void Send(Command command)
        {
            Serializer.SerializeWithLengthPrefix(input, command, PrefixStyle.Fixed32);
            input.Flush();
        }

        public void Dispose()
        {
            if (!Process.WaitForExit(10000))
                Process.Kill();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElveDex.exe");
            using (var client = new Client(path))
            {
                string line;
                bool killed = false;
                while ((line = Console.In.ReadLine()) != null)
                {
                    if (line.Trim() == "" || line.StartsWith("#"))
                        continue;
                    string[] parts = line.Split('|');
                    killed |= parts[0] == "kill";
                    client.Send(new Command(parts[0], parts.Skip(1).ToArray()));
                    Command reply;
                    while (client.Replies.TryTake(out reply, 3000))
                        Print(reply);
                }
                if (!killed)
                    client.Send(new Command("kill"));
                client.Dispose();
                foreach (Command reply in client.Replies.GetConsumingEnumerable())
                    Print(reply);
            }
            return 0;
        }

        private static void Print(Command reply)
        {
            Console.WriteLine(string.Join("|", new[] { reply.Name }.Concat(reply.Parameters)) + " data=" + (reply.Data?.Length ?? 0) + " bytes");
        }
    }
}
