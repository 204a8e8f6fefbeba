/*
 * Marks presses and selections as UI input. Awake treats the first two active UIInput fields it
 * finds as username and email, so at least two must be active at that point.
 */
using UnityEngine;

public class ConfirmButton : MonoBehaviour {

	tfMain main;
	UIInput[] elements;
	UIInput username, email;

	void Awake () {
		main = Camera.mainCamera.GetComponent<tfMain>();
		elements = NGUITools.FindActive<UIInput>();
		username = elements[0];
		email = elements[1];
	}
		
	void OnPress(bool down) {
		main.touchedUI = true;
	}
	
	void OnSelect(bool selected) {
		main.touchedUI = true;

	}
}
