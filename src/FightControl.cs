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
		NetManager.Instance.AddCmd (1321, MsgMapInfo.Get_MsgMapInfo);
		NetManager.Instance.AddCmd (1333, MsgRoleAtrrib.Get_MsgRoleAttri);
		NetManager.Instance.AddCmd (1331, MsgPlayer.Get_MsgPlayer);
		NetManager.Instance.AddCmd (1302, MsgMoveEx.Get_MsgMoveEx);
		NetManager.Instance.AddCmd (1332, MsgMonster.Get_MsgMonster);
		NetManager.Instance.AddCmd (1312, (data) => {
		});
		NetManager.Instance.AddCmd (1322, MsgDataArray.Get_MsgDataArray);
		NetManager.Instance.AddCmd (1334, MsgLdList.Get_MsgIdList);
		NetManager.Instance.AddCmd (1335, MsgLightPoint.Get_MsgLightList);
		NetManager.Instance.AddCmd (1341, MsgGameOrder.Get_MsgGameOrder);
		NetManager.Instance.AddCmd (1313, MsgNotify.Get_MsgNotify);

		NetManager.Instance.AddCmdUDP (11, MsgSocket.Get_MsgSocket_UDP);
		NetManager.Instance.AddCmdUDP (1302, MsgMoveEx.Get_MsgMoveEx);
	}
}
