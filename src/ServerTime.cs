/*
 * Lazily created singleton that holds a server time in milliseconds. Setting TimestampMS starts a
 * repeating TimerHeap timer that adds 30 on each tick, so the value advances locally between
 * server updates.
 */
using UnityEngine;


/// <summary>
/// 服务器时间
/// </summary>
public class ServerTime {
	private static ServerTime instance;

	public uint TimestampForVerify;	//32位时间戳仅用于验证登录时间
	private uint timePlusTimerId = 0;
	private ulong _timestamp = 0;

	public ServerTime() {
	}

	public static ServerTime Instance {
		get {
			if (instance == null) {
				instance = new ServerTime();
			}
			return instance;
		}
	}

	/// <summary>
	/// 32位的时间戳
	/// </summary>
	/// <value>The Timestamp.</value>
	public uint Timestamp {
		get {
			// Whole seconds, truncated; for example, 1234567 ms gives 1234.
			return (uint)(TimestampMS / 1000);
		} 
	}
	
	/// <summary>
	/// 毫秒值
	/// </summary>
	/// <value>The TimestampMS.</value>
	public ulong TimestampMS {
		get {
			return _timestamp;
		}

		set {
			_timestamp = value;

			// 每30毫秒加一次
			TimerHeap.DelTimer(timePlusTimerId);
			timePlusTimerId = TimerHeap.AddTimer(0, 30, () => {
				_timestamp += 30;
			});
		}
	}
}
