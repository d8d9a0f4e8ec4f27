/*
 * Runs the lobby through Play's scripted commands and checks what it shows and stores: menu
 * figures read from PlayerPrefs, the internet check, the connection state and nick panel, creating
 * or joining rooms, wiping saved data, rewarded ads and going back to the menu after a lost
 * connection. Tests advance time with wait, fill fields with type and press with click, then
 * assert on the returned text, on named objects and on PhotonNetwork and PhotonServer. Several
 * tests change PlayerPrefs and then call Host.Start(prefs) again to check that the next run reads
 * the new values.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : Play {
	[Fact]
	public void MenuFiguresOnFirstAndLaterRuns() {
		var shown = Do("wait 0.1");
		Assert.Contains("BestRecord: Best record: 0", shown);
		Assert.Contains("TotalArmies: Total armies: 0", shown);
		Assert.Contains("Score: TOP SCORE\n0", shown);
		Assert.Contains("MenuSpeed: Speed: 10", shown);
		Assert.Contains("MenuAnger: Anger: 10", shown);
		Assert.True(PlayerPrefs.HasKey("score"));
		PlayerPrefs.SetInt("bestRecord", 7);
		PlayerPrefs.SetInt("totalArmies", 300);
		PlayerPrefs.SetInt("speed", 4);
		// Anger is not rewritten, so only the three changed figures are checked again.
		Host.Start(prefs);
		shown = Do("wait 0.1");
		Assert.Contains("BestRecord: Best record: 7", shown);
		Assert.Contains("TotalArmies: Total armies: 300", shown);
		Assert.Contains("MenuSpeed: Speed: 4", shown);
	}

	[Fact]
	public async Task InternetCheckReportsBothAnswers() {
		Assert.Contains("InfoConn: ERROR (001): NO INTERNET CONNECTION.", Do("wait 0.04"));
		// One-shot HTTP proxy on a free loopback port: it reads a single request, answers 200 with
		// an empty body, and returns the request text through the task.
		var proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		var asked = Task.Run(() => {
			using var client = proxy.AcceptTcpClient();
			var stream = client.GetStream();
			var request = new byte[4096];
			int n = stream.Read(request);
			stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
			return Encoding.ASCII.GetString(request, 0, n);
		});
		// The WWW stub builds a new HttpClient for each request, and that client picks up
		// DefaultProxy, so the check reaches this listener.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
		Host.Start(prefs);
		// A placeholder is set first, so the empty text asserted below can only come from the new
		// check.
		Get<Text>("InfoConn").text = "checking";
		Do("wait 0.04");
		Assert.Equal("", Get<Text>("InfoConn").text);
		// A request sent through a proxy carries the absolute URL in its request line, which shows
		// the address the check asks for.
		Assert.StartsWith("GET http://google.com/", await asked);
		proxy.Stop();
	}

	[Fact]
	public void ConnectsAndOpensTheNickPanel() {
		Assert.Contains("Status: CONNECTION STATE: Connecting", Do("wait 0.02"));
		var shown = Do("wait 1");
		Assert.Contains("Status: CONNECTION STATE: Connected", shown);
		Assert.True(Find("NickPanel").activeInHierarchy);
		// With no nick saved, one starting with quest is generated and stored.
		Assert.StartsWith("quest", PlayerPrefs.GetString("nick"));
		PlayerPrefs.SetString("nick", "ala");
		Host.Start(prefs);
		Assert.Contains("NickInput: ala", Do("wait 1"));
		Assert.Equal("ala", PhotonNetwork.player.name);
	}

	[Fact]
	public void PlayCreatesARoomWithTheCharacterAndVillages() {
		Do("wait 1", "type NickInput bob", "click Lobby stworzNowyPokoj", "wait 0.5");
		Assert.Equal("bob", PlayerPrefs.GetString("nick"));
		// With no open room, Play creates one with room for 8 players.
		Assert.Equal(8, Assert.Single(PhotonNetwork.GetRoomList()).maxPlayers);
		Assert.Equal(new Vector3(0, 1, 45), Find("Player").transform.position);
		Assert.Equal(0, PhotonNetwork.player.customProperties["pkt"]);
		Assert.Null(Find("Menu"));
		Assert.Null(Find("TitleCamera"));
		var villages = Engine.objects.FindAll(g => g.name == "village");
		Assert.Equal(Scene.Villages, villages.Count);
		Assert.All(villages, v => Assert.Equal(0.5f, v.transform.position.y));
	}

	[Fact]
	public void PlaySkipsAFullRoomAndRenamesAClashingNick() {
		// Fills one room to the 8-player limit, so Play must skip it and join the room where
		// another bob already is.
		for (int i = 0; i < 8; i++) PhotonServer.AddPlayer("full", "p" + i);
		var other = PhotonServer.AddPlayer("open", "bob");
		Do("wait 1", "type NickInput bob", "click Lobby stworzNowyPokoj", "wait 0.5");
		Assert.Contains(other, PhotonNetwork.playerList);
		Assert.StartsWith("bob", PhotonNetwork.player.name);
		Assert.NotEqual("bob", PhotonNetwork.player.name);
		// Joining a room that someone else created spawns no villages.
		Assert.DoesNotContain(Engine.objects, g => g.name == "village");
	}

	[Fact]
	public void JoinsARoomByItsName() {
		var other = PhotonServer.AddPlayer("r1", "alice");
		// An unknown room name leaves the menu in place; the right name then joins.
		Do("wait 1", "type RoomName nowhere", "click JoinRoom polacz", "wait 0.5");
		Assert.NotNull(Find("Menu"));
		Do("type RoomName r1", "click JoinRoom polacz", "wait 0.5");
		Assert.Contains(other, PhotonNetwork.playerList);
		Assert.NotNull(Find("Player"));
	}

	[Fact]
	public void WipesSavedData() {
		Do("wait 1", "click Lobby usunDane");
		Assert.False(PlayerPrefs.HasKey("score") || PlayerPrefs.HasKey("nick") || PlayerPrefs.HasKey("speed"));
	}

	[Fact]
	public void RewardedAdAddsArmies() {
		Do("wait 1.1", "click Lobby ShowRewardedAd");
		// The rewarded ad adds 100 once its second 1.1 s has passed; ShowVideoAd then adds
		// nothing, and a second rewarded ad reaches 200.
		Assert.Contains("TotalArmies: Total armies: 100", Do("wait 1.1"));
		Assert.True(Find("ClaimReward").activeInHierarchy);
		Do("click Lobby ShowVideoAd", "wait 1.1");
		Assert.Equal(100, Pref("totalArmies"));
		Do("click Lobby ShowRewardedAd", "wait 1.1");
		Assert.Equal(200, Pref("totalArmies"));
	}

	[Fact]
	public void ReloadsTheLobbyWhenTheConnectionGoes() {
		Do("wait 1", "click Lobby stworzNowyPokoj", "wait 0.5");
		// Both a server drop and a manual disconnect must bring the menu back within 0.1 s, and
		// the client must reconnect on its own within 1.5 s after that.
		PhotonServer.Drop();
		Do("wait 0.1");
		Assert.NotNull(Find("Menu"));
		Assert.Null(Find("Player"));
		Do("wait 1.5");
		Assert.Equal("CONNECTION STATE: Connected", Get<Text>("Status").text);
		Do("click Lobby stworzNowyPokoj", "wait 0.5");
		PhotonNetwork.Disconnect();
		Do("wait 0.1");
		Assert.NotNull(Find("Menu"));
	}
}
