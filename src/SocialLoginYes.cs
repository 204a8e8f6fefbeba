/*
 * On click, reads the text of the sibling "Username" and "Password" inputs and passes both to
 * SocialManager.LoginUser.
 */
using UnityEngine;

public class SocialLoginYes : MonoBehaviour {

    void OnClick()
    {
        string username = transform.parent.FindChild("Username").GetComponent<UIInput>().text;
        string password = transform.parent.FindChild("Password").GetComponent<UIInput>().text;
        SocialManager.LoginUser(username, password);
    }
}
