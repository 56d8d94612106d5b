// Stand-in for the game's servers: starts them and reads operator commands from standard input.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int http = 0, account = 0, game = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                int v = int.Parse(args[i + 1]);
                switch (args[i])
                {
                    case "--http": http = v; break;
                    case "--account": account = v; break;
                    case "--game": game = v; break;
                    default: Console.Error.WriteLine("usage: GameServer [--http PORT] [--account PORT] [--game PORT]"); return 2;
                }
            }
            Server server = new Server(http, account, game);
            server.Output = line => { lock (Console.Out) Console.WriteLine(line); };
            server.Start();
            Console.WriteLine("http " + server.HttpPort + " account " + server.AccountPort + " game " + server.GamePort + " udp " + server.UdpPort);
            Console.WriteLine("commands: notice TEXT | kill | gameover RANK | drop [SECONDS] | ticks off|on | lag MS | listfail [http] | listok | liststate ID STATE | quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(server.Command(line));
                }
            }
            server.Stop();
            return 0;
        }
    }
}
