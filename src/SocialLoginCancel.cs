/*
 * Tells SocialManager that the login was cancelled when clicked.
 */
using UnityEngine;

public class SocialLoginCancel : MonoBehaviour {

    void OnClick()
    {
        SocialManager.LoginCancelled();
    }

}
