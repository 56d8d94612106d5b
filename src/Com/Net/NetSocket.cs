/*
 * Keeps a client's link to one server: a TCP stream of length-prefixed messages plus an optional
 * UDP channel. Connect starts an asynchronous TCP connect whose callback either sets LinkOk and
 * raises NetLinkOk or falls back to RetryConnect, which reconnects or gives up with NetLinkFail,
 * paced by timers that Update counts down by Time.deltaTime. Update also reads complete TCP frames
 * for the data listener and starts recovery when the socket drops. UDP datagrams are read on their
 * own thread, which queues decoded messages under a lock for UpdateUDP to pass to the UDP listener
 * on the caller's thread. Send and SendUDP drop messages while sending is stopped or the link is
 * linking or failed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using Com.He;

namespace Com.Net
{
    class NetSocket : ISocket
	{
		/// <summary>
		/// Buffers for the asynchronous send path; the head entry is the one in flight, and
		/// sendNext removes it once its BeginSend completes. It is locked on itself because
		/// completions arrive on another thread.
		/// </summary>
		private readonly LinkedList<byte[]>	dataList = new LinkedList<byte[]>();
		/// <summary>
		/// Holds the 2-byte frame header, whose value counts the header itself, so the body length
		/// is that value minus 2.
		/// </summary>
		private readonly byte[]		headBuffer;
        private byte[]              bodyBuffer;

		private bool			    isStopSend = false; // 是否停止发送

		private NetDataCallback	    dataCallback = null;

        /// <summary>
        /// 0 while a header is awaited; otherwise the body length the current frame still needs.
        /// </summary>
        private int                 msgLen = 0;
		private NetStatus		    status;

		private NetStatusCallback	statusCallback = null;
		private TcpClient	        tcpClient = null;      
		private UdpClient	        udpClient = null;
		private Thread		        udpThread = null;
		/// <summary>
		/// Highest sequence accepted so far, checked by the receive thread for commands 1000 and
		/// up.
		/// </summary>
		private uint		        udpSequenceRcv = 0;
		/// <summary>
		/// Incremented before each UDP send, so the first datagram carries 1.
		/// </summary>
		private uint		        udpSequenceSnd = 0;
		private NetDataCallback	    dataCallbackUDP = null;
		/// <summary>
		/// Scratch head reused for every UDP packet parsed on the receive thread.
		/// </summary>
		private ST_UDP_PACKET_HEAD  udpHead;
		private byte[]              bodyBufferUDP;
		private int                 msgLenUDP = 0;
		/// <summary>
		/// Target for SendTo; UdpClient.Receive overwrites it with each datagram's sender.
		/// </summary>
		private IPEndPoint          iPEndPointUDP;
		/// <summary>
		/// Passed with NetLinkOk and NetLinkFail so listeners can tell a reconnect from a first
		/// connect; cleared after either.
		/// </summary>
		private bool                isReconnect = false;
		/// <summary>
		/// Gates RetryConnect: set by StartConnect and Reconnect, cleared only when the retry
		/// budget runs out.
		/// </summary>
		private bool                canConnect = false;
		/// <summary>
		/// Seconds until the next attempt may start; Update counts it down and RetryConnect resets
		/// it to tryConnectEachTime.
		/// </summary>
		private float               tryEachTime = 0;
		private int                 tryConnectNum = 0;
		/// <summary>
		/// Remaining retry budget in seconds, counted down by Update and clamped at 0; at 0
		/// RetryConnect gives up.
		/// </summary>
		private float               tryConnectMaxTime;
		/// <summary>
		/// True from an attempt's start until its callback or a resolve or setup failure, so Update
		/// and send start no second attempt meanwhile.
		/// </summary>
		private bool                isConneting = false;
		/// <summary>
		/// Per-command counts and byte totals, filled only when DebugUtils.DEBUG_OPEN_STAT is on,
		/// and printed by OutputFlowStat.
		/// </summary>
		private Dictionary<int, int> msgSendCountDic = new Dictionary<int, int>();
		private Dictionary<int, int> msgSendFlowDic = new Dictionary<int, int>();
		private Dictionary<int, int> msgReceCountDic = new Dictionary<int, int>();
		private Dictionary<int, int> msgReceFlowDic = new Dictionary<int, int>();
		/// <summary>
		/// Filled by the UDP receive thread and drained by UpdateUDP; Enqueue and Dequeue both lock
		/// _syncUDPObj.
		/// </summary>
		private Queue<INetData> udpMsgQueue = new Queue<INetData>();
		private readonly object _syncUDPObj = new object();

        public long msgSendCount {
			get;
			set;
		}
		public long msgReceCount {
			get;
			set;
		}
		public long msgSendErrorCount {
			get;
			set;
		}
		public long msgReceErrorCount {
			get;
			set;
		}
		public long totalSendFlow {
			get;
			set;
		}
		public long totalReceFlow {
			get;
			set;
		}

		public long msgSendCountUDP {
			get;
			set;
		}
		public long msgReceCountUDP {
			get;
			set;
		}
		/// <summary>
		/// Messages delivered by the latest UpdateUDP call; reset to 0 at its start.
		/// </summary>
		public long msgReceCountUDPPF {
			get;
			set;
		}
		public long msgSendErrorCountUDP {
			get;
			set;
		}
		public long msgReceErrorCountUDP {
			get;
			set;
		}
		public long msgAbandonCountUDP {
			get;
			set;
		}
		public long totalSendFlowUDP {
			get;
			set;
		}
		public long totalReceFlowUDP {
			get;
			set;
		}
		public int port {
			get;
			set;
		}
		public string ip {
			get;
			set;
		}
		public int udpport {
			get;
			set;
		}
		private	float tryConnectEachTime = 1.0f;

        public NetSocket()
        {
            headBuffer = new byte[2];		// 缓存2Byte消息头
			udpHead = new ST_UDP_PACKET_HEAD();
			// A 5-second budget until StartConnect or Reconnect sets another.
			tryConnectMaxTime = 5f;
		}

		/// <summary>
		/// A first connect retries every 0.5 s within retryMaxTime seconds. With canRetry false,
		/// failures are not retried: the first one raises NetLinkFail.
		/// </summary>
		public void StartConnect(string ip, int port, bool canRetry = true, float retryMaxTime = 10f) {
			canConnect = true;
			// A budget of 0 sends the first failed attempt into RetryConnect's give-up branch.
			tryConnectMaxTime = canRetry ? retryMaxTime : 0;
			tryConnectEachTime = 0.5f;
			Connect(ip, port);
		}

		/// <summary>
		/// Restarts connecting for tryTime seconds with attempts spaced 1 second apart. Zeroing
		/// tryEachTime lets the RetryConnect below start an attempt at once instead of waiting one
		/// spacing interval.
		/// </summary>
		public void Reconnect(float tryTime) {
			lock (dataList) {
				dataList.Clear();	// 清空发送队列
			}

			isReconnect = true;
			canConnect = true;
			tryConnectMaxTime = tryTime;
			tryConnectEachTime = 1.0f;

			tryEachTime = 0;
			RetryConnect();
		}

		protected void Connect(string _ip, int _port) {
			// Sends are dropped from here until ConnectCallBack succeeds.
			isStopSend = true;
			if (tcpClient != null) {
				if (tcpClient.Client != null) {
					tcpClient.Client.Close();
				}
				if (tcpClient != null) {
					tcpClient.Close();
				}
				tcpClient = null;
			}
			// With tcpClient just set to null, this check always passes.
			if (!IsConnected()) {
				try {
					tryConnectNum ++;
					isConneting = true;
					setNetStatus(NetStatus.Linking);
					ip = _ip;
					port = _port;
					IPAddress ipObj;
	                // A host name is resolved through DNS to its first address. On failure status
	                // stays Linking with isConneting false, so Update, seeing no link, calls
	                // RetryConnect again.
	                if (!IPAddress.TryParse(_ip, out ipObj))
	                {
						try{
							ipObj = Dns.GetHostEntry(_ip).AddressList[0];
						}catch(Exception ex){
							isConneting = false;
							OutLog.Important("dns 解析失败：" + _ip + " " +  ex);
							return;
						}
	                }
	                else
	                {
	                    ipObj = IPAddress.Parse(_ip);
	                }
					IPEndPoint point = new IPEndPoint(ipObj, _port);
					OutLog.Important("game start:try connect to server["+point+"],"+status+",try num="+tryConnectNum);
					tcpClient = new TcpClient();
					// NoDelay turns off Nagle's algorithm so small messages go out at once; the
					// 5000 ms timeouts apply to the blocking Send and Receive calls used
					// elsewhere.
					tcpClient.NoDelay = true;
					tcpClient.SendTimeout = 5000;
					tcpClient.ReceiveTimeout = 5000;
					if (tcpClient.Client != null) {
						tcpClient.Client.ReceiveBufferSize = 1024 * 100;
					}
					else {
						tcpClient.ReceiveBufferSize = 1024 * 100;
					}
					// A fresh socket matching the resolved address family replaces (and closes)
					// the one TcpClient made, so IPv6 addresses can connect too.
					tcpClient.Client.Close();
					tcpClient.Client = new Socket(ipObj.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					tcpClient.Client.ReceiveBufferSize = 1024 * 100;
					// Completes in ConnectCallBack on another thread, with this instance as the
					// state.
					tcpClient.BeginConnect(_ip, port, ConnectCallBack, this);
				}
				catch (Exception ex) {
					isConneting = false;
					OutLog.Important("game start: connect server fail,try num="+tryConnectNum+",error="+ex);
				}
			}
		}

        /// <summary>
        /// Replaces any UDP socket and receive thread with new ones aimed at the given host and
        /// port, and drops queued messages. If World.main.regsock is positive, a registration
        /// message goes out over UDP before the receive thread starts.
        /// </summary>
        public void ConnectUDP(string _ip, int _port)
        {
			if (udpThread != null) {
				udpThread.Abort();
				udpThread = null;
			}
			if (udpClient != null) {
				if (udpClient.Client != null) {
					udpClient.Client.Close();
				}
				if (udpClient != null) {
					udpClient.Close();
				}
				udpClient = null;
			}
			udpMsgQueue.Clear();
			try {
				udpport = _port;
				IPAddress ipObj;
                if (!IPAddress.TryParse(_ip, out ipObj))
                {
					try{
						ipObj = Dns.GetHostEntry(_ip).AddressList[0];
					}catch(Exception ex){
						isConneting = false;
						OutLog.Important("dns 解析失败：" + _ip + " " +  ex);
						return;
					}
                }
                else
                {
                    ipObj = IPAddress.Parse(_ip);
                }

				iPEndPointUDP = new IPEndPoint(ipObj, _port);
				udpClient = new UdpClient();
				udpClient.Client.Close();
				udpClient.Client = new Socket(ipObj.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
				udpClient.Client.ReceiveBufferSize = 1024 * 100;
				if (World.main.regsock > 0) {
					MsgSocket.Send_MsgSocket_UDP(World.main.regsock);
				}

				// UDPReceiveMsg loops until udpClient is gone; Close and the next ConnectUDP abort
				// it.
				udpThread = new Thread(UDPReceiveMsg);
				udpThread.Start();
			}
			catch (Exception e) {
				OutLog.Important ("game start: connect server UDP fail, error=" + e);
			}
        }

        [MethodImpl(MethodImplOptions.Synchronized)]   // the connect callback's thread and Update's retry take turns
        protected void RetryConnect()
        {
			if (!canConnect) {
				return;
			}
			// Once the budget is spent, Close sets LinkFail and NetLinkFail carries isReconnect.
			// Otherwise an attempt starts only when the spacing timer has run out; e.g.
			// StartConnect(ip, port) allows attempts about every 0.5 s until Update has taken 10 s
			// off the budget.
			if (tryConnectMaxTime > 0) {
				if (tryEachTime <= 0) {
					// During a server change the server picked in LoginView is dialled instead of
					// the last ip and port, and the login state returns to Idle so this happens
					// once.
					if (World.AccountLoginState == LoginState.ChangeServer && Singleton<LoginView>.Instance != null 
						&& Singleton<LoginView>.Instance.selectServerInfo != null) {
						World.AccountLoginState = LoginState.Idle;			// 账号空闲
						World.bPhoneInfoSent = false;
						Connect(Singleton<LoginView>.Instance.selectServerInfo.ip, Singleton<LoginView>.Instance.selectServerInfo.port);
					}
					else {
						Connect(ip, port);
					}
					tryEachTime = tryConnectEachTime;
				}
			}
			else {
                Close ();
				EventDispatcher.TriggerEvent<bool>(NetEvent.NetLinkFail, isReconnect);
				isReconnect = false;
                canConnect = false;
			}
		}

		public void Send(MemoryStream msdata, Int16 cmdId) {
			// Nothing is queued: messages sent while stopped, linking or failed are lost.
			if (isStopSend || status == NetStatus.LinkFail || status == NetStatus.Linking) {
				return;
			}
			send(NetData.Encode(msdata, cmdId), cmdId);
		}

		public void SendUDP(MemoryStream msdata, Int16 cmdId) {
			if (isStopSend || status == NetStatus.LinkFail || status == NetStatus.Linking) {
				return;
			}
			// The sequence advances even when sendUDP then drops the datagram for lack of a UDP
			// socket. UDP sending also depends on the TCP link state checked above.
			sendUDP(NetData.EncodeUDP(msdata, cmdId, ++udpSequenceSnd), cmdId);
		}

		/// <summary>
		/// Starts an asynchronous send of one buffer, passing the buffer as state; SendCallBack
		/// completes it and sendNext moves on. Without a link it closes the connection instead.
		/// </summary>
		void sendAnsy(byte[] data) {
			if (IsConnected()) {
				try {
					tcpClient.Client.BeginSend(data, 0, data.Length, SocketFlags.None, SendCallBack, data);
				}
				catch (Exception ex) {
					OutLog.Info(this, "NetSocket.sendAnsy()-close()：发送数据出错，错误：" + ex);
					msgSendErrorCount ++;
				}
			}
			else {
				OutLog.Info(this, "NetSocket.sendAnsy()-close()：网络未连接,关闭网络请重新连接");
				Close();
			}
		}

		/// <summary>
		/// Called after a send completes: drops the finished head and starts the next buffer, so at
		/// most one BeginSend from this queue is outstanding.
		/// </summary>
		private void sendNext() {
			lock (dataList) {
				dataList.RemoveFirst();
				if (dataList.Count > 0) {
					sendAnsy(dataList.First.Value);
				}
			}
		}

		public bool IsConnected()
		{
			// Needs both a connected socket and LinkOk status, so it is false while Linking even
			// if the socket has already connected.
			return tcpClient != null && tcpClient.Client != null && tcpClient.Client.Connected && status == NetStatus.LinkOk;
		}

		/// <summary>
		/// Only checks that a UDP socket exists; UDP has no connected state.
		/// </summary>
		public bool IsConnectedUDP()
		{
			return udpClient != null && udpClient.Client != null;
		}

		/// <summary>
		/// Tears down TCP, the UDP thread and socket, and queued UDP messages, then reports
		/// LinkTimeout or LinkFail through the status listener. Partial frames are dropped so a new
		/// connection starts reading at a header. canConnect is left as it is, so Update may still
		/// retry.
		/// </summary>
		public void Close(bool isTimeout = false) {
			if (tcpClient != null) {
				if (tcpClient.Client != null) {
					tcpClient.Client.Close();
				}
				if (tcpClient != null) {
					tcpClient.Close();
				}
				tcpClient = null;
			}

			if (udpThread != null) {
				udpThread.Abort();
				udpThread = null;
			}

			if (udpClient != null) {
				if (udpClient.Client != null) {
					udpClient.Client.Close();
				}
				if (udpClient != null) {
					udpClient.Close();
				}
				udpClient = null;
			}
			udpMsgQueue.Clear();
			World.main.regsock = -1;			// udp发送注册协议
			if (isTimeout) {
				setNetStatus(NetStatus.LinkTimeout);
			}
			else {
				setNetStatus(NetStatus.LinkFail);
			}
			
			tryConnectNum = 0;
			bodyBuffer = null;
            msgLen = 0;
			bodyBufferUDP = null;
			msgLenUDP = 0;
		}
		
		public void SetStatusListener(NetStatusCallback listener)
		{
			statusCallback = listener;
		}

		public void SetDataListenner(NetDataCallback listener)
		{
			dataCallback = listener;
		}

		public void SetDataListennerUDP(NetDataCallback listener)
		{
			dataCallbackUDP = listener;
		}

		/// <summary>
		/// Runs on the thread completing BeginConnect. On success it clears stale queued sends,
		/// sets LinkOk and raises NetLinkOk; a socket that did not connect, or any exception, goes
		/// to RetryConnect with the remaining budget.
		/// </summary>
		private void ConnectCallBack(System.IAsyncResult asyncresult)
		{
			NetSocket socket = asyncresult.AsyncState as NetSocket;
			try{
				if(socket.tcpClient != null && socket.tcpClient.Client != null && socket.tcpClient.Client.Connected)
				{
					isStopSend = false;
					socket.tcpClient.EndConnect(asyncresult);
					socket.msgLen = 0;
					lock(dataList){
						dataList.Clear();	// 清空发送队列
					}
					socket.setNetStatus(NetStatus.LinkOk);
					// Still connecting until now, so the main thread's Update does not connect again.
					socket.isConneting = false;
					OutLog.Important("game start:connected to server "+socket.ip+","+status+",try num="+socket.tryConnectNum);
                    EventDispatcher.TriggerEvent<bool>(NetEvent.NetLinkOk, isReconnect);
					isReconnect = false;
					socket.tryConnectNum = 0;
				}else{
					socket.isConneting = false;
					OutLog.Important("game start:connect to server "+socket.ip+" fail,try num="+socket.tryConnectNum);
					socket.RetryConnect();
				}
			}catch(Exception e){
				socket.isConneting = false;
				OutLog.Important("game start:connect to server "+socket.ip+" error,try num="+socket.tryConnectNum+",error="+e.Message);
				socket.RetryConnect();
			}
		}

		/// <summary>
		/// On failure sendNext is not called, so the failed buffer stays first in dataList.
		/// </summary>
		private void SendCallBack(System.IAsyncResult asyncresult)
		{
			byte[] obj = asyncresult.AsyncState as byte[];
			try{
				int n = tcpClient.Client.EndSend(asyncresult); 
				sendNext();
			}catch(Exception e){
				OutLog.Info (this, "NetSocket.SendCallBack()-close()： 发送数据失败，" + e);
			}
		}

        public void StopSend() 
        {
            isStopSend = true;
        }

		/// <summary>
		/// Writes the whole frame with a blocking Send on the calling thread. If the link is down
		/// but status still says LinkOk, the drop is new: the socket is closed and NetTryReconnect
		/// raised before a retry is tried.
		/// </summary>
		private void send(byte[] data, Int16 cmdId) {
			if (IsConnected())
			{
				try
				{
					tcpClient.Client.Send(data);
					msgSendCount ++;
					if (DebugUtils.DEBUG_OPEN_STAT) {
						totalSendFlow += data.Length;
						if (msgSendCountDic.ContainsKey(cmdId)) {
							msgSendCountDic[cmdId] ++;
							msgSendFlowDic[cmdId] += data.Length;
						}
						else {
							msgSendCountDic[cmdId] = 1;
							msgSendFlowDic[cmdId] = data.Length;
						}
					}
				}
				catch (Exception e) {
					OutLog.Info(this, "NetSocket.send()-close()： 数据发送异常,协议：" + cmdId + "，错误信息：" + e);
					msgSendErrorCount ++;
				}
			}
			else {
					if (status == NetStatus.LinkOk) {
					OutLog.Info(this, "NetSocket.Update()-close():Socket已断开连接，关闭Socket");
					Close(false);
					EventDispatcher.TriggerEvent(NetEvent.NetTryReconnect);
				}
				if (!isConneting) {
					RetryConnect();
				}
			}
		}

		private void sendUDP(byte[] data, Int16 cmdId) {
			if (IsConnectedUDP()) {
				try
				{
					udpClient.Client.SendTo (data, iPEndPointUDP);
					msgSendCountUDP ++;
					if (DebugUtils.DEBUG_OPEN_STAT) {
						totalSendFlowUDP += data.Length;
					}
				}
				catch (Exception e) {
					OutLog.Info(this, "NetSocket.sendudp()-close()： 数据发送异常,协议：" + cmdId + "，错误信息：" + e);
				}
			}
		}

		/// <summary>
		/// The status listener runs synchronously on whichever thread changes the status, including
		/// the connect callback's.
		/// </summary>
		private void setNetStatus(NetStatus netStatus)
		{
			status = netStatus;

			if (statusCallback != null)
			{
				statusCallback(netStatus);
			}
		}

        /// <summary>
        /// Counts both retry timers down while connecting is allowed, then either reads frames or
        /// starts recovery.
        /// </summary>
        public void Update()
        {
			if (canConnect) {
				tryConnectMaxTime -= Time.deltaTime;
				tryEachTime -= Time.deltaTime;
				if (tryConnectMaxTime < 0) {
					tryConnectMaxTime = 0;
				}
			}

			if (IsConnected()) {
				// A header is read with a whole shortest message (4 bytes) there, a body once all of it is.
				while (IsConnected() && tcpClient.Client.Available >= (msgLen > 0 ? msgLen : 4)) {
					if (msgLen == 0) {
						tcpClient.Client.Receive(headBuffer);

						// 解析头信息
                        msgLen = NetUtils.Byte2Int16(headBuffer, 0);
						// e.g. a header value of 10 gives msgLen 8, and the 8-byte body is read
						// once 8 bytes are available.
						msgLen -= 2;
						// A header below 2 cannot count itself, so the stream is treated as
						// corrupt: the link is closed and NetTryReconnect raised.
						if (msgLen < 0) {
							OutLog.Info(this, "NetSocket.Update()-close():消息长度错误(" + msgLen + ")，关闭Socket");
							Close(false);
							EventDispatcher.TriggerEvent(NetEvent.NetTryReconnect);
							break;
						}
                        bodyBuffer = new byte[msgLen];
                    } else if (tcpClient.Client.Available >= msgLen && msgLen > 0)
                    {
						int bodylen = bodyBuffer.Length;
						tcpClient.Client.Receive(bodyBuffer);

                        NetData msg = new NetData(bodyBuffer);

						// Listener exceptions are logged, so one failing handler does not stop
						// later frames or leave msgLen unreset.
						if(dataCallback!=null){
							try{
								dataCallback(msg);
							}catch(Exception e){
								UnityEngine.Debug.LogError(e);
							}
						}

						if (DebugUtils.DEBUG_OPEN_STAT) {
							totalReceFlow += bodylen;
							if (msgReceCountDic.ContainsKey(msg.cmd)) {
								msgReceCountDic[msg.cmd] ++;
								msgReceFlowDic[msg.cmd] += bodylen;
							}
							else {
								msgReceCountDic[msg.cmd] = 1;
								msgReceFlowDic[msg.cmd] = bodylen;
							}
						}

                        bodyBuffer = null;
						msgReceCount ++;
                        msgLen = 0;
                    } else {
						break;
					}
                }
			} else {
				// The socket dropped while status still said LinkOk: this is reported once,
				// because Close moves status to LinkFail and later calls skip this block.
				if (status == NetStatus.LinkOk) {
					OutLog.Info(this, "NetSocket.Update()-close():Socket已断开连接，关闭Socket");
					Close(false);
					EventDispatcher.TriggerEvent(NetEvent.NetTryReconnect);
				}
				if (!isConneting) {
					RetryConnect();
				}
			}
        }

#region udp

		/// <summary>
		/// Drains every message the receive thread queued, calling the UDP listener for each on the
		/// caller's thread; listener exceptions are logged and draining continues.
		/// </summary>
		public void UpdateUDP() {
			msgReceCountUDPPF = 0;
			while (udpMsgQueue.Count > 0) {
				INetData msg;
				lock(_syncUDPObj){
					msg = udpMsgQueue.Dequeue();
				}
				msgReceCountUDPPF ++;
				if (dataCallbackUDP != null){
					try{
						dataCallbackUDP(msg);
					}catch(Exception e){
						UnityEngine.Debug.LogError(e);
					}
				}
			}
		}

		/// <summary>
		/// Blocks for each datagram, which may hold several packets back to back: an 8-byte head
		/// (sequence, reserved), a 2-byte length counting itself, then a body starting with a
		/// 2-byte command. Errors are logged and the loop goes on; it exits once udpClient is null.
		/// </summary>
		private void UDPReceiveMsg() {
			while (true) {
				try {
					if (!IsConnectedUDP()) {
						break;
					}
					byte[] udpData = udpClient.Receive (ref iPEndPointUDP);
					int readPos = 0;
					int length = udpData.Length;
					while (length >= (NetUDPDef.UDP_PACKET_HEAD_SIZE + 4)) {
						udpHead.dwSequence = NetUtils.Byte2UInt32(udpData, readPos);
						udpHead.dwReserved = NetUtils.Byte2UInt32(udpData, readPos + 4);
						msgLenUDP = NetUtils.Byte2Int16(udpData, readPos + NetUDPDef.UDP_PACKET_HEAD_SIZE);
						// A length below 2 or one running past the datagram's end stops parsing;
						// the remainder is counted as abandoned.
						if (msgLenUDP < 2 || length < NetUDPDef.UDP_PACKET_HEAD_SIZE + msgLenUDP) {
							break;
						}
						msgLenUDP -= 2;

						int cmd = NetUtils.Byte2Int16(udpData, readPos + NetUDPDef.UDP_PACKET_HEAD_SIZE + 2);
						// Commands below 1000 are taken regardless of order, and an older one leaves
						// the last accepted sequence where it is. Others must carry a sequence newer
						// than that, so late or repeated packets only raise the error count.
						if (cmd < 1000 || udpHead.dwSequence > udpSequenceRcv) {
							msgReceCountUDP ++;
							bodyBufferUDP = new byte[msgLenUDP];
							Array.Copy (udpData, readPos + NetUDPDef.UDP_PACKET_HEAD_SIZE + 2, bodyBufferUDP, 0, msgLenUDP);
							udpSequenceRcv = Math.Max(udpSequenceRcv, udpHead.dwSequence);
							NetData msg = new NetData(bodyBufferUDP);
							// Echo replies are handled right here on the receive thread, not
							// queued.
							if (cmd == NetUDPDef.INNERMSG_ECHO) {
								MsgEcho.Get_MsgEcho_UDP (msg);
							}
							else {
								lock(_syncUDPObj){
									udpMsgQueue.Enqueue (msg);
								}
							}
							bodyBufferUDP = null;
						}else {
							msgReceErrorCountUDP ++;
						}

						// 解包循环
						int unpackSize = NetUDPDef.UDP_PACKET_HEAD_SIZE + 2 + msgLenUDP;
						length -= unpackSize;
						readPos += unpackSize;
						if (DebugUtils.DEBUG_OPEN_STAT) {
							totalReceFlowUDP += unpackSize;
						}
					}
					udpData = null;
					if (length > 0) {
						msgAbandonCountUDP ++;			// 超过一个udp包的数据丢弃(因为不可分割拼接)
					}
				} catch (Exception e) {
					OutLog.Important ("NetSocket.UDPReceiveMsg() error = " + e);
				}
			}
		}

#endregion

		/// <summary>
		/// Logs the 15 commands with the most messages received, then the 15 most sent, each row
		/// giving rank, command, count and bytes; the lists are empty when stats were off.
		/// </summary>
		public void OutputFlowStat() {
			List<KeyValuePair<int, int>> readMsgInfoList = new List<KeyValuePair<int,int>>(msgReceCountDic);
			readMsgInfoList.Sort((s1, s2) => { return s2.Value.CompareTo(s1.Value); });
			string str = "接收：\n";
			int count = 0;
			int maxShow = 15;
			foreach (KeyValuePair<int, int> temp in readMsgInfoList) {
				count ++;
				str += count + "\t" + temp.Key + "\t" + temp.Value + getTab(temp.Value.ToString()) + msgReceFlowDic[temp.Key] + "\n";
				if (count >= maxShow) {
					break;
				}
			}

			readMsgInfoList = new List<KeyValuePair<int,int>>(msgSendCountDic);
			readMsgInfoList.Sort((s1, s2) => { return s2.Value.CompareTo(s1.Value); });
			str += "发送：\n";
			count = 0;
			foreach (KeyValuePair<int, int> temp in readMsgInfoList) {
				count ++;
				str += count + "\t" + temp.Key + "\t" + temp.Value + getTab(temp.Value.ToString()) + msgSendFlowDic[temp.Key] + "\n";
				if (count >= maxShow) {
					break;
				}
			}

			OutLog.Important ("outputFlowStat:\n" + str);
		}

		/// <summary>
		/// Counts under four digits get an extra tab to keep the bytes column aligned.
		/// </summary>
		private string getTab(String countText){
			if (countText.Length < 4) {
				return "\t\t";
			} else {
				return "\t";
			}
		}
	}

	/// <summary>
	/// Eight bytes on the wire, matching UDP_PACKET_HEAD_SIZE.
	/// </summary>
	public class ST_UDP_PACKET_HEAD {
		public uint dwSequence;
		public uint dwReserved;
		public ST_UDP_PACKET_HEAD() {}
	}

	public class MSG_HEADER {
		public ushort usSize;
		public ushort usType;
		public MSG_HEADER() {}
	}

	class NetUDPDef {
		public const int UDP_PACKET_HEAD_SIZE = 8;//(4+4);

		public const int INNERMSG_SOCKET = 11;
		public const int INNERMSG_ECHO = 12;		// UDP测试连接

		public const int INNERMSG_UDP_LIMIT = 50;		// 控制UDP包收包间隔时间
	}
}
