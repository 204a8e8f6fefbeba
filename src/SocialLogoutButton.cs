/*
 * On click, logs out of one service. twitter is checked first, and if neither flag is set nothing
 * happens.
 */
using UnityEngine;

public class SocialLogoutButton : MonoBehaviour {

    public bool twitter, facebook;

	void OnClick () {
        if (twitter)
        {
            SocialManager.TwitterLogout();
        }else if (facebook)
        {
            SocialManager.FacebookLogout();
        }
	}
}
