/*
 * Reads server configuration from the Resources text asset "GameSettingFile" with JsonUtility and
 * exposes the selected server and the full list through static properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameSetting
{

    public List<ServerSetting> ServerList;
    public int currentServerIndex;

    // Index of server from json
	public static int CurrentServerIndex { get { return gameSetting.currentServerIndex; } }

//	Returns server from json
	public static ServerSetting CurrentServer { get { return gameSetting.ServerList[gameSetting.currentServerIndex]; } }

//	Returns All list of server
	public static List<ServerSetting> AllServerList { get { return gameSetting.ServerList; } }

	/// <summary>
	/// Each access reloads and parses the asset, so CurrentServer parses it twice, and changes to a
	/// returned object are not kept.
	/// </summary>
	private static GameSetting gameSetting
	{	
		get { 
            string json = Resources.Load<TextAsset>("GameSettingFile").text;
            GameSetting gs = new GameSetting( ); 
            JsonUtility.FromJsonOverwrite( json, gs );  
            return gs;
        }
	}
}

/// <summary>
/// Serializable lets JsonUtility fill ServerList entries. Field names must match the JSON keys
/// exactly, including ServreName.
/// </summary>
[Serializable]
public class ServerSetting 
{
    public string ServreName;
    public string BuildName;
    public string ApiServerURL;
    public string SocketServerURL;
}
