// Stand-in for the game's servers: the server-list HTTP responder, the account server and the game
// server (TCP + UDP). Every message mirrors the client's own reader or writer in src/Com/Net, field
// for field. It writes and reads the bytes itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        public const uint MapId = 110001;
        public const float MapSize = 30f;          // the map spans 0..MapSize on x and y (units)
        public const int GameSeconds = 300;
        const uint StartWeight = 1000, MinSplitWeight = 1000, SporeWeight = 200, LightWeight = 100;
        const uint BallLook = 140001, SporeCfg = 151001;   // the spore row of TLight (url "spore"); 15000x are light rows
        const int LightCount = 200, ThornCount = 6, MaxBalls = 16;
        static readonly string[] BotNames = { "大白", "小黑", "阿强", "球球" };

        public int HttpPort { get; private set; }
        public int AccountPort { get; private set; }
        public int GamePort { get; private set; }
        public int UdpPort { get; private set; }
        /// <summary>Where each received message line and each event line goes (besides the log).</summary>
        public Action<string> Output;

        readonly object gate = new object();
        readonly List<string> received = new List<string>();
        readonly List<Session> sessions = new List<Session>();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly TcpListener http;
        TcpListener account, game;                // new ones on the same ports after a `drop SECONDS`
        readonly UdpClient udp;
        readonly Random rnd = new Random();
        volatile bool running;
        string listFail;                          // null = list ok, "code" = code 0, "http" = HTTP 503
        readonly int[] listStates = { 0, 1, 2 };  // state of list entry 1..3 (operator `liststate ID STATE`)
        bool ticksOff;                            // operator `ticks off`: heartbeats go unanswered
        bool refuseAll;                           // operator `refuse on`: the account server refuses every login
        volatile int lag;                         // operator `lag MS`: each received message waits that long first
        uint nextId = 100000, nextAccount = 10000;
        int nextSock = 1;
        string todayName = "", storyName = "";
        uint todayBest, storyBest;

        class Account { public uint id, authen; public string name, password, roleName = ""; }

        class Thing { public uint id, owner, w; public string name; public float x, y; public byte type; }

        class Session
        {
            public Socket sock;
            public string where;                  // "acct" or "game": the listener it came in on
            public Account acc;
            public int sockId;
            public IPEndPoint udpEp;
            public uint udpSeq;
            public bool inMap;
            public byte mode = 255, step;
            public ushort dir;
            public float secondsLeft;
            public int tickCount;
            public string lastRanks = "";
            public Dictionary<uint, Thing> mine = new Dictionary<uint, Thing>();
            public List<Thing> bots = new List<Thing>();
            public Dictionary<uint, Thing> foods = new Dictionary<uint, Thing>();
            public List<Thing> thorns = new List<Thing>();
        }

        /// <summary>Binds the listeners at once; a port of 0 picks a free one (see the *Port properties).</summary>
        public Server(int httpPort = 0, int accountPort = 0, int gamePort = 0)
        {
            http = Listen(httpPort); HttpPort = ((IPEndPoint)http.LocalEndpoint).Port;
            account = Listen(accountPort); AccountPort = ((IPEndPoint)account.LocalEndpoint).Port;
            game = Listen(gamePort); GamePort = ((IPEndPoint)game.LocalEndpoint).Port;
            try { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, GamePort)); }
            catch (SocketException) { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)); }
            UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }

        static TcpListener Listen(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true); // the port again after a `drop SECONDS`
            l.Start();
            return l;
        }

        public void Start()
        {
            running = true;
            Run(() => AcceptLoop(http, null));
            Run(() => AcceptLoop(account, "acct"));
            Run(() => AcceptLoop(game, "game"));
            Run(UdpLoop);
            Run(TickLoop);
        }

        public void Stop()
        {
            running = false;
            http.Stop(); account.Stop(); game.Stop(); udp.Close();
            Command("drop");
        }

        static void Run(ThreadStart f) { new Thread(f) { IsBackground = true }.Start(); }

        /// <summary>Every message received so far, one line each, e.g. "game 1301 move mode=0 step=4 dir=90".</summary>
        public List<string> Received { get { lock (received) return new List<string>(received); } }

        /// <summary>Waits until a received line contains the text; true if one did within the time.</summary>
        public bool WaitFor(string text, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (received)
            {
                while (!received.Any(l => l.Contains(text)))
                {
                    int left = (int)(end - DateTime.Now).TotalMilliseconds;
                    if (left <= 0) return false;
                    Monitor.Wait(received, left);
                }
            }
            return true;
        }

        void Log(string line)
        {
            lock (received) { received.Add(line); Monitor.PulseAll(received); }
            Output?.Invoke(line);
        }

        void Say(string line) { Output?.Invoke(line); }

        // ---------------------------------------------------------------- operator commands

        /// <summary>notice TEXT | kill | gameover RANK | drop [SECONDS] | ticks off|on | lag MS | refuse on|off | listfail [http] | listok | liststate ID STATE. Returns what it did.</summary>
        public string Command(string line)
        {
            string[] p = line.Trim().Split(new[] { ' ' }, 2);
            string arg = p.Length > 1 ? p[1].Trim() : "";
            lock (gate)
            {
                List<Session> playing = sessions.Where(s => s.inMap).ToList();
                switch (p[0])
                {
                    case "notice":
                        foreach (Session s in sessions.Where(s => s.acc != null && s.where == "game")) Notify(s, 1, arg);
                        return "notice sent to " + sessions.Count(s => s.acc != null && s.where == "game");
                    case "kill":
                        foreach (Session s in playing.Where(s => s.mine.Count > 0))
                        {
                            SendIdList(s, s.mine.Keys.ToList());
                            s.mine.Clear();
                            Notify(s, 2, s.bots.OrderByDescending(b => b.w).First().name);
                        }
                        return "killed " + playing.Count;
                    case "gameover":
                        uint rank;
                        if (!uint.TryParse(arg, out rank)) return "usage: gameover RANK";
                        foreach (Session s in playing) GameOver(s, rank);
                        return "game over sent to " + playing.Count;
                    case "drop":
                        int n = sessions.Count, down;
                        foreach (Session s in sessions.ToList()) Close(s);
                        if (!int.TryParse(arg, out down) || down <= 0 || !running) return "dropped " + n;
                        account.Stop(); game.Stop();   // down: connects are refused until it listens again
                        Run(() =>
                        {
                            Thread.Sleep(down * 1000);
                            if (!running) return;
                            account = Listen(AccountPort); game = Listen(GamePort);
                            Run(() => AcceptLoop(account, "acct"));
                            Run(() => AcceptLoop(game, "game"));
                            Say("listening again");
                        });
                        return "dropped " + n + ", down for " + down + " s";
                    case "ticks":
                        ticksOff = arg == "off";
                        return "heartbeats " + (ticksOff ? "unanswered" : "answered");
                    case "refuse":
                        refuseAll = arg == "on";
                        return "logins " + (refuseAll ? "refused" : "accepted");
                    case "lag":
                        int ms;
                        if (!int.TryParse(arg, out ms) || ms < 0) return "usage: lag MS";
                        lag = ms;
                        return "answers " + ms + " ms late";
                    case "listfail":
                        listFail = arg == "http" ? "http" : "code";
                        return "server list now fails (" + listFail + ")";
                    case "listok":
                        listFail = null;
                        return "server list ok";
                    case "liststate":
                        string[] st = arg.Split(' ');
                        int id, state;
                        if (st.Length != 2 || !int.TryParse(st[0], out id) || id < 1 || id > listStates.Length || !int.TryParse(st[1], out state))
                            return "usage: liststate ID(1-" + listStates.Length + ") STATE";
                        listStates[id - 1] = state;
                        return "server " + id + " now in state " + state;
                }
            }
            return "unknown command: " + line;
        }

        // ---------------------------------------------------------------- HTTP server list

        void AcceptLoop(TcpListener l, string where)
        {
            while (running)
            {
                Socket s;
                try { s = l.AcceptSocket(); } catch { return; }
                if (where == null) Run(() => ServeHttp(s));
                else
                {
                    Session se = new Session { sock = s, where = where };
                    lock (gate) sessions.Add(se);
                    Run(() => ReadLoop(se));
                }
            }
        }

        void ServeHttp(Socket s)
        {
            try
            {
                using (NetworkStream ns = new NetworkStream(s, true))
                {
                    StringBuilder head = new StringBuilder();
                    int b;
                    while (!head.ToString().EndsWith("\r\n\r\n") && (b = ns.ReadByte()) >= 0) head.Append((char)b);
                    string[] req = head.ToString().Split('\r')[0].Split(' ');
                    string url = req.Length > 1 ? req[1] : "";
                    Log("http GET " + url);
                    int status = 200;
                    string body;
                    if (!url.Split('?')[0].EndsWith("server_list.php")) { status = 404; body = "not found"; }
                    else if (listFail == "http") { status = 503; body = "unavailable"; }
                    else if (listFail == "code") body = "{\"code\":0,\"error\":\"server list unavailable\"}";
                    else body = ServerListJson();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    byte[] hdr = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Error")
                        + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + bytes.Length
                        + "\r\nConnection: close\r\n\r\n");
                    ns.Write(hdr, 0, hdr.Length);
                    ns.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e) { Say("http error: " + e.Message); }
        }

        string ServerListJson()
        {
            string[] names = { "一服", "维护服", "新服" };
            string entries = string.Join(",", names.Select((n, i) => "{\"server_id\":\"" + (i + 1) + "\",\"server_name\":\"" + n
                + "\",\"ip\":\"127.0.0.1\",\"port\":" + AccountPort + ",\"bgp_ip\":\"127.0.0.1\",\"bgp_port\":" + AccountPort
                + ",\"state\":" + listStates[i] + "}"));
            return "{\"code\":1,\"open_tips\":\"新服已开放\\\\n欢迎\",\"update_tips\":\"服务器维护中\\\\n请稍候\",\"server_list\":[" + entries + "]}";
        }

        // ---------------------------------------------------------------- TCP framing

        void ReadLoop(Session s)
        {
            try
            {
                while (running)
                {
                    byte[] head = ReadExact(s.sock, 2);
                    int size = BitConverter.ToUInt16(head, 0);
                    if (size < 4) break;
                    byte[] body = ReadExact(s.sock, size - 2);
                    if (lag > 0) Thread.Sleep(lag);
                    lock (gate) Handle(s, BitConverter.ToInt16(body, 0), new R(body, 2));
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Say(s.where + " bad message: " + e.Message); }
            lock (gate) Close(s);
        }

        static byte[] ReadExact(Socket s, int n)
        {
            byte[] buf = new byte[n];
            for (int got = 0; got < n;)
            {
                int r = s.Receive(buf, got, n - got, SocketFlags.None);
                if (r <= 0) throw new IOException("closed");
                got += r;
            }
            return buf;
        }

        void Close(Session s)
        {
            if (!sessions.Remove(s)) return;
            if (s.inMap) EndGame(s);
            try { s.sock.Close(); } catch { }
            Say(s.where + " connection closed");
        }

        /// <summary>The client's reader loops while 4 bytes wait, so every payload here is at least 2 bytes.</summary>
        void Send(Session s, short cmd, W w)
        {
            byte[] payload = w.ToArray();
            byte[] frame = new byte[4 + payload.Length];
            BitConverter.GetBytes((ushort)frame.Length).CopyTo(frame, 0);
            BitConverter.GetBytes(cmd).CopyTo(frame, 2);
            payload.CopyTo(frame, 4);
            try { s.sock.Send(frame); } catch (Exception e) { Say("send " + cmd + " failed: " + e.Message); }
        }

        void SendUdp(Session s, short cmd, W w)
        {
            byte[] payload = w.ToArray();
            W d = new W().U32(++s.udpSeq).U32(0).U16((ushort)(4 + payload.Length)).U16((ushort)cmd);
            byte[] dg = d.ToArray().Concat(payload).ToArray();
            try { udp.Send(dg, dg.Length, s.udpEp); } catch (Exception e) { Say("udp send failed: " + e.Message); }
        }

        void UdpLoop()
        {
            while (running)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] d;
                try { d = udp.Receive(ref from); }
                catch (SocketException) { continue; }
                catch (ObjectDisposedException) { return; }
                for (int pos = 0; d.Length - pos >= 12;)
                {
                    int size = BitConverter.ToUInt16(d, pos + 8);
                    if (size < 4 || d.Length - pos < 8 + size) break;
                    short cmd = BitConverter.ToInt16(d, pos + 10);
                    R r = new R(d, pos + 12);
                    lock (gate) try
                    {
                        if (cmd == 11)
                        {
                            int sock = r.I32(); r.I32();
                            Log("udp 11 register sock=" + sock);
                            Session s = sessions.FirstOrDefault(x => x.sockId == sock);
                            if (s != null)
                            {
                                s.udpEp = from;
                                SendUdp(s, 11, new W().I32(sock).I32(UdpPort));
                            }
                        }
                        else if (cmd == 12)
                        {
                            int ms = r.I32();
                            Log("udp 12 echo time=" + ms);
                            Session s = sessions.FirstOrDefault(x => from.Equals(x.udpEp));
                            if (s != null) SendUdp(s, 12, new W().I32(ms));
                        }
                        else Log("udp " + cmd + " unknown size=" + size);
                    }
                    catch (Exception e) { Say("udp bad message: " + e.Message); }
                    pos += 8 + size;
                }
            }
        }

        // ---------------------------------------------------------------- messages

        void Handle(Session s, short cmd, R r)
        {
            string w = s.where + " " + cmd;
            switch (cmd)
            {
                case 1001:
                {
                    string name = r.Str(), pw = r.Str(), server = r.Str();
                    Log(w + " account account=" + name + " server=" + server);
                    AccountLogin(s, name, pw);
                    break;
                }
                case 1002:
                {
                    string server = r.FStr(), user = r.FStr(), uid = r.FStr(), ext = r.FStr();
                    Log(w + " assaccount server=" + server + " name=" + user + " uid=" + uid + " ext=" + ext);
                    AccountLogin(s, string.IsNullOrEmpty(uid) ? user : uid, null);
                    break;
                }
                case 1101:
                {
                    uint id = r.U32(), authen = r.U32(), server = r.U32(), version = r.U32();
                    Log(w + " connect idAccount=" + id + " authen=" + authen + " server=" + server + " version=" + version);
                    Account a = accounts.Values.FirstOrDefault(x => x.id == id && x.authen == authen && authen != 0);
                    if (a == null)
                    {
                        Say("connect refused: unknown account or authen");
                        Close(s);
                        break;
                    }
                    s.acc = a;
                    s.sockId = nextSock++;
                    Send(s, 1112, new W().U32(a.id).Str(a.roleName));
                    Send(s, 11, new W().I32(s.sockId).I32(UdpPort));
                    break;
                }
                case 1111:
                {
                    ushort action = r.U16(), idx = r.U16();
                    string name = r.Str();
                    Log(w + " role action=" + action + " idx=" + idx + " name=" + name);
                    if (s.acc == null) break;
                    s.acc.roleName = name;
                    EnterMap(s);
                    break;
                }
                case 1309:
                {
                    uint a = r.U32(), b = r.U32(), c = r.U32();
                    Log(w + " tick user=" + a + " data=" + b + " time=" + c);
                    if (!ticksOff) Send(s, 1309, new W().U32(a).U32(b).U32(c));
                    break;
                }
                case 1301:
                {
                    r.U32();
                    byte mode = r.U8(), step = r.U8();
                    ushort dir = r.U16();
                    Log(w + " move mode=" + mode + " step=" + step + " dir=" + dir);
                    bool stopping = mode == 255 && s.mode != 255;
                    s.mode = mode; s.step = step; s.dir = dir;
                    if (stopping && s.inMap) SendMoves(s, s.mine.Values.Select(b => new[] { b.x, b.y }).ToList());
                    break;
                }
                case 1306:
                {
                    uint id = r.U32();
                    if (r.Left < 12)
                    {
                        ushort act2 = r.U16();
                        Log(w + " action id=" + id + " action=" + act2);
                        break;
                    }
                    uint target = r.U32(), data = r.U32();
                    ushort act = r.U16();
                    Log(w + " action action=" + act + " id=" + id + " target=" + target + " data=" + data);
                    if (!s.inMap) break;
                    if (act == 13) Split(s);
                    else if (act == 14) Spit(s);
                    else if (act == 21) Reborn(s);
                    else if (act == 22) EndGame(s);
                    break;
                }
                case 1120:
                {
                    byte type = r.U8();
                    Log(w + " query type=" + type);
                    if (type == 1)
                        Send(s, 1121, new W().U32(todayBest).U32(storyBest).Str(todayName).Str(storyName));
                    else if (type == 2)
                        SendTime(s);
                    break;
                }
                case 1334:
                {
                    byte type = r.U8(), count = r.U8();
                    r.U16();
                    List<uint> ids = new List<uint>();
                    for (int i = 0; i < count && r.Left >= 4; i++) ids.Add(r.U32());
                    Log(w + " idlist type=" + type + " ids=" + string.Join(",", ids));
                    Thing eater;
                    List<Thing> food = ids.Skip(1).Where(s.foods.ContainsKey).Select(i => s.foods[i]).ToList();
                    if (type == 2 && s.inMap && food.Count > 0 && s.mine.TryGetValue(ids[0], out eater)) Eat(s, eater, food);
                    break;
                }
                default:
                    Log(w + " unknown size=" + r.Left);
                    break;
            }
        }

        /// <summary>
        /// The account rule: while the operator's `refuse on` holds, every login is refused (idAccount 0).
        /// "guest" gets a new account "guestN". A known name must bring the password it first came with (none for 1002).
        /// </summary>
        void AccountLogin(Session s, string name, string password)
        {
            Account a = null;
            string why = null;
            if (refuseAll)
                why = "account refused";
            else
            {
                if (name == "guest") name = "guest" + (nextAccount + 1);
                if (!accounts.TryGetValue(name, out a))
                    accounts[name] = a = new Account { id = ++nextAccount, name = name, password = password };
                else if (a.password != password) { why = "wrong password"; a = null; }
            }
            if (a == null)
            {
                Say("account " + name + " refused: " + why);
                Send(s, 1003, new W().U32(0).U32(0).Str(why).U32(0).Str(name));
                return;
            }
            a.authen = (uint)rnd.Next(1, int.MaxValue);
            Send(s, 1003, new W().U32(a.id).U32(a.authen).Str("127.0.0.1").U32((uint)GamePort).Str(a.name));
        }

        // ---------------------------------------------------------------- the map

        Thing NewThing(byte type, uint w, string name = null, uint owner = 0)
        {
            return new Thing { id = ++nextId, type = type, w = w, name = name, owner = owner,
                x = (float)(1 + rnd.NextDouble() * (MapSize - 2)), y = (float)(1 + rnd.NextDouble() * (MapSize - 2)) };
        }

        void EnterMap(Session s)
        {
            Account a = s.acc;
            s.inMap = true;
            s.mode = 255;
            s.secondsLeft = GameSeconds;
            s.lastRanks = "";
            s.mine.Clear(); s.bots.Clear(); s.foods.Clear(); s.thorns.Clear();
            for (int i = 0; i < BotNames.Length; i++)
                s.bots.Add(NewThing(1, (uint)(1500 + 1000 * i), BotNames[i], ++nextAccount));
            for (int i = 0; i < ThornCount; i++) s.thorns.Add(NewThing(4, 10000));
            for (int i = 0; i < LightCount; i++) { Thing f = NewThing(3, LightWeight); s.foods[f.id] = f; }
            Thing me = NewThing(2, StartWeight, a.roleName, a.id);
            s.mine[me.id] = me;
            foreach (Thing b in s.bots) Best(b.name, b.w, false);

            Send(s, 1330, new W().U32(a.id).Str(a.roleName).U32(BallLook).U32(StartWeight));
            Send(s, 1321, new W().U32(MapId));
            foreach (Thing b in s.bots.Concat(new[] { me })) SendPlayer(s, b);
            foreach (Thing t in s.thorns) SendMonster(s, t, t.id);
            SendLights(s, s.foods.Values.ToList());
            SendRanks(s);
            SendTime(s);
        }

        uint Total(Session s) { return (uint)s.mine.Values.Sum(b => (long)b.w); }

        static float Radius(uint w) { return (float)((Math.Sqrt(w / 100.0 / Math.PI / 2) + 0.2) * 0.18); }

        void TickLoop()
        {
            while (running)
            {
                Thread.Sleep(100);
                lock (gate)
                {
                    foreach (Session s in sessions.Where(x => x.inMap).ToList()) Tick(s, 0.1f);
                }
            }
        }

        void Tick(Session s, float dt)
        {
            s.secondsLeft -= dt;
            if (s.secondsLeft <= 0)
            {
                GameOver(s, MyRank(s));
                return;
            }
            if (s.mode != 255 && s.mine.Count > 0)
            {
                double a = s.dir * Math.PI / 180;
                List<float[]> before = new List<float[]>();
                foreach (Thing b in s.mine.Values)
                {
                    before.Add(new[] { b.x, b.y });
                    float v = Speed(s, b) / 100f * dt;
                    b.x = Math.Max(0, Math.Min(MapSize, b.x + (float)Math.Cos(a) * v));
                    b.y = Math.Max(0, Math.Min(MapSize, b.y + (float)Math.Sin(a) * v));
                }
                SendMoves(s, before);
                foreach (Thing b in s.mine.Values.ToList())
                {
                    float reach = Radius(b.w) + 0.2f;
                    List<Thing> eaten = s.foods.Values.Where(f => (f.x - b.x) * (f.x - b.x) + (f.y - b.y) * (f.y - b.y) < reach * reach).ToList();
                    if (eaten.Count > 0) Eat(s, b, eaten);
                }
            }
            if (++s.tickCount % 10 == 0) SendRanks(s);
        }

        /// <summary>Speed in hundredths of a unit per second: faster with the stick step, slower when heavy.</summary>
        static ushort Speed(Session s, Thing b)
        {
            return (ushort)(100 * (1 + 0.5 * s.step) * Math.Max(0.4, 1 - b.w / 100.0 / 500));
        }

        /// <summary>1302: per ball the position before the step (the client's usTarget) and after it (usSource).</summary>
        void SendMoves(Session s, List<float[]> before)
        {
            List<Thing> balls = s.mine.Values.ToList();
            W w = new W().U8((byte)balls.Count).U8(0).U16(0);
            for (int i = 0; i < balls.Count; i++)
            {
                Thing b = balls[i];
                w.U32(b.id).U8(s.mode).U8(0).U16(Speed(s, b)).U16(s.dir).U16(s.dir)
                 .U16(P(before[i][0])).U16(P(before[i][1])).U16(P(b.x)).U16(P(b.y));
            }
            Send(s, 1302, w);
        }

        static ushort P(float v) { return (ushort)Math.Round(v * 100); }

        void Eat(Session s, Thing ball, List<Thing> eaten)
        {
            foreach (Thing f in eaten) { s.foods.Remove(f.id); ball.w += f.w; }
            SendIdList(s, eaten.Select(f => f.id).ToList());
            Send(s, 1306, Action(ball.id, eaten[0].id, 0, 11));
            SendAttr(s, ball.id, 1, ball.w);
            SendAttr(s, s.acc.id, 1, Total(s));
            Best(s.acc.roleName, Total(s), false);
            List<Thing> fresh = new List<Thing>();
            for (int i = eaten.Count(f => f.type == 3); i > 0; i--) { Thing f = NewThing(3, LightWeight); s.foods[f.id] = f; fresh.Add(f); }
            SendLights(s, fresh);
        }

        void Split(Session s)
        {
            double a = s.dir * Math.PI / 180;
            foreach (Thing b in s.mine.Values.Where(x => x.w >= MinSplitWeight).ToList())
            {
                if (s.mine.Count >= MaxBalls) break;
                b.w /= 2;
                float d = 2 * Radius(b.w);
                Thing n = new Thing { id = ++nextId, type = 2, w = b.w, name = b.name, owner = b.owner,
                    x = Math.Max(0, Math.Min(MapSize, b.x + (float)Math.Cos(a) * d)), y = Math.Max(0, Math.Min(MapSize, b.y + (float)Math.Sin(a) * d)) };
                s.mine[n.id] = n;
                SendAttr(s, b.id, 1, b.w);
                SendPlayer(s, n);
                Send(s, 1306, Action(s.acc.id, n.id, 0, 13));
            }
        }

        void Spit(Session s)
        {
            double a = s.dir * Math.PI / 180;
            foreach (Thing b in s.mine.Values.Where(x => x.w >= MinSplitWeight).ToList())
            {
                b.w -= SporeWeight;
                float d = Radius(b.w) + 0.6f;
                Thing f = new Thing { id = ++nextId, type = 5, w = SporeWeight,
                    x = Math.Max(0, Math.Min(MapSize, b.x + (float)Math.Cos(a) * d)), y = Math.Max(0, Math.Min(MapSize, b.y + (float)Math.Sin(a) * d)) };
                s.foods[f.id] = f;
                SendMonster(s, f, SporeCfg);
                SendAttr(s, b.id, 1, b.w);
                Send(s, 1306, Action(b.id, b.id, 0, 11));
            }
            SendAttr(s, s.acc.id, 1, Total(s));
        }

        /// <summary>A new ball. With its last ball the client dropped the whole scene (SceneManager.RemoveAllPlayer), so the map comes again.</summary>
        void Reborn(Session s)
        {
            if (s.mine.Count > 0) return;
            Thing me = NewThing(2, StartWeight, s.acc.roleName, s.acc.id);
            s.mine[me.id] = me;
            foreach (Thing b in s.bots.Concat(new[] { me })) SendPlayer(s, b);
            foreach (Thing t in s.thorns) SendMonster(s, t, t.id);
            foreach (Thing f in s.foods.Values.Where(f => f.type == 5)) SendMonster(s, f, SporeCfg);
            SendLights(s, s.foods.Values.Where(f => f.type == 3).ToList());
            SendAttr(s, s.acc.id, 1, Total(s));
        }

        /// <summary>Rank by total weight among the player and the map's bots (1 = heaviest).</summary>
        uint MyRank(Session s) { return (uint)(1 + s.bots.Count(b => b.w > Total(s))); }

        void GameOver(Session s, uint rank)
        {
            Send(s, 1306, Action(s.acc.id, 0, rank, 20));
            EndGame(s);
        }

        void EndGame(Session s)
        {
            Best(s.acc.roleName, Total(s), true);
            s.inMap = false;
            s.mode = 255;
            s.mine.Clear();
        }

        void Best(string name, uint w, bool finished)
        {
            if (w > todayBest) { todayBest = w; todayName = name; }
            if (finished && w > storyBest) { storyBest = w; storyName = name; }
        }

        // ---------------------------------------------------------------- writers (field order = client readers)

        static W Action(uint user, uint target, uint data, ushort action)
        {
            return new W().U32(user).U32(target).U32(data).U16(action).U16(0).U16(0).U8(0);
        }

        void SendPlayer(Session s, Thing b)
        {
            Send(s, 1331, new W().U32(b.id).U32(b.owner).U32(0).Str(b.name).U16(P(b.x)).U16(P(b.y)).U32(b.w).U32(BallLook).U16(0));
        }

        void SendMonster(Session s, Thing t, uint owner)
        {
            Send(s, 1332, new W().U32(t.id).U32(owner).U8(t.type).U16(P(t.x)).U16(P(t.y)).U16(0).U32(t.w));
        }

        void SendLights(Session s, List<Thing> lights)
        {
            for (int i = 0; i < lights.Count; i += 100)
            {
                List<Thing> part = lights.Skip(i).Take(100).ToList();
                W w = new W().U8((byte)part.Count).U8(0).U16(0);
                foreach (Thing f in part) w.U32(f.id).U16(P(f.x)).U16(P(f.y));
                Send(s, 1335, w);
            }
        }

        void SendIdList(Session s, List<uint> ids)
        {
            for (int i = 0; i < ids.Count; i += 200)
            {
                List<uint> part = ids.Skip(i).Take(200).ToList();
                W w = new W().U8(1).U8((byte)part.Count).U16(0);
                foreach (uint id in part) w.U32(id);
                Send(s, 1334, w);
            }
        }

        void SendAttr(Session s, uint id, uint type, uint value) { Send(s, 1333, new W().U32(id).U32(type).U32(value).U32(0)); }

        void Notify(Session s, byte type, string text) { Send(s, 1313, new W().U8(type).U8(0).U16(0).FStr(text)); }

        void SendTime(Session s) { Send(s, 1322, new W().U8(5).U8(1).U16(0).U32((uint)Math.Max(0, Math.Ceiling(s.secondsLeft)))); }

        /// <summary>1341, each second: the player's own row (type 1) then the top ten (type 0); lastRank = the row's rank in the previous send.</summary>
        void SendRanks(Session s)
        {
            List<Thing> rows = s.bots.Concat(new[] { new Thing { owner = s.acc.id, name = s.acc.roleName, w = Total(s) } })
                .OrderByDescending(t => t.w).ToList();
            string[] last = s.lastRanks.Split(',');
            s.lastRanks = string.Join(",", rows.Select(t => t.owner));
            Func<Thing, int, W, W> row = (t, i, w) =>
            {
                int was = Array.IndexOf(last, t.owner.ToString()) + 1;
                return w.U32(t.owner).U8((byte)(i + 1)).U8((byte)(was == 0 ? i + 1 : was)).U16(0).Str(t.name);
            };
            int mine = rows.FindIndex(t => t.owner == s.acc.id);
            Send(s, 1341, row(rows[mine], mine, new W().U8(1).U8(1).U16(0)));
            W list = new W().U8(0).U8((byte)Math.Min(10, rows.Count)).U16(0);
            for (int i = 0; i < rows.Count && i < 10; i++) row(rows[i], i, list);
            Send(s, 1341, list);
        }

        // ---------------------------------------------------------------- byte helpers (little-endian)

        /// <summary>Payload writer; Str = fixed 64-byte UTF-8 field, FStr = i16 length + UTF-8.</summary>
        class W
        {
            readonly MemoryStream m = new MemoryStream();
            W Put(byte[] b) { m.Write(b, 0, b.Length); return this; }
            public W U8(byte v) { m.WriteByte(v); return this; }
            public W U16(ushort v) { return Put(BitConverter.GetBytes(v)); }
            public W U32(uint v) { return Put(BitConverter.GetBytes(v)); }
            public W I32(int v) { return Put(BitConverter.GetBytes(v)); }
            public W Str(string v)
            {
                byte[] f = new byte[64];
                byte[] b = Encoding.UTF8.GetBytes(v ?? "");
                Array.Copy(b, f, Math.Min(64, b.Length));
                return Put(f);
            }
            public W FStr(string v)
            {
                byte[] b = Encoding.UTF8.GetBytes(v ?? "");
                return U16((ushort)b.Length).Put(b);
            }
            public byte[] ToArray() { return m.ToArray(); }
        }

        class R
        {
            readonly byte[] d;
            int p;
            public R(byte[] data, int pos) { d = data; p = pos; }
            public int Left { get { return d.Length - p; } }
            public byte U8() { return d[p++]; }
            public ushort U16() { p += 2; return BitConverter.ToUInt16(d, p - 2); }
            public uint U32() { p += 4; return BitConverter.ToUInt32(d, p - 4); }
            public int I32() { p += 4; return BitConverter.ToInt32(d, p - 4); }
            public string Str()
            {
                int n = 0;
                while (n < 64 && d[p + n] != 0) n++;
                string v = Encoding.UTF8.GetString(d, p, n);
                p += 64;
                return v;
            }
            public string FStr()
            {
                int n = U16();
                p += n;
                return Encoding.UTF8.GetString(d, p - n, n);
            }
        }
    }
}
