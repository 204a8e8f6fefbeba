/*
 * Sets the text of the UILabel on this same object.
 */
using UnityEngine;

public class NewsFeedContent : MonoBehaviour {

    public void SetContent(string text)
    {
        gameObject.transform.GetComponent<UILabel>().text = text;
    }
}
