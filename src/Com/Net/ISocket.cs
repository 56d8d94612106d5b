/*
 * Contract for a connection with a main path and a separate UDP path, each with its own counters
 * for messages, errors and bytes. Payloads go out as a MemoryStream tagged with a short command
 * id, and incoming data is delivered through registered status and data callbacks. Each path has
 * its own connect, send, data-listener and update members.
 */
using System.IO;

namespace Com.Net
{
	public interface ISocket
	{
		string ip { get; set; }

		int port { get; set; }

		long msgSendCount { get; set; }

		long msgReceCount { get; set; }

		long msgSendErrorCount { get; set; }

		long msgReceErrorCount { get; set; }

		long totalSendFlow { get; set; }

		long totalReceFlow { get; set; }

		long msgSendCountUDP { get; set; }

		long msgReceCountUDP { get; set; }

		long msgReceCountUDPPF { get; set; }

		long msgSendErrorCountUDP { get; set; }

		long msgReceErrorCountUDP { get; set; }

		long msgAbandonCountUDP { get; set; }

		long totalSendFlowUDP { get; set; }

		long totalReceFlowUDP { get; set; }

		bool IsConnected();

		/// <summary>
		/// When only ip and port are passed, canRetry defaults to true and retryMaxTime to 5.
		/// </summary>
		void StartConnect(string ip, int port, bool canRetry = true, float retryMaxTime = 5f);

		void Reconnect(float tryTime);

		void Send(MemoryStream msdata, short cmd);

		/// <summary>
		/// The UDP endpoint is given apart from StartConnect, so both paths can target different
		/// addresses.
		/// </summary>
		void ConnectUDP(string _ip, int _port);

		void SendUDP(MemoryStream msdata, short cmd);

		void SetStatusListener(NetStatusCallback listener);

		void SetDataListenner(NetDataCallback callback);

		void SetDataListennerUDP(NetDataCallback callback);

		void Close(bool isTimeout = false);

		void Update();

		void UpdateUDP();

		void StopSend();

		void OutputFlowStat();
	}
}
