/*
 * Picks gateway URLs according to AppStart.ServerType and fetches the server list in a coroutine
 * that reports through success or failure callbacks.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using Com.SDK;

public static class HttpUtils
{

    public static string LoadAndPlayResourcePath = "http://172.16.10.88:8085/ccdzz/StreamingAssets";

    public static string LOGIN_URLX
    {
        get
        {
            // ServerType 1 selects the main host, and any other value falls through to the
            // alternative host.
            if (AppStart.ServerType == 1)
            {
                return "http://s1001.game-main.example/gate/login.cgi";
            }
            return "http://s1001.game-alt.example/gate/login.cgi";
        }
    }

    public static string SERVER_URLX
    {
        get
        {
            if (AppStart.ServerType == 1)
            {
                return "http://s1001.game-main.example/gate/select.cgi";
            }
            return "http://s999.game-alt.example/gate/select.cgi";
        }
    }

    public static string SERVER_LIST_URLX
    {
        get
        {
            // Editor runs always get the development list; on devices both branches below return
            // the same address.
            if (
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                return "http://dev1.game-dev.example/gate/server_list.php";
            }
      
            if (AppStart.ServerType == 1)
            {
                return "http://s1001.game-list.example/server_list.php";
            }
            return "http://s1001.game-list.example/server_list.php";
        }
    }

	/// <summary>
	/// Must be driven by StartCoroutine; once the request finishes, one of onDone or onFail is
	/// invoked.
	/// </summary>
	public static IEnumerator GetServerList(string Url, Action<string> onDone, Action<string> onFail)
	{
        OutLog.Important("LoadServerList:" + Application.platform, false);

        OutLog.Important("LoadServerList:" + Url, false);

		WWW downLoader = new WWW(Url);

		yield return downLoader;

		if(downLoader.error != null)
		{
			onFail(downLoader.error);

			downLoader.Dispose();

			yield break;
		}
		// The body is decoded as UTF-8 text, and the downloader is disposed only after onDone
		// returns.
		string serverInfo = Encoding.UTF8.GetString(downLoader.bytes);

		onDone.Invoke(serverInfo);
		
		downLoader.Dispose();
		
	}
}
