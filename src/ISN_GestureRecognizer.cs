/*
 * Parses a numeric string into an ISN_SwipeDirection and raises OnSwipe with it.
 */
using UnityEngine;
using System;

public class ISN_GestureRecognizer : ISN_Singleton<ISN_GestureRecognizer> {
	
	
	
	//Events
	public event Action<ISN_SwipeDirection> OnSwipe =  delegate {};

	
	void Awake () {
	}


	private void OnSwipeAction(string data) {
		int val =  System.Convert.ToInt32(data);
		OnSwipe(((ISN_SwipeDirection)val));
	}

}
