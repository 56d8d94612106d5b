/*
 * An empty controller: its constructor and network listener hook do nothing.
 */
using UnityEngine;
using Com.Data;
using Com.Net;

public class MapControl : BaseControl<MapControl>
{
	#region Init
	public MapControl()
	{

	}
	#endregion

	#region NetListener
	protected override void NetListener()
	{

	}
	#endregion
}
