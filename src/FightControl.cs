/*
 * Registers fight-related network message handlers with NetManager while the control sets up its
 * listeners. Each message id is mapped to its parser. Most handlers are registered for the main
 * connection; the socket message and the move message are also registered for UDP.
 */
using UnityEngine;

using Com.Net;

/// <summary>
/// 战斗控制器
/// </summary>
public class FightControl : BaseControl<FightControl> {
	private static NetDataCallback ae;

	protected override void NetListener() {
		base.NetListener ();

		//地图数据
		NetManager.Instance.AddCmd (NetworkDef.MSG_MAPINFO, MsgMapInfo.Get_MsgMapInfo);
		NetManager.Instance.AddCmd (NetworkDef.MSG_ROLEATTRIB, MsgRoleAtrrib.Get_MsgRoleAttri);
		NetManager.Instance.AddCmd (NetworkDef.MSG_PLAYER, MsgPlayer.Get_MsgPlayer);
		NetManager.Instance.AddCmd (NetworkDef.MSG_MOVE_EX, MsgMoveEx.Get_MsgMoveEx);
		NetManager.Instance.AddCmd (NetworkDef.MSG_MONSTER, MsgMonster.Get_MsgMonster);
		// Talk messages get an empty handler, so they are received and discarded.
		NetManager.Instance.AddCmd (NetworkDef.MSG_TALK, (data) => {
		});
		NetManager.Instance.AddCmd (NetworkDef.MSG_DATAARRAY, MsgDataArray.Get_MsgDataArray);
		NetManager.Instance.AddCmd (NetworkDef.MSG_ID_LIST, MsgLdList.Get_MsgIdList);
		NetManager.Instance.AddCmd (NetworkDef.MSG_LIGHTPOINTS, MsgLightPoint.Get_MsgLightList);
		NetManager.Instance.AddCmd (NetworkDef.MSG_GAMEORDER, MsgGameOrder.Get_MsgGameOrder);
		NetManager.Instance.AddCmd (NetworkDef.MSG_NOTIFY, MsgNotify.Get_MsgNotify);

		NetManager.Instance.AddCmdUDP (NetUDPDef.INNERMSG_SOCKET, MsgSocket.Get_MsgSocket_UDP);
		// Movement is parsed by the same handler whichever transport delivers it.
		NetManager.Instance.AddCmdUDP (NetworkDef.MSG_MOVE_EX, MsgMoveEx.Get_MsgMoveEx);
	}
}
