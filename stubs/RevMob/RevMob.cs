// Stand-in for the RevMob ad SDK: a session and videos that show nothing. The session starts, and the SDK's
// messages reach the named object, a second later, as from the ad server; until then no video can be created.
using System.Collections.Generic;
using UnityEngine;

public interface IRevMobListener { }

public class RevMob {
	string listener;
	bool started;
	public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName) {
		var session = new RevMob { listener = gameObjectName };
		Engine.Later(() => session.started = true, 1);
		session.Tell("SessionIsStarted");
		return session;
	}
	internal void Tell(string message) => Engine.Later(() => GameObject.Find(listener)?.SendMessage(message), 1);
	public RevMobFullscreen CreateRewardedVideo() => started ? new RevMobFullscreen { session = this } : null;
	public RevMobFullscreen CreateVideo() => started ? new RevMobFullscreen { session = this } : null;
}

public class RevMobFullscreen {
	internal RevMob session;
	public void ShowRewardedVideo() => session.Tell("RewardedVideoCompleted");
	public void ShowVideo() => session.Tell("VideoFinished");
}
