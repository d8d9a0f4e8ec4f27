// Stand-in for Photon PUN and its game server: rooms, players, properties, views, RPCs and serialization kept
// in memory in this process, with no network. Answers come on the next frame, as from a server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get => TryGetValue(key, out var v) ? v : null;
			set => base[key] = value;
		}
	}
}

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView => GetComponent<PhotonView>();
	}
	public class PunBehaviour : MonoBehaviour { }
}

public class PunRPC : Attribute { }
public enum ConnectionState { Disconnected, Connecting, Connected }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public class TypedLobby { }
public class PhotonMessageInfo { }

public class RoomInfo {
	public string name;
	public int maxPlayers;
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int lastActor;
	public int playerCount => players.Count;
}

public class RoomOptions {
	public bool isOpen, isVisible;
	public byte maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer {
	public int ID = -1;
	public string name = "";
	public bool isLocal;
	public Hashtable customProperties = new Hashtable();
	public static PhotonPlayer Find(int id) => PhotonNetwork.playerList.FirstOrDefault(p => p.ID == id);
	/// <summary>Merges at once; every client hears of the change on the next frame.</summary>
	public void SetCustomProperties(Hashtable properties, Hashtable expected = null, bool webForward = false) {
		// expected and webForward are not read here; in PUN, expected values make the change
		// conditional on the server.
		var changed = new Hashtable();
		foreach (var p in properties) changed[p.Key] = p.Value;
		foreach (var p in changed) customProperties[p.Key] = p.Value;
		Engine.Later(() => Engine.Broadcast("OnPhotonPlayerPropertiesChanged", this, changed));
	}
	public void SetScore(int score) => SetCustomProperties(new Hashtable { { "score", score } });
	public int GetScore() => customProperties["score"] is int s ? s : 0;
	public void AddScore(int amount) => SetScore(GetScore() + amount);
}

public class PhotonStream {
	public bool isWriting;
	internal List<object> data = new List<object>();
	int next;
	public PhotonStream(bool write, IEnumerable<object> received = null) {
		isWriting = write;
		if (received != null) data.AddRange(received);
	}
	public void SendNext(object value) => data.Add(value);
	public object ReceiveNext() => data[next++];
	public void Serialize(ref string value) {
		if (isWriting) SendNext(value); else value = (string)ReceiveNext();
	}
}

public class PhotonView : Photon.MonoBehaviour {
	public int viewID, ownerId;
	public PhotonPlayer owner => PhotonPlayer.Find(ownerId);
	public bool isMine => ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient;
	/// <summary>
	/// Changes only this client's copy; PUN also informs the other clients.
	/// </summary>
	public void TransferOwnership(int newOwnerId) => ownerId = newOwnerId;
	/// <summary>Every RPC goes to the server; it runs here at once when this client is among its targets.</summary>
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
		Deliver(methodName, target == PhotonTargets.All || target == PhotonTargets.AllBuffered, target, parameters);
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) =>
		Deliver(methodName, targetPlayer.isLocal, targetPlayer, parameters);
	/// <summary>
	/// A MasterClient target never runs here, even when this client is the master; PUN runs it
	/// locally in that case.
	/// </summary>
	void Deliver(string methodName, bool here, object target, object[] parameters) {
		PhotonServer.sent.Add((viewID, methodName, target, parameters));
		if (here) Run(methodName, parameters);
	}
	internal void Run(string methodName, object[] parameters) {
		foreach (var m in gameObject.parts.OfType<UnityEngine.MonoBehaviour>().ToList())
			if (Engine.Method(m.GetType(), methodName)?.IsDefined(typeof(PunRPC), true) == true) Engine.Send(m, methodName, parameters);
	}
}

public static class PhotonNetwork {
	public static ConnectionState connectionState;
	public static PhotonPlayer player = new PhotonPlayer { isLocal = true };
	internal static RoomInfo room;
	static int lastViewId;
	static PhotonNetwork() { Engine.everyFrame += Serialize; }
	public static string playerName => player.name;
	public static PhotonPlayer[] playerList => room == null ? new[] { player } : room.players.ToArray();
	public static bool isMasterClient => room != null && room.players.Min(p => p.ID) == player.ID;

