/*
 * Authenticates the local user at startup; only after success are achievements loaded, and each
 * load then reports one achievement as complete.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
 
public class GameCenter : MonoBehaviour
{
    void Start()
    {
        Social.localUser.Authenticate(ProcessAuthentication);
    }
 
    void ProcessAuthentication(bool success)
    {
        if (success)
        {
            Social.LoadAchievements (ProcessLoadedAchievements);
        }
    }
 
    void ProcessLoadedAchievements(IAchievement[] achievements)
    {       
        // The loaded array goes unread, and the report's result is ignored.
        Social.ReportProgress("Achievement01", 100.0, result => { return;});
    }
}
