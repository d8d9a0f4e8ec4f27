/*
 * Plays matches through Play's scripted commands and checks the character (ctrlPostaci) and
 * village (transferOwner) scripts: spawning, movement and slime, anger and speed boosts, sending
 * the army, capturing villages, eating and exploding, winning, state sync, cameras and the
 * leaderboard. Saved seeds PlayerPrefs before a match, and EnterMatch joins as bob in a fresh room
 * and lines the villages up in a row. After that, Visit, Stand and Other place the character or
 * add another player's copy, each letting 0.05 s pass. EnterMatch sets the fields me, villages and
 * room, which the other helpers and the tests then use.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MatchTests : Play {
	ctrlPostaci me;
	List<transferOwner> villages;
	string room;

	/// <summary>
	/// Writes every figure the match reads, each with a default, so a test passes only what it
	/// checks; it is called before EnterMatch so the spawn reads them.
	/// </summary>
	void Saved(int armies = 0, int skin = 0, int speed = 10, int energy = 10) {
		PlayerPrefs.SetInt("score", 0);
		PlayerPrefs.SetInt("totalArmies", armies);
		PlayerPrefs.SetInt("wybranySkin", skin);
		PlayerPrefs.SetInt("speed", speed);
		PlayerPrefs.SetInt("energy", energy);
	}

	/// <summary>Plays as bob in a new room, then lines the villages up at z = -50, 10 apart from x = -55.</summary>
	void EnterMatch() {
		Do("wait 1", "type NickInput bob", "click Lobby stworzNowyPokoj", "wait 0.2");
		me = Get<ctrlPostaci>("Player");
		room = PhotonNetwork.GetRoomList()[0].name;
		villages = Engine.Live<transferOwner>().Where(v => v.name == "village").ToList();
		// Example: village 0 goes to x = -55, village 5 to x = -5 and village 11 to x = 55, all at
		// y = 0.5 and z = -50, far from the spawn at (0, 1, 45).
		for (int i = 0; i < villages.Count; i++) villages[i].transform.position = new Vector3(-55 + 10 * i, 0.5f, -50);
		Do("wait 0.05");
	}

	/// <summary>
	/// Half a unit above the target puts the character inside its box, for example y 1 for a
	/// village at y 0.5.
	/// </summary>
	void Visit(Component target) => Stand(target.transform.position + new Vector3(0, 0.5f, 0));

	void Stand(Vector3 at) {
		me.transform.position = at;
		Do("wait 0.05");
	}

	ctrlPostaci Other(PhotonPlayer owner, params object[] state) {
		// The ctrlPostaci of a networked character copy sits on the prefab root's second child.
		var copy = PhotonNetwork.Instantiate("postac-multiplayer", new Vector3(20, 1, 45), Quaternion.identity, 0).transform.GetChild(1).GetComponent<ctrlPostaci>();
		copy.photonView.TransferOwnership(owner.ID);
		// The state has the shape of the one the own character sends (nick, skin, armies), for
		// example "alice", 0, 80.
		PhotonServer.states[copy.photonView.viewID] = state;
		Do("wait 0.05");
		return copy;
	}

	[Fact]
	public void SpawnSetsUpTheOwnCharacterAndDisablesOthers() {
		Saved(armies: 30, skin: 2);
		EnterMatch();
		Assert.Equal(0, PhotonNetwork.player.GetScore());
		Assert.Null(me.canv.transform.parent);
		Assert.Equal("bob", me.nicknameTxt.text);
		Assert.Equal("30", me.armyCount.text);
		Assert.Same(me.myTex[2], me.sRenderer.sprite);
		// Another player's copy is disabled, and its canvas and both cameras are removed.
		var copy = Other(PhotonServer.AddPlayer(room, "alice"), "alice", 0, 0);
		Assert.False(copy.enabled);
		Assert.DoesNotContain(copy.canv, Engine.objects);
		Assert.DoesNotContain(copy.cam, Engine.objects);
		Assert.DoesNotContain(copy.miniMapCam, Engine.objects);
	}

	[Fact]
	public void MovesWithTheJoystickSlowerInSlimeAndQuitsOnEscape() {
		EnterMatch();
		float x = me.transform.position.x;
		Do("axis 1 0", "wait 0.5");
		// At speed 10, half a second moves 5 units; on slime, 0.4 s moves about 2, which is half
		// speed.
		Assert.InRange(me.transform.position.x - x, 5, 5.2f);
		me.zwolnij = true;
		x = me.transform.position.x;
		Do("wait 0.4");
		Assert.InRange(me.transform.position.x - x, 1.9f, 2.1f);
		Do("key Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void SlimeTrailSlowsThePlayerAndGoes() {
		EnterMatch();
		// Walking 1.1 s leaves a slime object, sluz, that slows the player while on it; stepping
		// off clears the slowdown.
		Do("axis 1 0", "wait 1.1");
		var slime = Find("sluz");
		Assert.True(me.zwolnij);
		Do("wait 0.5", "axis 0 0");
		Assert.False(me.zwolnij);
		Do("wait 1.6");
		// The slime shrinks after 1.6 s and is gone a second later; a new trail then slows the
		// player again until it too is gone.
		Assert.True(slime.transform.localScale.x < 1);
		Do("wait 1");
		Assert.DoesNotContain(slime, Engine.objects);
		Assert.Null(Find("sluz"));
		Do("axis 1 0", "wait 1.02", "axis 0 0", "wait 0.1");
		Assert.True(me.zwolnij);
		Do("wait 3");
		Assert.False(me.zwolnij);
	}

	[Fact]
	public void FullAngerCountsDownToAnExplosion() {
		EnterMatch();
		while (!Find("AngerCountdown").activeInHierarchy) Do("click Player dodajZlosc");
		Assert.Equal(13, me._speedMovement);
		Assert.Equal(Color.red, me.mat.material.colors["_Color"]);
		Assert.Equal("0:15", me.odliczanyCzasZlosciTxt.text);
		Do("click UseEnergy skorzystajZEnergii");
		// Energy extends the countdown to 25 s and spends all 10 saved energy; the character
		// explodes between 25.5 s and 26.5 s.
		Assert.Equal(25, me.odliczanyCzas);
		Assert.Equal(0, Pref("energy"));
		Do("wait 25.5");
		Assert.True(me.gameObject.activeInHierarchy);
		Do("wait 1");
		Assert.False(me.gameObject.activeInHierarchy);
		Assert.NotNull(Find("efektWybuchu"));
	}

	[Fact]
	public void AngerWithoutEnergyOffersNoExtraTime() {
		Saved(energy: 0);
		EnterMatch();
		while (!Find("AngerCountdown").activeInHierarchy) Do("click Player dodajZlosc");
		Assert.False(Find("UseEnergy").activeInHierarchy);
	}

	[Fact]
	public void SpeedBoostUsesSavedSpeedWhileHeld() {
		EnterMatch();
		Do("click Player przyspiesz");
		Assert.Equal(15, me._speedMovement);
		// Holding the boost raises speed to 15 and uses one saved speed point per second: 10
		// becomes 8 after 2 s.
		Assert.Contains("SpeedLeft: 8", Do("wait 2.05"));
		Assert.Equal(8, Pref("speed"));
		Do("click Player zwalniam");
		Assert.Equal(10, me._speedMovement);
		Assert.True(me.btnPredkosc.interactable);
	}

	[Fact]
	public void SpeedBoostStopsWhenSpeedRunsOut() {
		Saved(speed: 2);
		EnterMatch();
		// With 2 points saved, the boost ends after about 2 s and its button is disabled.
		Do("click Player przyspiesz", "wait 2.1");
		Assert.Equal(10, me._speedMovement);
		Assert.Equal(0, Pref("speed"));
		Assert.False(me.btnPredkosc.interactable);
	}

	[Fact]
	public void SendsTheArmyToAnOwnVillage() {
		Saved(armies: 20);
		EnterMatch();
		// The village is captured first, then the army is fired back from the spawn: all 20 leave,
		// and after 12 s the village holds its own points plus the 20.
		Visit(villages[5]);
		Stand(new Vector3(0, 1, 45));
		Do("click Player wystrzelArmie");
		Assert.Equal(0, me.countArmy);
		Assert.Equal("0", me.armyCount.text);
		Assert.Equal("20", Find("PointsSent").GetComponent<TextMesh>().text);
		Do("wait 12");
		Assert.Null(Find("pointsTransfer"));
		Assert.InRange(villages[5].myPoints, 20, 40);
	}

	[Fact]
	public void ArmyGoesToTheNearerOwnVillageAndNotBeyond100() {
		Saved(armies: 20);
		EnterMatch();
		Visit(villages[0]);
		Visit(villages[11]);
		// At (48, -40), village 11 at x 55 is about 12 away and village 0 about 104, so the army
		// goes to village 11.
		Stand(new Vector3(48, 1, -40));
		Do("click Player wystrzelArmie");
		Assert.Equal(villages[11].transform.position, (Vector3)PhotonServer.sent.Last().args[0]);
		me.countArmy = 5;
		// From (0, 100), both villages are about 160 away, more than 100, so nothing is sent and
		// the 5 armies stay.
		Stand(new Vector3(0, 1, 100));
		Do("click Player wystrzelArmie");
		Assert.Equal(5, me.countArmy);
		Assert.Single(PhotonServer.sent, s => s.method == "goToVillage");
	}

	[Fact]
	public void CapturesANeutralVillageAndTakesItsPoints() {
		EnterMatch();
		var village = villages[0];
		Visit(village);
		Assert.Equal(1, PhotonNetwork.player.GetScore());
		Assert.Equal(1, Pref("bestRecord"));
		Assert.Equal("Owner: bob", village.myArmyName.text);
		Assert.Same(village.myTex[0], village.sR.sprite);
		Stand(new Vector3(0, 1, 45));
		// A captured village gains one point per second; visiting it again collects them into the
		// army and resets it to 0.
		Assert.Contains("VillagePoints: 3", Do("wait 3"));
		Visit(village);
		Assert.Equal(3, me.countArmy);
		Assert.Equal("0", village.myPointsTxt.text);
	}

	[Fact]
	public void AnotherPlayersVillageFallsToABigEnoughArmyAndExplodesASmallOne() {
		Saved(armies: 10);
		EnterMatch();
		var alice = PhotonServer.AddPlayer(room, "alice");
		alice.SetScore(2);
		foreach (var v in villages.Take(2)) v.photonView.TransferOwnership(alice.ID);
		villages[0].myPoints = 4;
		villages[1].myPoints = 50;
		// An army of 10 beats 4 points, leaving 6, and takes the village and one point of alice's
		// score; against 50 points it explodes.
		Visit(villages[0]);
		Assert.Equal(1, alice.GetScore());
		Assert.Equal(6, me.countArmy);
		Assert.Equal(PhotonNetwork.player, villages[0].photonView.owner);
		Visit(villages[1]);
		Assert.False(me.gameObject.activeInHierarchy);
		Assert.NotNull(Find("efektWybuchu"));
	}

	[Fact]
	public void VillagesFollowPlayersAndTheLastCaptureEndsTheGame() {
		EnterMatch();
		// One capture short of all villages, this capture sets gameOver to bob.
		PhotonNetwork.player.SetScore(Scene.Villages - 1);
		Visit(villages[0]);
		Assert.Equal("bob", PhotonNetwork.player.customProperties["gameOver"]);
		var alice = PhotonServer.AddPlayer(room, "alice");
		villages[1].photonView.TransferOwnership(alice.ID);
		Do("wait 0.05");
		// updateInfo goes to Others only for the village bob owns, not for the one alice owns;
		// when alice leaves, her village turns neutral.
		Assert.Contains(PhotonServer.sent, s => s.method == "updateInfo" && PhotonTargets.Others.Equals(s.target) && s.view == villages[0].photonView.viewID);
		Assert.DoesNotContain(PhotonServer.sent, s => s.method == "updateInfo" && s.view == villages[1].photonView.viewID);
		PhotonServer.RemovePlayer(alice);
		Do("wait 0.05");
		Assert.Equal("Neutral", villages[1].myArmyName.text);
	}

	[Fact]
	public void EatsASmallerPlayerAndIsEatenByABiggerOne() {
		Saved(armies: 50);
		EnterMatch();
		var alice = PhotonServer.AddPlayer(room, "alice");
		var big = Other(alice, "alice", 0, 80);
		var small = Other(alice, "alice", 0, 5);
		// A copy with 80 armies survives touching 50, while one with 5 is eaten, which tells alice
		// and plays a sound.
		big.transform.position = me.transform.position;
		Do("wait 0.05");
		Assert.True(big.gameObject.activeInHierarchy);
		small.transform.position = me.transform.position;
		Do("wait 0.05");
		Assert.False(small.gameObject.activeInHierarchy);
		Assert.Contains(PhotonServer.sent, s => s.method == "zostalZjedzony" && s.target == alice);
		Assert.True(me.GetComponent<AudioSource>().isPlaying);
		// The same message sent to the own view removes the own character.
		PhotonServer.Rpc(me.photonView.viewID, "zostalZjedzony");
		Do("wait 0.05");
		Assert.False(me.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ExplodesAndLeavesWithARewardedAd() {
		Saved(armies: 50);
		EnterMatch();
		Do("click Player stworzWybuch");
		Assert.NotNull(Find("efektWybuchu"));
		Assert.False(Get<SmoothFollow2>("FollowCamera").enabled);
		Assert.False(me.gameObject.activeInHierarchy);
		// Exploding wipes the saved armies; after 3.1 s the player has left the room, and 1.5 s
		// later the ad reward adds 100.
		Assert.Equal(0, Pref("totalArmies"));
		Do("wait 3.1");
		Assert.Empty(PhotonNetwork.player.customProperties);
		Assert.Empty(PhotonNetwork.GetRoomList());
		Assert.NotNull(Find("Menu"));
		Do("wait 1.5");
		Assert.Equal(100, Pref("totalArmies"));
	}

	[Fact]
	public void FallingOffLeavesWithoutAnAdWhenAdsAreBought() {
		Saved(armies: 50);
		PlayerPrefs.SetInt("noAds", 1);
		EnterMatch();
		// Falling to y -30 returns to the menu at once, and with noAds set the armies stay at 50.
		Stand(new Vector3(0, -30, 0));
		Assert.NotNull(Find("Menu"));
		Do("wait 1.5");
		Assert.Equal(50, Pref("totalArmies"));
	}

	[Fact]
	public void TheWinnerIsRewardedAndAllLeave() {
		EnterMatch();
		PhotonNetwork.player.SetCustomProperties(new Hashtable { { "gameOver", "bob" } });
		Do("wait 0.05");
		Assert.True(Find("WonDialog").activeInHierarchy);
		// A win shows the dialog, adds 500 armies and returns to the menu within 5 s.
		Assert.Equal(500, Pref("totalArmies"));
		Do("wait 5");
		Assert.NotNull(Find("Menu"));
	}

	[Fact]
	public void AnotherPlayersWinIsShownInRed() {
		EnterMatch();
		PhotonServer.AddPlayer(room, "alice").SetCustomProperties(new Hashtable { { "gameOver", "alice" } });
		Do("wait 0.05");
		var won = Get<Text>("WonText");
		Assert.Equal("Player alice WON", won.text);
		Assert.Equal(Color.red, won.color);
		Assert.Equal(0, Pref("totalArmies"));
	}

	[Fact]
	public void OwnStateIsSentAndOtherCopiesShowTheirs() {
		Saved(armies: 30, skin: 1);
		EnterMatch();
		Assert.Equal(new object[] { "bob", 1, 30 }, PhotonServer.states[me.photonView.viewID]);
		var copy = Other(PhotonServer.AddPlayer(room, "alice"), "alice", 2, 40);
		Assert.Equal("alice", copy.nicknameTxt.text);
		Assert.Same(copy.myTex[2], copy.sRenderer.sprite);
		Assert.Equal("40", copy.armyCount.text);
	}

	[Fact]
	public void PointsAddUpAndKeepTheBest() {
		EnterMatch();
		PlayerPrefs.SetInt("score", 1);
		// pkt ends at 2 after the two calls, but only the false call adds to the saved score, from
		// 1 to 2.
		Do("click Player dodajPkt true");
		Assert.Equal(1, Pref("score"));
		Do("click Player dodajPkt false");
		Assert.Equal(2, PhotonNetwork.player.customProperties["pkt"]);
		Assert.Equal(2, Pref("score"));
	}

	[Fact]
	public void CamerasFollowTheCharacter() {
		EnterMatch();
		Do("axis 1 0", "wait 0.5", "axis 0 0", "wait 3");
		var cam = Find("FollowCamera").transform;
		Vector3 target = me.transform.position;
		// After settling, the follow camera sits at the character's local (0, 3, -3) and faces it;
		// the minimap camera stays straight above it at its own height.
		Assert.True(Vector3.Distance(cam.position, me.transform.TransformPoint(0, 3, -3)) < 0.05f);
		Assert.True(Vector3.Distance(cam.rotation * new Vector3(0, 0, 1), (target - cam.position).normalized) < 0.01f);
		var mini = Find("MiniMapCamera").transform.position;
		Assert.Equal(new Vector3(target.x, mini.y, target.z), mini);
	}

	[Fact]
	public void LeaderboardListsTheTopFive() {
		EnterMatch();
		var players = Enumerable.Range(1, 5).Select(i => PhotonServer.AddPlayer(room, "p" + i)).ToList();
		for (int i = 0; i < 5; i++) players[i].SetScore(i + 1);
		Do("wait 0.05", "click Leaderboard pokazLubUkryj", "wait 1");
		// Each row reads its rank from the first child and its name and score from the second.
		string[] Rows() => Find("Players").transform.Cast<Transform>().Select(r => r.GetChild(0).GetChild(0).GetComponent<Text>().text + " " + r.GetChild(1).GetChild(0).GetComponent<Text>().text).ToArray();
		Assert.Equal(new[] { "1 p5, 5", "2 p4, 4", "3 p3, 3", "4 p2, 2", "5 p1, 1" }, Rows());
		PhotonServer.RemovePlayer(players[4]);
		Do("wait 0.05");
		// With p5 gone, bob at 0 fills fifth place; a second p1 with 9 is listed apart from the
		// first.
		Assert.Equal(new[] { "1 p4, 4", "2 p3, 3", "3 p2, 2", "4 p1, 1", "5 bob, 0" }, Rows());
		PhotonServer.AddPlayer(room, "p1").SetScore(9);
		Do("wait 0.05");
		Assert.Equal(new[] { "1 p1, 9", "2 p4, 4", "3 p3, 3", "4 p2, 2", "5 p1, 1" }, Rows());
		Do("click Leaderboard pokazLubUkryj");
		Assert.False(Find("Players").activeInHierarchy);
		Assert.Equal("ukryjLeaderobard", Get<Animator>("Leaderboard").state);
	}
}