	public static void ConnectUsingSettings(string gameVersion) {
		connectionState = ConnectionState.Connecting;
		Engine.Later(() => {
			connectionState = ConnectionState.Connected;
			Engine.Broadcast("OnConnectedToMaster");
		});
	}
	public static void JoinLobby() => Engine.Later(() => Engine.Broadcast("OnJoinedLobby"));
	public static RoomInfo[] GetRoomList() => PhotonServer.rooms.Values.ToArray();
	/// <summary>
	/// Only maxPlayers is read from the options. A name already in use gives
	/// OnPhotonJoinRoomFailed, and success gives only OnJoinedRoom; PUN calls
	/// OnPhotonCreateRoomFailed, or OnCreatedRoom before OnJoinedRoom.
	/// </summary>
	public static void CreateRoom(string roomName, RoomOptions options, TypedLobby lobby) =>
		Engine.Later(() => Join(PhotonServer.rooms.ContainsKey(roomName) ? null : PhotonServer.Room(roomName, options.maxPlayers)));
	/// <summary>
	/// A room with maxPlayers 0 can never be joined here; PUN treats 0 as no limit.
	/// </summary>
	public static void JoinRoom(string roomName) =>
		Engine.Later(() => Join(PhotonServer.rooms.TryGetValue(roomName, out var r) && r.playerCount < r.maxPlayers ? r : null));
	static void Join(RoomInfo r) {
		if (r == null || connectionState != ConnectionState.Connected) {
			Engine.Broadcast("OnPhotonJoinRoomFailed");
			return;
		}
		room = r;
		player.ID = ++r.lastActor;
		r.players.Add(player);
		Engine.Broadcast("OnJoinedRoom");
	}
	public static void Disconnect() {
		if (connectionState == ConnectionState.Disconnected) return;
		Leave();
		Engine.Later(() => Engine.Broadcast("OnDisconnectedFromPhoton"));
	}
	internal static void Leave() {
		room?.players.Remove(player);
		if (room?.playerCount == 0) PhotonServer.rooms.Remove(room.name);
		room = null;
		player.ID = -1;
		connectionState = ConnectionState.Disconnected;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) => Spawn(prefabName, position, rotation, player.ID);
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data) => Spawn(prefabName, position, rotation, 0);
	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner) {
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);
		// Only the first PhotonView found gets an ID and an owner, and IDs simply count 1, 2, 3.
		// PUN sets every view on the prefab and numbers them per player.
		var view = View(go.transform);
		view.viewID = ++lastViewId;
		view.ownerId = owner;
		return go;
	}
	static PhotonView View(Transform t) => t.GetComponent<PhotonView>() ?? t.Cast<Transform>().Select(View).FirstOrDefault(v => v != null);
	public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

	/// <summary>Each frame, own views write their state to the server and the others read what the server holds for them.</summary>
	static void Serialize() {
		// Runs on every frame; PUN serializes at its send rate, ten times a second by default.
		if (room == null) return;
		foreach (var view in Engine.Live<PhotonView>()) {
			if (!view.isMine && !PhotonServer.states.ContainsKey(view.viewID)) continue;
			var stream = new PhotonStream(view.isMine, view.isMine ? null : PhotonServer.states[view.viewID]);
			foreach (var m in view.gameObject.parts.OfType<UnityEngine.MonoBehaviour>().ToList()) Engine.Send(m, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
			if (view.isMine && stream.data.Count > 0) PhotonServer.states[view.viewID] = stream.data.ToArray();
		}
	}
}

/// <summary>The server's side, for the host and tests: other players come and go only through these calls.</summary>
public static class PhotonServer {
	internal static Dictionary<string, RoomInfo> rooms = new Dictionary<string, RoomInfo>();
	/// <summary>Every RPC sent, with its view, method, target and arguments.</summary>
	public static List<(int view, string method, object target, object[] args)> sent = new List<(int, string, object, object[])>();
	/// <summary>The last state each view's owner serialized.</summary>
	public static Dictionary<int, object[]> states = new Dictionary<int, object[]>();

	internal static RoomInfo Room(string name, int maxPlayers) =>
		rooms.TryGetValue(name, out var r) ? r : rooms[name] = new RoomInfo { name = name, maxPlayers = maxPlayers };

	internal static void Reset() {
		PhotonNetwork.Leave();
		rooms.Clear(); sent.Clear(); states.Clear();
		PhotonNetwork.player = new PhotonPlayer { isLocal = true };
	}

	/// <summary>Puts another player into a room, making the room (8 players) if needed.</summary>
	public static PhotonPlayer AddPlayer(string roomName, string nick) {
		var r = Room(roomName, 8);
		var p = new PhotonPlayer { ID = ++r.lastActor, name = nick };
		r.players.Add(p);
		if (PhotonNetwork.room == r) Engine.Later(() => Engine.Broadcast("OnPhotonPlayerConnected", p));
		return p;
	}

	public static void RemovePlayer(PhotonPlayer p) {
		var r = rooms.Values.First(r => r.players.Contains(p));
		r.players.Remove(p);
		if (PhotonNetwork.room == r) Engine.Later(() => Engine.Broadcast("OnPhotonPlayerDisconnected", p));
	}

	/// <summary>An RPC from another player to this client's copy of a view.</summary>
	public static void Rpc(int viewId, string method, params object[] args) =>
		Engine.Later(() => Engine.Live<PhotonView>().First(v => v.viewID == viewId).Run(method, args));

	/// <summary>The connection drops, as when the network goes.</summary>
	public static void Drop() {
		PhotonNetwork.Leave();
		Engine.Later(() => {
			Engine.Broadcast("OnConnectionFail");
			Engine.Broadcast("OnDisconnectedFromPhoton");
		});
	}
}
