// Stand-in for the Unity player's scene and prefabs: level 0 and the prefabs the scripts load by name, built in
// code with the Inspector values the scripts read. No art: sprites, animators and sounds are blank.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds level 0 and every named prefab in code. Register must run before Engine.Load(0), because
/// Load reads levels[0] from a dictionary and a missing key throws.
/// </summary>
public static class Scene {
	public const int Villages = 12;

	public static void Register() {
		Engine.levels[0] = Level;
		// Object.Instantiate casts the registered Prefab and calls its builder, so each copy is a
		// fresh tree. Registering a name again replaces the earlier builder.
		Engine.Prefab("postac-multiplayer", Character);
		Engine.Prefab("village", Village);
		Engine.Prefab("pointsTransfer", PointsTransfer);
		Engine.Prefab("sluz", Slime);
		Engine.Prefab("efektWybuchu", () => Make("efektWybuchu").AddComponent<PhotonView>().gameObject);
		// Each row nests a Text named Rank under RankCell and a Text named Entry under EntryCell,
		// two levels below the row.
		Engine.Prefab("leaderBoard", () => {
			var row = Make("leaderBoard");
			Add<Text>("Rank", Make("RankCell", row.transform).transform);
			Add<Text>("Entry", Make("EntryCell", row.transform).transform);
			return row;
		});
	}

	/// <summary>
	/// The GameObject constructor adds each new object to Engine.objects. With active set to false,
	/// scripts added later get no Awake or OnEnable until the object or an inactive ancestor is
	/// switched on, so their fields can be filled first.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, bool active = true) {
		var g = new GameObject(name);
		g.transform.SetParent(parent);
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// Makes a child and adds T to it. Text and TextMesh get the given text, or an empty string
	/// when it is null; other types, such as Image, ignore it.
	/// </summary>
	static T Add<T>(string name, Transform parent, string text = null) where T : Component, new() {
		var c = Make(name, parent).AddComponent<T>();
		if (c is Text t) t.text = text ?? "";
		if (c is TextMesh m) m.text = text ?? "";
		return c;
	}

	/// <summary>
	/// With trigger true the box is an overlap volume; with false it is a solid collider.
	/// </summary>
	static BoxCollider Box(GameObject g, Vector3 size, bool trigger) {
		var box = g.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Sprites(4) gives four blank sprites named skin0 to skin3.
	/// </summary>
	static Sprite[] Sprites(int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = "skin" + i }).ToArray();

