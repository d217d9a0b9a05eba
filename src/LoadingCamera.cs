/*
 * Keeps the loading camera's orthographic size at half the screen height and its position at the
 * origin on every frame. The message is wrapped to the shorter screen side minus its borders and
 * laid out again each frame, so it follows resizes and rotations.
 */
using UnityEngine;
using Evrerel.Interface;
using System;


public class LoadingCamera : Control {
    public SpriteText message;
    
    
    public void ShowMessage() {
        message.SetActive(true);
        message.SetExpectedWidth(Math.Min(Screen.width, Screen.height) / PixelScale - message.BorderMin.x - message.BorderMax.x);
        Layout();
    }
    
	
	
	
	
	void Update () {
		// Half the screen height as the orthographic size makes one world unit cover one screen
		// pixel.
		GetComponent<Camera>().orthographicSize = Screen.height / 2f;
	    transform.position = new Vector3(0, 0, 0);
	    message.SetExpectedWidth(Math.Min(Screen.width, Screen.height) / PixelScale - message.BorderMin.x - message.BorderMax.x);
	    Layout();
	}
}
