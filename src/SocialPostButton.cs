/*
 * On click, calls InitiateTwitter or InitiateFacebook on SocialManager. twitter wins when both
 * flags are set, and neither flag does nothing.
 */
using UnityEngine;



public class SocialPostButton : MonoBehaviour {

    public bool twitter, facebook;

	void OnClick () {
        if (twitter)
        {
           SocialManager.InitiateTwitter();
        }
        else if (facebook)
        {
           SocialManager.InitiateFacebook();
        }
	}
	
}