	static void Level() {
		var ground = Make("Ground");
		// The ground quad is 40 by 40 with corners at ±20 and height 0, while its collider box is
		// 120 by 120 and 1 thick.
		ground.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-20, 0, -20), new Vector3(20, 0, -20), new Vector3(-20, 0, 20), new Vector3(20, 0, 20) } };
		Box(ground, new Vector3(120, 1, 120), false);
		// A trigger 1000 wide and 10 high sits 30 below the ground and carries upadek. It is a
		// root object and active, so upadek wakes as soon as it is added.
		var fall = Make("FallZone");
		fall.transform.position = new Vector3(0, -30, 0);
		Box(fall, new Vector3(1000, 10, 1000), true);
		fall.AddComponent<upadek>();
		var title = Make("TitleCamera");
		title.tag = "MainCamera";
		title.AddComponent<Camera>();

		// The canvas stays inactive until the end of Level, so every script below it wakes only
		// after its own fields and its siblings' fields are set.
		var canvas = Make("Canvas", null, false);
		var ui = canvas.transform;
		var lobby = Make("Lobby", ui);
		var mc = lobby.AddComponent<multi_connection>();
		mc.liczbaWiosek = Villages;
		mc.camTitle = title;
		mc.miejsceDlaMydelek = ground;
		mc.status = Add<Text>("Status", ui);
		mc.infoConn = Add<Text>("InfoConn", ui);
		mc.menuPanel = Make("Menu", ui);
		mc.score = Add<Text>("Score", mc.menuPanel.transform);
		// The texts are created in this order, so index 0 is MenuSpeed and index 3 is TotalArmies.
		mc.menuTxts = new[] { "MenuSpeed", "MenuAnger", "BestRecord", "TotalArmies" }.Select(n => Add<Text>(n, mc.menuPanel.transform)).ToArray();
		// NickPanel and ClaimReward have activeSelf false, so switching on the canvas wakes
		// nothing beneath them.
		mc.nick = Make("NickPanel", ui, false);
		mc.iField = Add<InputField>("NickInput", mc.nick.transform);
		mc.claimReward = Make("ClaimReward", ui, false);
		// There is one spawn point: a child named Spawn at (0, 1, 45).
		mc.spawnPoint = Make("SpawnPoints", lobby.transform).transform;
		Make("Spawn", mc.spawnPoint).transform.position = new Vector3(0, 1, 45);

		var join = Make("JoinRoom", ui);
		join.AddComponent<polaczZdanymPokojem>().nazwaPokoju = Add<Text>("RoomName", join.transform);

		var board = Make("Leaderboard", ui).AddComponent<leaderBoard>();
		board.anim = board.gameObject.AddComponent<Animator>();
		board.gracze = Make("Players", board.transform, false);

		// This single infoMonet goes to both shops and both wardrobes, so all four hold the same
		// instance.
		var coins = Make("Coins", ui);
		var iM = coins.AddComponent<infoMonet>();
		Add<Text>("CoinsText", coins.transform);
		coins.AddComponent<AudioSource>();

		// Makes two hidden shops: EnergyShop with energy true and SpeedShop with energy false.
		// Each gets a text named after it, such as EnergyShopText.
		foreach (var (name, energy) in new[] { ("EnergyShop", true), ("SpeedShop", false) }) {
			var shop = Make(name, ui, false).AddComponent<speedOrEnergyInfo>();
			shop.energy = energy;
			shop.txt = Add<Text>(name + "Text", shop.transform);
			shop.iM = iM;
			shop.gameObject.AddComponent<AudioSource>();
		}

		// Only the Skins wardrobe receives this button's Transform; the Eyes wardrobe gets null.
		var buyAll = Make("BuyAllSkins", ui);
		buyAll.AddComponent<Image>().color = Color.red;
		buyAll.AddComponent<Button>();
		Make("BuyAllPrice", buyAll.transform);
		// Each tuple gives the panel name, the item prefix and the prices. Skins gets SkinNone,
		// then Skin1, Skin2 and Skin3 at 0, 300 and 500. Only a price of 0 leaves a Toggle
		// interactable, so of the priced choices only Skin1 and Eyes1 start selectable.
		foreach (var (name, item, prices) in new[] { ("Skins", "Skin", new[] { 0, 300, 500 }), ("Eyes", "Eyes", new[] { 0, 200, 400 }) }) {
			// Both wardrobes are hidden, so sprawdzKupioneSkiny wakes only when its panel is first
			// shown.
			var wardrobe = Make(name, ui, false).AddComponent<sprawdzKupioneSkiny>();
			wardrobe.skins = name == "Skins";
			wardrobe.iMonet = iM;
			wardrobe.buyAllSkins = wardrobe.skins ? buyAll.transform : null;
			wardrobe.gameObject.AddComponent<AudioSource>();
			Make(item + "None", wardrobe.transform).AddComponent<Toggle>();
			for (int i = 0; i < prices.Length; i++) {
				var choice = Make(item + (i + 1), wardrobe.transform);
				choice.AddComponent<Toggle>().interactable = prices[i] == 0;
				Make("Picture", choice.transform);
				Make("Lock", choice.transform);
				// The price is kept only as the name of an empty object under Price, for example
				// "300" for Skin2.
				Make(prices[i].ToString(), Make("Price", choice.transform).transform);
			}
		}

		var restore = Make("Restore", ui).AddComponent<restoreAll>();
		restore.img = Add<Image>("NoAdsButton", restore.transform);
		// The Image calls ignore the text argument; only the two labels get NO ADS and RESTORE.
		restore.txt = Add<Text>("NoAdsLabel", restore.transform, "NO ADS");
		restore.imgRestore = Add<Image>("RestoreButton", restore.transform);
		restore.txtRestore = Add<Text>("RestoreLabel", restore.transform, "RESTORE");

		var ads = Make("Ads", ui).AddComponent<showAds>();
		ads.infoAddCash = Make("CashAdded", ui, false);
		ads.cash = Add<Text>("Cash", ads.transform);
		ads.kwotaPieniedzy = 100;
		ads.revmobAds = true;

		// Wakes the tree depth-first: each active object's scripts get Awake then OnEnable,
		// parents before children, and objects with activeSelf false are skipped along with
		// everything under them.
		canvas.SetActive(true);
	}

	/// <summary>
	/// The root stays inactive until the end, so the scripts wake with every field already set.
	/// This happens inside the builder, before Instantiate sets position and rotation and before
	/// PhotonNetwork's Spawn assigns viewID and ownerId, so both are still 0 during Awake and
	/// OnEnable.
	/// </summary>
	static GameObject Character() {
		var root = Make("postac-multiplayer", null, false);
		var cam = Make("FollowCamera", root.transform);
		cam.tag = "MainCamera";
		// Player holds the prefab's only PhotonView, which Spawn gives its ID and owner.
		var player = Make("Player", root.transform);
		player.tag = "Player";
		var c = player.AddComponent<ctrlPostaci>();
		player.AddComponent<PhotonView>();
		c.ctrl = player.AddComponent<CharacterController>();
		// A 1.5 by 2 by 1.5 trigger sits on the player alongside the CharacterController.
		Box(player, new Vector3(1.5f, 2, 1.5f), true);
		player.AddComponent<AudioSource>();
		var body = Make("Body", player.transform);
		body.AddComponent<Animator>();
		c.mat = body.AddComponent<Renderer>();
		c.sRenderer = body.AddComponent<SpriteRenderer>();
		c.myTex = Sprites(4);
		c.nicknameTxt = Add<TextMesh>("Nick", player.transform);
		c.armyCount = Add<TextMesh>("Army", player.transform);
		c.otworGebowy = Make("Mouth", player.transform, false);
		c.cam = cam;
		c.camDist = cam.AddComponent<Camera>();
		// Both the follow camera and the minimap camera, set 50 above, follow the Player transform
		// rather than the root.
		cam.AddComponent<SmoothFollow2>().target = player.transform;
		c.miniMapCam = Make("MiniMapCamera", root.transform);
		c.miniMapCam.transform.position = new Vector3(0, 50, 0);
		c.miniMapCam.AddComponent<Camera>();
		c.miniMapCam.AddComponent<targetFollow>().target = player.transform;

		c.canv = Make("CharacterCanvas", player.transform);
		var ui = c.canv.transform;
		c.pasekZlosci = Make("AngerBar", ui).AddComponent<RectTransform>();
		c.pasekZlosci.offsetMax = new Vector2(-700, 0);
		c.pasekZlosciImg = c.pasekZlosci.gameObject.AddComponent<Image>();
		c.odliczanyCzasZlosci = Make("AngerCountdown", ui, false);
		c.odliczanyCzasZlosciTxt = Add<Text>("AngerTime", c.odliczanyCzasZlosci.transform);
		c.dodajZloscBtn = Make("UseEnergy", ui, false);
		// A second, hidden speedOrEnergyInfo with energy true is linked to this ctrlPostaci
		// through ctrl, unlike the lobby shops, which get iM instead.
		var useEnergy = c.dodajZloscBtn.AddComponent<speedOrEnergyInfo>();
		useEnergy.energy = true;
		useEnergy.ctrl = c;
		useEnergy.txt = Add<Text>("EnergyLeft", c.dodajZloscBtn.transform);
		c.joystick = Make("Joystick", ui);
		c.watchAd = Make("WatchAd", ui, false);
		c.wonDialog = Make("WonDialog", ui, false);
		// YOU WON sits two levels down, under WonPanel inside the hidden WonDialog.
		Add<Text>("WonText", Make("WonPanel", c.wonDialog.transform).transform, "YOU WON");
		c.wartoscPrzyspieszenia = Add<Text>("SpeedLeft", ui);
		c.btnPredkosc = Make("SpeedButton", ui).AddComponent<Button>();
		root.SetActive(true);
		return root;
	}

	/// <summary>
	/// The village is tagged mydelko and has a 3 by 3 by 3 trigger and its own PhotonView. Its flag
	/// starts on the square sprite with the label Neutral, and its points text starts at 0.
	/// </summary>
	static GameObject Village() {
		var village = Make("village", null, false);
		village.tag = "mydelko";
		Box(village, new Vector3(3, 3, 3), true);
		village.AddComponent<PhotonView>();
		var t = village.AddComponent<transferOwner>();
		t.square = new Sprite { name = "square" };
		t.myTex = Sprites(4);
		t.sR = Make("Flag", village.transform).AddComponent<SpriteRenderer>();
		t.sR.sprite = t.square;
		// The owner label is a child of Flag, so it moves with the flag.
		t.myArmyName = Add<TextMesh>("VillageOwner", t.sR.transform, "Neutral");
		t.myPointsTxt = Add<TextMesh>("VillagePoints", village.transform, "0");
		village.SetActive(true);
		return village;
	}

	/// <summary>
	/// This object has a solid 1 by 1 by 1 box rather than a trigger, and no PhotonView. Its
	/// transferOwner draws on a SpriteRenderer on the same object and gets no sprites.
	/// </summary>
	static GameObject PointsTransfer() {
		var points = Make("pointsTransfer", null, false);
		points.tag = "transferPoints";
		Add<TextMesh>("PointsSent", points.transform);
		Box(points, Vector3.one, false);
		points.AddComponent<goToVillage>();
		points.AddComponent<transferOwner>().sR = points.AddComponent<SpriteRenderer>();
		points.SetActive(true);
		return points;
	}

	/// <summary>
	/// A 2 by 1 by 2 trigger; the Animator for ctrlSluzu is on the same object.
	/// </summary>
	static GameObject Slime() {
		var slime = Make("sluz", null, false);
		Box(slime, new Vector3(2, 1, 2), true);
		slime.AddComponent<PhotonView>();
		slime.AddComponent<ctrlSluzu>().anim = slime.AddComponent<Animator>();
		slime.SetActive(true);
		return slime;
	}
}
