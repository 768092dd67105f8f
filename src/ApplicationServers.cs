/*
 * Maps each server role to a URL for a release and a debug environment, with both tables filled
 * the first time a lookup runs. Callers ask GetServer for a role. The one-argument overload
 * follows the static useDebugServer switch, and the other takes the choice explicitly. Both tables
 * are static dictionaries shared by every caller in the process.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplicationServers
{
	/// <summary>
	/// NONE is a sentinel with no URL in either table, so GetServer reports it instead of looking
	/// it up.
	/// </summary>
	public enum Servers
	{
		NONE
		, ExportZip
		, WebBase
		, WebNewsJson
		, WebContentJson
		, GameScoreBest
		, GameScoreSave
		, PlayerRegister
		, PlayerInfo
		, CloudAnim
		, Stats
		, BrarilixApi
		, PushNotification
	}

	/// <summary>
	/// This is the default that GetServer(Servers) reads, so changing it affects every later call
	/// that does not pass its own flag.
	/// </summary>
	public static bool useDebugServer = false;

	private static Dictionary<Servers, string> AppServersRelease = new Dictionary < Servers, string>();
	private static Dictionary<Servers, string> AppServersDebug = new Dictionary < Servers, string>();

	/// <summary>
	/// Guards InitServers so the Add calls run only once; Dictionary.Add throws on a key that is
	/// already present.
	/// </summary>
	private static bool isInit = false;

	// Use this for initialization
	public static void InitServers()
	{

		if (isInit)
			return;

		AppServersRelease.Add(Servers.ExportZip, "http://www.service.example/export");
		AppServersDebug.Add(Servers.ExportZip, "http://dev.service.example/export");

		AppServersRelease.Add(Servers.WebBase, "http://www.service.example/");
		AppServersDebug.Add(Servers.WebBase, "http://dev.service.example/");

		AppServersRelease.Add(Servers.WebNewsJson, "http://www.service.example/services/getNews.php");
		AppServersDebug.Add(Servers.WebNewsJson, "http://dev.service.example/services/getNews.php");

		AppServersRelease.Add(Servers.WebContentJson, "http://www.service.example/services/getContents.php");
		AppServersDebug.Add(Servers.WebContentJson, "http://dev.service.example/services/getContents.php");

		AppServersRelease.Add(Servers.GameScoreBest, "http://www.service.example/services/getBestScores.php");
		AppServersDebug.Add(Servers.GameScoreBest, "http://dev.service.example/services/getBestScores.php");

		AppServersRelease.Add(Servers.GameScoreSave, "http://www.service.example/services/SaveScore.php");
		AppServersDebug.Add(Servers.GameScoreSave, "http://dev.service.example/services/SaveScore.php");

		AppServersRelease.Add(Servers.PlayerRegister, "http://www.service.example/services/SetPlayer.php");
		AppServersDebug.Add(Servers.PlayerRegister, "http://dev.service.example/services/SetPlayer.php");

		AppServersRelease.Add(Servers.PlayerInfo, "http://www.service.example/services/getPlayer.php");
		AppServersDebug.Add(Servers.PlayerInfo, "http://dev.service.example/services/getPlayer.php");

		AppServersRelease.Add(Servers.PushNotification, "http://www.service.example/services/RegisterNotificationDevice.php");
		AppServersDebug.Add(Servers.PushNotification, "http://dev.service.example/services/RegisterNotificationDevice.php");

		// The same URL sits in both tables, so this role ignores the debug switch.
		AppServersRelease.Add(Servers.BrarilixApi, "http://api.promobox.fr/api/v3/");
		AppServersDebug.Add(Servers.BrarilixApi, "http://api.promobox.fr/api/v3/");

		AppServersRelease.Add(Servers.Stats, "http://www.service.example/services/SendStats.php");
		AppServersDebug.Add(Servers.Stats, "http://dev.service.example/services/SendStats.php");

		// Unlike the other roles, the debug entry here changes the path as well as the host.
		AppServersRelease.Add(Servers.CloudAnim, "http://www.service.example/raV2/");
		AppServersDebug.Add(Servers.CloudAnim, "http://apps.service.example/ra_devV2/");

		isInit = true;

	}

	public static string GetServer(Servers s)
	{
		return GetServer(s, useDebugServer);
	}

	/// <summary>
	/// Calls InitServers first, so callers need no setup step. Every role except NONE is added to
	/// both tables, so the indexer finds it. NONE logs an error and returns the message text in
	/// place of a URL.
	/// </summary>
	public static string GetServer(Servers s, bool useDebug)
	{
		InitServers();

		if (s == Servers.NONE)
		{
			Debug.LogError("!!!! SERVER NOT SET !!!!!");
			return "!!!! SERVER NOT SET !!!!!";
		}

		if(useDebug)
			return AppServersDebug[s];
		else
			return AppServersRelease[s];
	}
}
