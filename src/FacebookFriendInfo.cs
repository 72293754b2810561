/*
 * Holds one friend's id, name and whether they have the app; the constructor leaves other null.
 */
using System.Collections.Generic;

public class FacebookFriendInfo
{
    public string id;
    public string name;
    public bool appInstalled;
    public Dictionary<string, string> other;

    public FacebookFriendInfo(string id, string name, bool appInstalled)
    {
        this.id = id;
        this.name = name;
        this.appInstalled = appInstalled;
    }
}
