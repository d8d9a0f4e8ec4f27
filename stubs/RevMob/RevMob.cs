// Stand-in for the RevMob ad SDK: a session and videos that show nothing. The SDK's messages reach the named
// object a second later, as a video would end.
using System.Collections.Generic;
using UnityEngine;

public interface IRevMobListener { }

public class RevMob {
	string listener;
	public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName) {
		var session = new RevMob { listener = gameObjectName };
		session.Tell("SessionIsStarted");
		return session;
	}
	internal void Tell(string message) => Engine.Later(() => GameObject.Find(listener)?.SendMessage(message), 1);
	public RevMobFullscreen CreateRewardedVideo() => new RevMobFullscreen { session = this };
	public RevMobFullscreen CreateVideo() => new RevMobFullscreen { session = this };
}

public class RevMobFullscreen {
	internal RevMob session;
	public void ShowRewardedVideo() => session.Tell("RewardedVideoCompleted");
	public void ShowVideo() => session.Tell("VideoFinished");
}
