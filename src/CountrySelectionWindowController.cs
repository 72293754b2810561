/*
 * Lists countries as entries that each hold a code and show its flag; a short tap on an entry
 * inside the scroll area makes that code the player's country, saves if needed and closes the
 * window.
 */
using UnityEngine;

public class CountrySelectionEntry : MonoBehaviour
{
    public tk2dTextMesh countryCodeText;
    public SpriteRenderer countryFlagRenderer;

    private string countryCode = string.Empty;

    public void SetCountryCode(string countryCode)
    {
        this.countryCode = countryCode;

        Sprite flagSprite = Singleton<GameManager>.Instance.GetCountryFlagSprite(countryCode);
        // A code without a flag sprite hides the flag and still shows the code text.
        if (flagSprite == null)
        {
            countryFlagRenderer.gameObject.SetActive(false);
        }
        else
        {
            countryFlagRenderer.gameObject.SetActive(true);
            countryFlagRenderer.sprite = flagSprite;
        }

        countryCodeText.text = countryCode;
    }

    public string GetCountryCode()
    {
        return this.countryCode;
    }
}

public class CountrySelectionWindowController : WindowController
{
    public MenuCountrySelectionList countrySelectionList;
    public Collider scrollAreaCollider;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Escape))
        {
            Continue();
        }
    }

    public void Continue()
    {
        DeactivateWindow();
        Singleton<GameManager>.Instance.ContinueAfterMenu();
    }

    public void ReleaseHandler(GestureInfo gestureInfo)
    {
        Ray ray = Camera.main.ScreenPointToRay(gestureInfo.LastTouch.position);

        // Taps held over 0.2 s in total, or that moved, are ignored, so scrolling the list never
        // picks a country.
        if (gestureInfo.GetTotalDeltaTime() > 0.2 || gestureInfo.isMoveGesture)
        {
            // Must be a dragging/throwing action, not a click
            return;
        }

        RaycastHit rlScrollArea;
        // The tap must fall inside the scroll area first, so entries scrolled outside it can't be
        // picked.
        if (this.scrollAreaCollider.Raycast(ray, out rlScrollArea, 1000f))
        {
            RaycastHit rlButtons;
            // Bit mask for the CountrySelector layer only, so the second ray hits entry colliders
            // and ignores every other layer.
            int layerMask = 1 << LayerMask.NameToLayer("CountrySelector");
            if (Physics.Raycast(ray, out rlButtons, 1000, layerMask))
            {
                Collider col = rlButtons.collider;
                CountrySelectionEntry cse = col.gameObject.GetComponent<CountrySelectionEntry>();
                if (cse != null)
                {
                    string newCountryCode = cse.GetCountryCode();
                    string oldCountryCode = Singleton<GameManager>.Instance.PlayerCountryCode;

                    Singleton<GameManager>.Instance.PlayerCountryCode = newCountryCode;

                    // Read before being cleared: confirming the same code still saves when that
                    // code was only the default, e.g. an unchanged code with isDefaultCountryCode
                    // true.
                    bool oldIsDefaultCountry = Singleton<GameManager>.Instance.isDefaultCountryCode;
                    Singleton<GameManager>.Instance.isDefaultCountryCode = false;

                    if (newCountryCode != oldCountryCode || oldIsDefaultCountry)
                    {
                        // Country changed
                        SaveLoad.Save();
                    }
                    this.Continue();
                }
            }
        }
    }
}
