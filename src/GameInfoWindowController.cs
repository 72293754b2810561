/*
 * Info window that shows the title and version, closes on any confirm or cancel key, and forwards
 * its link buttons to GameManager.
 */
using UnityEngine;

public class GameInfoWindowController : WindowController
{
    public tk2dTextMesh heading;
    // Use this for initialization
	void Start () {
        // Set once in Start, so the heading shows the version read when the window first starts.
        heading.text = "Javelin Masters 2 "+Singleton<GameManager>.Instance.GetVersion();
	}
	
	// Update is called once per frame
	void Update () {
        if ((Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) || Input.GetKeyDown(KeyCode.Escape))
        {
            this.Continue();
        }
    }

    public void Continue()
    {
        this.DeactivateWindow();
        Singleton<GameManager>.Instance.ContinueAfterMenu();
    }

    /// <summary>
    /// Each link button only calls the matching GameManager method; this window stays open.
    /// </summary>
    public void PrivacyPolicy()
    {
        Singleton<GameManager>.Instance.OpenPrivacyPolicy();
    }

    public void OpenSelsarenWebsite()
    {
        Singleton<GameManager>.Instance.OpenSelsarenWebsite();
    }

    public void OpenValrerexFacebook()
    {
        Singleton<GameManager>.Instance.OpenValrerexFacebookPage();
    }

    public void OpenJavelinMastersFacebook()
    {
        Singleton<GameManager>.Instance.OpenJavelinFacebookPage();
    }
}
