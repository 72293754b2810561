/*
 * Persists the player state held by Singleton<GameManager>.Instance into PlayerPrefs and reads it
 * back. Load supports four stored layouts, chosen by the PrefsVersion key. Save always writes the
 * newest layout through SaveV6 and SetPrefsV6, so a save read by LoadV5, LoadV4 or LoadV3 is
 * rewritten in the newest layout at the next Save. Several values sit beside a timestamp and a
 * check value from PlayerControl.Calc: saving writes such a value only while its check still
 * matches, and loading sets all three afresh. A SHA-1 hex digest of the scored and purchased items
 * is stored under CS, and each loader rebuilds it and resets those items when it differs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// All members are static and read or write fields of Singleton&lt;GameManager&gt;.Instance, so
/// that GameManager must be reachable before Save or Load is called.
/// </summary>
public class SaveLoad : MonoBehaviour {
    private static string hashSource;

    /// <summary>
    /// Always writes the version 6 layout; no path saves in an older layout, so the older loaders
    /// only ever read data written before version 6 existed.
    /// </summary>
    public static void Save() {
        SaveV6();
    }

    /// <summary>
    /// Dispatches on the stored PrefsVersion text. An absent key reads as string.Empty and, like
    /// any value other than 3 to 6, matches no branch, so false is returned with GameManager
    /// untouched. From a loader, true means the rebuilt checksum matched. False means scores and
    /// equipment were reset after the other fields had already been loaded.
    /// </summary>
    public static bool Load() {
        hashSource = string.Empty;

        string prefsVersion = PlayerPrefs.GetString( "PrefsVersion", string.Empty );

        if ( prefsVersion.CompareTo( "6" ) == 0 ) {
            return LoadV6();
        } else if ( prefsVersion.CompareTo( "5" ) == 0 ) {
            return LoadV5();
        } else if ( prefsVersion.CompareTo( "4" ) == 0 ) {
            return LoadV4();
        } else if ( prefsVersion.CompareTo( "3" ) == 0 ) {
            return LoadV3();
        }
        return false;
    }



    /// <summary>
    /// The version tag is set first and PlayerPrefs.Save is called only after every key has been
    /// set, so one Save call flushes a complete version 6 set.
    /// </summary>
    private static void SaveV6() {
        PlayerPrefs.SetString( "PrefsVersion", "6" );
        SetPrefsV6();
        PlayerPrefs.Save();
    }

    private static void SetPrefsV6() {
        GameManager gm = Singleton<GameManager>.Instance;
        // Booleans are stored as the integers 1 and 0, and the loaders treat only exactly 1 as
        // true.
        PlayerPrefs.SetInt( "AR", gm.askRating ? 1 : 0 );
        PlayerPrefs.SetInt( "GSC", gm.gameStartCount );
        // GV is read back only by LoadV3, which uses it to decide whether LANG is loaded.
        PlayerPrefs.SetString( "GV", gm.GetVersion() );
        // Concatenating an enum with an empty string yields the member name, such as
        // GooglePlayGames, which is the exact spelling the loaders compare against; renaming a
        // SocialProvider member would make stored values stop matching.
        PlayerPrefs.SetString( "SOCIAL", "" + gm.socialProvider );
        PlayerPrefs.SetString( "LANG", "" + gm.languageCode );
        PlayerPrefs.SetString( "PID", gm.PlayerId );
        PlayerPrefs.SetString( "PNAME", gm.PlayerName );

        // A null country code deletes the key instead of storing it, so the loaders read
        // string.Empty and skip SetLoadedPlayerCountryCode.
        if ( gm.PlayerCountryCode != null ) {
            PlayerPrefs.SetString( "PCC", gm.PlayerCountryCode );
        } else {
            PlayerPrefs.DeleteKey( "PCC" );
        }
        PlayerPrefs.SetInt( "PCCD", gm.isDefaultCountryCode ? 1 : 0 );

        // The best result is written only if PlayerControl.Calc over the value and its timestamp
        // abrut still equals the check value abrs recorded with it; otherwise the ATBEST already
        // in storage is kept. The loaders set abrut and abrs together with the value, so a value
        // that came from a load passes this comparison.
        if ( PlayerControl.Calc( gm.AlltimeBestResult, gm.abrut ) == gm.abrs ) {
            PlayerPrefs.SetFloat( "ATBEST", gm.AlltimeBestResult );
        }


        // Both strings become comma-separated date:value lists, for example d1:12.5,d2:30, where
        // each date is whatever FormatAsDate returned for that day.
        string superSkillStr = string.Empty;
        string superSkillBonusStr = string.Empty;       
        DateTime dt = DateTime.Now;
        // Walks 51 slots. Slots 0 to 49 cover today and the 49 days before it, and slot 50 is
        // replaced by the fixed key old. Entries kept under any other key are not written here, so
        // they are gone after the next load.
        for ( int i = 0; i < 51; i++ ) {
            string date = gm.FormatAsDate( dt );
            if ( i == 50 ) {
                date = "old";
            }
            // An entry is written only when its check value in ssds still equals Calc over the
            // distance and its timestamp in ssduts; the bonus branch below applies the same rule
            // with ssbs and ssbuts.
            if ( gm.superSkillDistances.ContainsKey( date ) && PlayerControl.Calc( gm.superSkillDistances[date], gm.ssduts[date] ) == gm.ssds[date] ) {
                if ( !string.IsNullOrEmpty( superSkillStr ) ) {
                    superSkillStr += ",";
                }
                // Invariant culture keeps the decimal separator a dot, so a comma decimal cannot
                // be confused with the list separator; LoadV6 parses with the same culture.
                superSkillStr += date + ":" + gm.superSkillDistances[date].ToString( CultureInfo.InvariantCulture );
            }
            if ( gm.superSkillBonuses.ContainsKey( date ) && PlayerControl.Calc( gm.superSkillBonuses[date], gm.ssbuts[date] ) == gm.ssbs[date] ) {
                if ( !string.IsNullOrEmpty( superSkillBonusStr ) ) {
                    superSkillBonusStr += ",";
                }
                superSkillBonusStr += date + ":" + gm.superSkillBonuses[date].ToString( CultureInfo.InvariantCulture );
            }
            // Stepping back one day per pass produces the same dates that the loaders put into
            // their 50-entry usableDateStrs window.
            dt = dt.AddDays( -1 );
        }

        string doneCompsStr = string.Empty;
        // Each competition is saved as playerId:score. Player ids must not contain a comma or a
        // colon, because the loaders split on both and reject any entry that does not give exactly
        // two parts.
        foreach ( HighScoreListEntry e in gm.doneCompetitions ) {
            if ( !string.IsNullOrEmpty( doneCompsStr ) ) {
                doneCompsStr += ",";
            }
            doneCompsStr += e.playerId + ":" + e.score.ToString( CultureInfo.InvariantCulture );
        }
        PlayerPrefs.SetString( "DC", doneCompsStr );

        string doneFriendCompsStr = string.Empty;
        // Friend competitions use the same format under DFC; LoadV6 and LoadV5 pass true to
        // AddDoneCompetition for these and false for DC.
        foreach ( HighScoreListEntry e in gm.doneFriendCompetitions ) {
            if ( !string.IsNullOrEmpty( doneFriendCompsStr ) ) {
                doneFriendCompsStr += ",";
            }
            doneFriendCompsStr += e.playerId + ":" + e.score.ToString( CultureInfo.InvariantCulture );
        }
        PlayerPrefs.SetString( "DFC", doneFriendCompsStr );

        // These strings hold only the entries that passed their checks above. The same strings
        // also go into the checksum, so the stored ST and SB are exactly what the digest covers.
        PlayerPrefs.SetString( "ST", superSkillStr );
        PlayerPrefs.SetString( "SB", superSkillBonusStr );
        // Positions are stored per axis; the loaders read all six coordinates only when TB.x
        // exists.
        PlayerPrefs.SetFloat( "TB.x", gm.throwButtonPos.x );
        PlayerPrefs.SetFloat( "TB.y", gm.throwButtonPos.y );
        PlayerPrefs.SetFloat( "LB.x", gm.leftStepButtonPos.x );
        PlayerPrefs.SetFloat( "LB.y", gm.leftStepButtonPos.y );
        PlayerPrefs.SetFloat( "RB.x", gm.rightStepButtonPos.x );
        PlayerPrefs.SetFloat( "RB.y", gm.rightStepButtonPos.y );
        PlayerPrefs.SetFloat( "BS", gm.buttonScale );
        PlayerPrefs.SetInt( "PRL", gm.previouslyInformedRankingLeague );
        PlayerPrefs.SetString( "PRLN", gm.previouslyInformedRankingListName );
        PlayerPrefs.SetInt( "RGE", gm.isRageGoodieEnabled ? 1 : 0 );
        PlayerPrefs.SetInt( "ZGE", gm.isZenGoodieEnabled ? 1 : 0 );

        // Equipment is stored as fixed words rather than enum names or numbers, and the loaders
        // map these words back and log any other word. Any JavelinType not tested here,
        // BasicJavelin included, is stored as Basic.
        string javelinTypeStr = "Basic";
        if ( gm.currentJavelinType == GameManager.JavelinType.AdvancedJavelin ) {
            javelinTypeStr = "Advanced";
        } else if ( gm.currentJavelinType == GameManager.JavelinType.ProJavelin ) {
            javelinTypeStr = "Pro";
        } else if ( gm.currentJavelinType == GameManager.JavelinType.SuperJavelin ) {
            javelinTypeStr = "Super";
        }
        PlayerPrefs.SetString( "JT", javelinTypeStr );

        // Shoes start from None, so any ShoeType value not listed is saved as None.
        string shoeTypeStr = "None";
        if ( gm.currentShoeType == GameManager.ShoeType.BasicShoes ) {
            shoeTypeStr = "Basic";
        } else if ( gm.currentShoeType == GameManager.ShoeType.AdvancedShoes ) {
            shoeTypeStr = "Advanced";
        } else if ( gm.currentShoeType == GameManager.ShoeType.ProShoes ) {
            shoeTypeStr = "Pro";
        } else if ( gm.currentShoeType == GameManager.ShoeType.SuperShoes ) {
            shoeTypeStr = "Super";
        }
        PlayerPrefs.SetString( "SHT", shoeTypeStr );

        // Thrower types other than Strong and Fast are saved as Basic.
        string throwerTypeStr = "Basic";
        if ( gm.currentThrowerType == GameManager.ThrowerType.StrongThrower ) {
            throwerTypeStr = "Strong";
        } else if ( gm.currentThrowerType == GameManager.ThrowerType.FastThrower ) {
            throwerTypeStr = "Fast";
        }
        PlayerPrefs.SetString( "TT", throwerTypeStr );
        // The recording setting is stored as its numeric enum value, so reordering
        // RecordingSetting members would change what stored numbers mean on load; the loaders use
        // 2 when RO is absent.
        PlayerPrefs.SetInt( "RO", (int)gm.recordingSetting );

        PlayerPrefs.SetInt( "SSL", gm.superSkillLearned ? 1 : 0 );
        PlayerPrefs.SetInt( "GSE", gm.isGrandStandGoodieEnabled ? 1 : 0 );
        // csm is stored as a float, but only its truncated integer part enters the checksum below.
        PlayerPrefs.SetFloat( "CSM", gm.csm );
        // VR is covered by the checksum; the purchase code under GPVPC is not.
        PlayerPrefs.SetString( "VR", gm.vitaminsReceived );
        PlayerPrefs.SetString( "GPVPC", gm.googlePlayVitaminsPurchaseCode );



        // The competition count is stored with today's date, so a load on a different day starts
        // the count again at zero.
        int tcc = gm.todaysCompetitionCount;
        string tccDate = gm.FormatAsDate( System.DateTime.Now );

        // If the count no longer matches its check value tcccs, 100 is stored instead. Because the
        // checksum below is built from tcc, the digest agrees with whatever number was stored.
        if ( PlayerControl.Calc( gm.todaysCompetitionCount, gm.tccut ) != gm.tcccs ) {
            tcc = 100;
        }

        PlayerPrefs.SetString( "TCCD", tccDate );
        PlayerPrefs.SetInt( "TCC", tcc );




        // The order and literal pieces must stay identical to the string LoadV6 builds, or every
        // load fails its checksum and resets scores. Floats enter as int casts, so 87.9
        // contributes 87. Booleans concatenate as True or False, so Rage enabled with Zen disabled
        // gives TrueFalse.
        string preSecStr = "kipsakka" + (int)gm.AlltimeBestResult + "skiils" + superSkillStr + ",sbs:" + superSkillBonusStr +
            "." + gm.isRageGoodieEnabled + gm.isZenGoodieEnabled + javelinTypeStr + ",zoes=" + shoeTypeStr + ",thr:" + throwerTypeStr +
            ",csmis:" + (int)gm.csm + ",jeij,v,vr:" + gm.vitaminsReceived + ",tcc:" + tcc + ",tccd:" + tccDate;
        // Uses this class's sha1, so CS holds 40 lowercase hex characters.
        string checkSum = sha1( preSecStr );
        PlayerPrefs.SetString( "CS", checkSum );
    }


    /// <summary>
    /// Reads every version 6 key into GameManager, falling back to a default for each absent key.
    /// It then rebuilds the checksum string from the raw stored strings and compares its digest
    /// with CS. Fields outside the reset block, such as player id, button layout and competition
    /// lists, keep their loaded values even when false is returned.
    /// </summary>
    private static bool LoadV6() {
        GameManager gm = Singleton<GameManager>.Instance;

        // AR defaults to 1, so a missing key leaves the rating prompt enabled.
        gm.askRating = PlayerPrefs.GetInt( "AR", 1 ) == 1;
        // Every load adds one to the stored start count, and SetPrefsV6 writes the new number
        // back, so each Load followed by Save raises it by one.
        gm.gameStartCount = PlayerPrefs.GetInt( "GSC", 0 ) + 1;

        // An absent key means Facebook; an unrecognised provider name leaves gm.socialProvider
        // unchanged.
        string usedSocial = PlayerPrefs.GetString( "SOCIAL", "Facebook" );
        if ( usedSocial == "Facebook" ) {
            gm.socialProvider = GameManager.SocialProvider.Facebook;
        } else if ( usedSocial == "GooglePlayGames" ) {
            gm.socialProvider = GameManager.SocialProvider.GooglePlayGames;
        } else if ( usedSocial == "GameCenter" ) {
            gm.socialProvider = GameManager.SocialProvider.GameCenter;
        }
        gm.languageCode = PlayerPrefs.GetString( "LANG", string.Empty );
        gm.PlayerId = PlayerPrefs.GetString( "PID", "Me" );
        gm.PlayerName = PlayerPrefs.GetString( "PNAME", "Me" );
        // The loaded value gets a fresh timestamp and check value. This is what lets the Calc
        // comparison in SetPrefsV6 pass for it on the next save.
        gm.AlltimeBestResult = PlayerPrefs.GetFloat( "ATBEST", 0f );
        gm.abrut = Time.time;
        gm.abrs = PlayerControl.Calc( gm.AlltimeBestResult, gm.abrut );
        gm.isDefaultCountryCode = PlayerPrefs.GetInt( "PCCD", 0 ) == 1;
        string loadedPlayerCountryCode = PlayerPrefs.GetString( "PCC", string.Empty );
        // Empty occurs when the key was deleted on save because the code was null; GameManager's
        // country code is then left as it was.
        if ( !string.IsNullOrEmpty( loadedPlayerCountryCode ) ) {
            gm.SetLoadedPlayerCountryCode( loadedPlayerCountryCode );
        }

        // Only key membership is tested; it holds the FormatAsDate text for today and the previous
        // 49 days.
        Dictionary<string, bool> usableDateStrs = new Dictionary<string, bool>();
        DateTime dt = DateTime.Now;
        // Covers the same 50 days as the dated slots written by SetPrefsV6. An entry whose day has
        // dropped out of the window since saving is folded into old below.
        for ( int i = 0; i < 50; i++ ) {
            usableDateStrs[gm.FormatAsDate( dt )] = true;
            dt = dt.AddDays( -1 );
        }


        string superSkillStr = PlayerPrefs.GetString( "ST", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillStr ) ) {
            string[] distances = superSkillStr.Split( ',' );
            foreach ( string dStr in distances ) {
                string[] strParts = dStr.Split( ':' );
                // An entry without exactly one colon is logged and skipped, and the remaining
                // entries still load.
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV6 - could not parse entry '" + dStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedDistance = 0;
                    // The value is parsed with the invariant culture, the same culture the float was
                    // formatted with when it was concatenated on save.
                    bool parsed = float.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedDistance );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV6 - could not parse float from " + value );
                    } else {
                        // An in-window date keeps its own key with a fresh timestamp and check
                        // value. A date appearing twice in the string overwrites the earlier
                        // entry.
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillDistances[date] = parsedDistance;
                            gm.ssduts[date] = Time.time;
                            gm.ssds[date] = PlayerControl.Calc( parsedDistance, gm.ssduts[date] );

                            // The entry for today also seeds today's best result and its own
                            // timestamp and check pair, so the day's best carries over a restart.
                            if ( date == gm.FormatAsDate( DateTime.Now ) ) {
                                gm.todayString = date;
                                gm.todaysBestResult = parsedDistance;
                                gm.tbrut = Time.time;
                                gm.tbrs = PlayerControl.Calc( gm.todaysBestResult, gm.tbrut );
                            }
                        } else {
                            // Out-of-window entries are summed into old, and so is the stored old
                            // entry whenever no window date equals old. For example, with old:40
                            // and an expired day worth 12, old ends at 52 with a fresh check value
                            // for the sum.
                            if ( !gm.superSkillDistances.ContainsKey( "old" ) ) {
                                gm.superSkillDistances["old"] = 0;
                            }
                            gm.superSkillDistances["old"] += parsedDistance;
                            gm.ssduts["old"] = Time.time;
                            gm.ssds["old"] = PlayerControl.Calc( gm.superSkillDistances["old"], gm.ssduts["old"] );
                        }
                    }
                }
            }
        }

        // Bonuses follow the same window and old-folding rules as distances but do not touch
        // today's best result.
        string superSkillBonusStr = PlayerPrefs.GetString( "SB", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillBonusStr ) ) {
            string[] bonuses = superSkillBonusStr.Split( ',' );
            foreach ( string bStr in bonuses ) {
                string[] strParts = bStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV6 - could not parse super skill bonus entry '" + bStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedBonus = 0;
                    bool parsed = float.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedBonus );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV6 - could not parse float from bonus " + value );
                    } else {
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillBonuses[date] = parsedBonus;
                            gm.ssbuts[date] = Time.time;
                            gm.ssbs[date] = PlayerControl.Calc( parsedBonus, gm.ssbuts[date] );
                        } else {
                            if ( !gm.superSkillBonuses.ContainsKey( "old" ) ) {
                                gm.superSkillBonuses["old"] = 0;
                            }
                            gm.superSkillBonuses["old"] += parsedBonus;
                            gm.ssbuts["old"] = Time.time;
                            gm.ssbs["old"] = PlayerControl.Calc( gm.superSkillBonuses["old"], gm.ssbuts["old"] );
                        }
                    }
                }
            }
        }



        // Each valid pair goes to AddDoneCompetition with false for the regular list; the friend
        // list below passes true.
        string doneCompsStr = PlayerPrefs.GetString( "DC", string.Empty );
        if ( !string.IsNullOrEmpty( doneCompsStr ) ) {
            string[] doneComps = doneCompsStr.Split( ',' );
            foreach ( string dcStr in doneComps ) {
                string[] strParts = dcStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV6 - could not parse done competition entry '" + dcStr + "', didn't get 2 values" );
                } else {
                    string playerId = strParts[ 0 ];
                    string parseMe = strParts[ 1 ];
                    float parsedFl;
                    bool canParse = float.TryParse( parseMe, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedFl );
                    if ( !canParse ) {
                        Debug.LogError("SaveLoad:LoadV6 - could not parse float from score string '" + parseMe + " of done competition entry '" + dcStr + "'" );
                    } else {
                        gm.AddDoneCompetition( playerId, parsedFl, false );
                    }
                }
            }
        }

        string doneFriendCompsStr = PlayerPrefs.GetString( "DFC", string.Empty );
        if ( !string.IsNullOrEmpty( doneFriendCompsStr ) ) {
            string[] doneFriendComps = doneFriendCompsStr.Split( ',' );
            foreach ( string dfcStr in doneFriendComps ) {
                string[] strParts = dfcStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV6 - could not parse done friend competition entry '" + dfcStr + "', didn't get 2 values" );
                } else {
                    string playerId = strParts[ 0 ];
                    string parseMe = strParts[ 1 ];
                    float parsedFl;
                    bool canParse = float.TryParse( parseMe, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedFl );
                    if ( !canParse ) {
                        Debug.LogError( "SaveLoad:LoadV6 - could not parse float from score string '" + parseMe + " of done friend competition entry '" + dfcStr + "'");
                    } else {
                        gm.AddDoneCompetition( playerId, parsedFl, true );
                    }
                }
            }
        }

        // All six button coordinates are read only when TB.x exists, so GameManager keeps its
        // current layout when positions were never saved. If TB.x alone is present, the other five
        // read as 0.
        if ( PlayerPrefs.HasKey( "TB.x" ) ) {
            gm.throwButtonPos.x = PlayerPrefs.GetFloat( "TB.x", 0 );
            gm.throwButtonPos.y = PlayerPrefs.GetFloat( "TB.y", 0 );
            gm.leftStepButtonPos.x = PlayerPrefs.GetFloat( "LB.x", 0 );
            gm.leftStepButtonPos.y = PlayerPrefs.GetFloat( "LB.y", 0 );
            gm.rightStepButtonPos.x = PlayerPrefs.GetFloat( "RB.x", 0 );
            gm.rightStepButtonPos.y = PlayerPrefs.GetFloat( "RB.y", 0 );
        }
        // The same guard applies to button scale, which keeps GameManager's current scale when BS
        // is absent.
        if ( PlayerPrefs.HasKey( "BS" ) ) {
            gm.buttonScale = PlayerPrefs.GetFloat( "BS", 1.0f );
        }
        gm.previouslyInformedRankingLeague = PlayerPrefs.GetInt( "PRL", 0 );
        gm.previouslyInformedRankingListName = PlayerPrefs.GetString( "PRLN", string.Empty );
        gm.isRageGoodieEnabled = PlayerPrefs.GetInt( "RGE", 0 ) == 1;
        gm.isZenGoodieEnabled = PlayerPrefs.GetInt("ZGE", 0) == 1;


        // Starts from Basic and changes only on a known word. An empty or unknown word logs an
        // error and leaves Basic. Super is accepted only in versions 5 and 6.
        string javelinTypeStr = PlayerPrefs.GetString( "JT", string.Empty );
        gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
        // Basic needs no assignment but is listed so that it does not fall through to the error
        // branch.
        if ( javelinTypeStr == "Basic" ) {
        } else if ( javelinTypeStr == "Advanced" ) {
            gm.currentJavelinType = GameManager.JavelinType.AdvancedJavelin;
        } else if ( javelinTypeStr == "Pro" ) {
            gm.currentJavelinType = GameManager.JavelinType.ProJavelin;
        } else if ( javelinTypeStr == "Super" ) {
            gm.currentJavelinType = GameManager.JavelinType.SuperJavelin;
        } else {
            Debug.LogError( "SaveLoad::LoadV6 - loading javelin type " + javelinTypeStr + " not supported" );
        }

        // Shoes map the same way, starting from None.
        string shoeTypeStr = PlayerPrefs.GetString( "SHT", string.Empty );
        gm.currentShoeType = GameManager.ShoeType.None;
        if ( shoeTypeStr == "None" ) {
        } else if ( shoeTypeStr == "Basic" ) {
            gm.currentShoeType = GameManager.ShoeType.BasicShoes;
        } else if ( shoeTypeStr == "Advanced" ) {
            gm.currentShoeType = GameManager.ShoeType.AdvancedShoes;
        } else if ( shoeTypeStr == "Pro" ) {
            gm.currentShoeType = GameManager.ShoeType.ProShoes;
        } else if ( shoeTypeStr == "Super" ) {
            gm.currentShoeType = GameManager.ShoeType.SuperShoes;
        } else {
            Debug.LogError( "SaveLoad::LoadV6 - loading shoe type " + shoeTypeStr + " not supported" );
        }

        // The thrower mapping starts from BasicThrower and accepts Strong and Fast.
        string throwerTypeStr = PlayerPrefs.GetString( "TT", string.Empty );
        gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
        if ( throwerTypeStr == "Basic" ) {
        } else if ( throwerTypeStr == "Strong" ) {
            gm.currentThrowerType = GameManager.ThrowerType.StrongThrower;
        } else if ( throwerTypeStr == "Fast" ) {
            gm.currentThrowerType = GameManager.ThrowerType.FastThrower;
        } else {
            Debug.LogError( "SaveLoad::LoadV6 - loading thrower type " + throwerTypeStr + " not supported" );
        }
        gm.isGrandStandGoodieEnabled = PlayerPrefs.GetInt( "GSE", 0 ) == 1;
        // Any stored integer is cast directly to RecordingSetting; 2 is used when RO is absent.
        gm.recordingSetting = (GameManager.RecordingSetting) PlayerPrefs.GetInt( "RO", 2 );
        gm.superSkillLearned = PlayerPrefs.GetInt( "SSL", 0 ) == 1;
        gm.csm = PlayerPrefs.GetFloat( "CSM", 0 );
        gm.vitaminsReceived = PlayerPrefs.GetString( "VR" );
        // The vitamins text is paired with a realtimeSinceStartup timestamp and the check value
        // vcs, whereas distances and best results are stamped with Time.time.
        gm.vrut = Time.realtimeSinceStartup;
        gm.vcs = PlayerControl.Calc( gm.vitaminsReceived, gm.vrut );
        gm.googlePlayVitaminsPurchaseCode = PlayerPrefs.GetString( "GPVPC", string.Empty );

        // The stored count is restored only when the saved date equals today's. A save from an
        // earlier day yields 0, still with a fresh timestamp and check value.
        string tccDate = PlayerPrefs.GetString( "TCCD", string.Empty );
        int tcc = PlayerPrefs.GetInt( "TCC", 0 );
        if ( gm.FormatAsDate( System.DateTime.Now ) == tccDate ) {
            gm.todaysCompetitionCount = tcc;
            gm.tccut = Time.realtimeSinceStartup;
            gm.tcccs = PlayerControl.Calc( gm.todaysCompetitionCount, gm.tccut );
        } else {
            gm.todaysCompetitionCount = 0;
            gm.tccut = Time.realtimeSinceStartup;
            gm.tcccs = PlayerControl.Calc( (float) gm.todaysCompetitionCount, gm.tccut );
        }
        

        // Built from the raw stored ST, SB, JT, SHT, TT, TCC and TCCD values rather than from what
        // survived parsing. It therefore reproduces SetPrefsV6's string exactly when those keys
        // are unchanged. tcc here is the stored count even when the date branch above set the
        // count to 0.
        string preSecStr = "kipsakka" + (int)gm.AlltimeBestResult + "skiils" + superSkillStr + ",sbs:" + superSkillBonusStr +
            "." + gm.isRageGoodieEnabled + gm.isZenGoodieEnabled + javelinTypeStr + ",zoes=" + shoeTypeStr + ",thr:" + throwerTypeStr +
            ",csmis:" + (int)gm.csm + ",jeij,v,vr:" + gm.vitaminsReceived + ",tcc:" + tcc + ",tccd:" + tccDate;
        // The digest comes from STools.sha1 and is compared as text with the stored CS value.
        string checkSum = STools.sha1( preSecStr );
        string pChecksum = PlayerPrefs.GetString( "CS" );
        if ( checkSum != pChecksum ) {
            // Only best result, distance and bonus maps, equipment, the Rage goodie and csm are
            // reset. Today's best result, the Zen goodie, the competition count and the other
            // loaded fields keep their loaded values.
            Debug.LogError( "SaveLoad::LoadV6 - wrong checksum in saved game, resetting scores" );
            gm.AlltimeBestResult = 0;
            gm.superSkillDistances.Clear();
            gm.superSkillBonuses.Clear();
            gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
            gm.currentShoeType = GameManager.ShoeType.None;
            gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
            gm.isRageGoodieEnabled = false;
            gm.csm = 0;
            return false;
        }


        return true;
    }


    /// <summary>
    /// Reads the version 5 layout, which has the same keys as version 6 minus TCC and TCCD. Floats
    /// are parsed with float.TryParse's default style and current culture, and the checksum string
    /// ends after the vitamins value.
    /// </summary>
    private static bool LoadV5() {
        GameManager gm = Singleton<GameManager>.Instance;

        gm.askRating = PlayerPrefs.GetInt( "AR", 1 ) == 1;
        gm.gameStartCount = PlayerPrefs.GetInt( "GSC", 0 ) + 1;

        string usedSocial = PlayerPrefs.GetString( "SOCIAL", "Facebook" );
        if ( usedSocial == "Facebook" ) {
            gm.socialProvider = GameManager.SocialProvider.Facebook;
        } else if ( usedSocial == "GooglePlayGames" ) {
            gm.socialProvider = GameManager.SocialProvider.GooglePlayGames;
        } else if ( usedSocial == "GameCenter" ) {
            gm.socialProvider = GameManager.SocialProvider.GameCenter;
        }
        gm.languageCode = PlayerPrefs.GetString( "LANG", string.Empty );
        gm.PlayerId = PlayerPrefs.GetString( "PID", "Me" );
        gm.PlayerName = PlayerPrefs.GetString( "PNAME", "Me" );
        gm.AlltimeBestResult = PlayerPrefs.GetFloat( "ATBEST", 0f );
        gm.abrut = Time.time;
        gm.abrs = PlayerControl.Calc( gm.AlltimeBestResult, gm.abrut );
        gm.isDefaultCountryCode = PlayerPrefs.GetInt( "PCCD", 0 ) == 1;
        string loadedPlayerCountryCode = PlayerPrefs.GetString( "PCC", string.Empty );
        if ( !string.IsNullOrEmpty( loadedPlayerCountryCode ) ) {
            gm.SetLoadedPlayerCountryCode( loadedPlayerCountryCode );
        }

        Dictionary<string, bool> usableDateStrs = new Dictionary<string, bool>();
        DateTime dt = DateTime.Now;
        for ( int i = 0; i < 50; i++ ) {
            usableDateStrs[gm.FormatAsDate( dt )] = true;
            dt = dt.AddDays( -1 );
        }


        string superSkillStr = PlayerPrefs.GetString( "ST", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillStr ) ) {
            string[] distances = superSkillStr.Split( ',' );
            foreach ( string dStr in distances ) {
                string[] strParts = dStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV5 - could not parse entry '" + dStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedDistance = 0;
                    // Without an explicit culture, this parse follows the device's current number
                    // format rather than the invariant one LoadV6 uses.
                    bool parsed = float.TryParse( value, out parsedDistance );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV5 - could not parse float from " + value );
                    } else {
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillDistances[date] = parsedDistance;
                            gm.ssduts[date] = Time.time;
                            gm.ssds[date] = PlayerControl.Calc( parsedDistance, gm.ssduts[date] );
                            
                            if ( date == gm.FormatAsDate( DateTime.Now ) ) {
                                gm.todayString = date;
                                gm.todaysBestResult = parsedDistance;
                                gm.tbrut = Time.time;
                                gm.tbrs = PlayerControl.Calc( gm.todaysBestResult, gm.tbrut );
                            }
                        } else {
                            if ( !gm.superSkillDistances.ContainsKey( "old" ) ) {
                                gm.superSkillDistances["old"] = 0;
                            }
                            gm.superSkillDistances["old"] += parsedDistance;
                            gm.ssduts["old"] = Time.time;
                            gm.ssds["old"] = PlayerControl.Calc( gm.superSkillDistances["old"], gm.ssduts["old"] );
                        }
                    }
                }
            }
        }

        string superSkillBonusStr = PlayerPrefs.GetString( "SB", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillBonusStr ) ) {
            string[] bonuses = superSkillBonusStr.Split( ',' );
            foreach ( string bStr in bonuses ) {
                string[] strParts = bStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV5 - could not parse super skill bonus entry '" + bStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedBonus = 0;
                    bool parsed = float.TryParse( value, out parsedBonus );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV5 - could not parse float from bonus " + value );
                    } else {
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillBonuses[date] = parsedBonus;
                            gm.ssbuts[date] = Time.time;
                            gm.ssbs[date] = PlayerControl.Calc( parsedBonus, gm.ssbuts[date] );
                        } else {
                            if ( !gm.superSkillBonuses.ContainsKey( "old" ) ) {
                                gm.superSkillBonuses["old"] = 0;
                            }
                            gm.superSkillBonuses["old"] += parsedBonus;
                            gm.ssbuts["old"] = Time.time;
                            gm.ssbs["old"] = PlayerControl.Calc( gm.superSkillBonuses["old"], gm.ssbuts["old"] );
                        }
                    }
                }
            }
        }



        string doneCompsStr = PlayerPrefs.GetString( "DC", string.Empty );
        if ( !string.IsNullOrEmpty( doneCompsStr ) ) {
            string[] doneComps = doneCompsStr.Split( ',' );
            foreach ( string dcStr in doneComps ) {
                string[] strParts = dcStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV5 - could not parse done competition entry '" + dcStr + "', didn't get 2 values" );
                } else {
                    string playerId = strParts[ 0 ];
                    string parseMe = strParts[ 1 ];
                    float parsedFl;
                    bool canParse = float.TryParse( parseMe, out parsedFl );
                    if ( !canParse ) {
                        Debug.LogError( "SaveLoad:LoadV5 - could not parse float from score string '" + parseMe + " of done competition entry '" + dcStr + "'" );
                    } else {
                        gm.AddDoneCompetition( playerId, parsedFl, false );
                    }
                }
            }
        }

        string doneFriendCompsStr = PlayerPrefs.GetString( "DFC", string.Empty );
        if ( !string.IsNullOrEmpty( doneFriendCompsStr ) ) {
            string[] doneFriendComps = doneFriendCompsStr.Split( ',' );
            foreach ( string dfcStr in doneFriendComps ) {
                string[] strParts = dfcStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV5 - could not parse done friend competition entry '" + dfcStr + "', didn't get 2 values" );
                } else {
                    string playerId = strParts[ 0 ];
                    string parseMe = strParts[ 1 ];
                    float parsedFl;
                    bool canParse = float.TryParse( parseMe, out parsedFl );
                    if ( !canParse ) {
                        Debug.LogError( "SaveLoad:LoadV5 - could not parse float from score string '" + parseMe + " of done friend competition entry '" + dfcStr + "'" );
                    } else {
                        gm.AddDoneCompetition( playerId, parsedFl, true );
                    }
                }
            }
        }

        if ( PlayerPrefs.HasKey( "TB.x" ) ) {
            gm.throwButtonPos.x = PlayerPrefs.GetFloat( "TB.x", 0 );
            gm.throwButtonPos.y = PlayerPrefs.GetFloat( "TB.y", 0 );
            gm.leftStepButtonPos.x = PlayerPrefs.GetFloat( "LB.x", 0 );
            gm.leftStepButtonPos.y = PlayerPrefs.GetFloat( "LB.y", 0 );
            gm.rightStepButtonPos.x = PlayerPrefs.GetFloat( "RB.x", 0 );
            gm.rightStepButtonPos.y = PlayerPrefs.GetFloat( "RB.y", 0 );
        }
        if ( PlayerPrefs.HasKey( "BS" ) ) {
            gm.buttonScale = PlayerPrefs.GetFloat( "BS", 1.0f );
        }
        gm.previouslyInformedRankingLeague = PlayerPrefs.GetInt( "PRL", 0 );
        gm.previouslyInformedRankingListName = PlayerPrefs.GetString( "PRLN", string.Empty );
        gm.isRageGoodieEnabled = PlayerPrefs.GetInt( "RGE", 0 ) == 1;
        gm.isZenGoodieEnabled = PlayerPrefs.GetInt("ZGE", 0) == 1;


        string javelinTypeStr = PlayerPrefs.GetString( "JT", string.Empty );
        gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
        if ( javelinTypeStr == "Basic" ) {
        } else if ( javelinTypeStr == "Advanced" ) {
            gm.currentJavelinType = GameManager.JavelinType.AdvancedJavelin;
        } else if ( javelinTypeStr == "Pro" ) {
            gm.currentJavelinType = GameManager.JavelinType.ProJavelin;
        } else if ( javelinTypeStr == "Super" ) {
            gm.currentJavelinType = GameManager.JavelinType.SuperJavelin;
        } else {
            Debug.LogError( "SaveLoad::LoadV5 - loading javelin type " + javelinTypeStr + " not supported" );
        }

        string shoeTypeStr = PlayerPrefs.GetString( "SHT", string.Empty );
        gm.currentShoeType = GameManager.ShoeType.None;
        if ( shoeTypeStr == "None" ) {
        } else if ( shoeTypeStr == "Basic" ) {
            gm.currentShoeType = GameManager.ShoeType.BasicShoes;
        } else if ( shoeTypeStr == "Advanced" ) {
            gm.currentShoeType = GameManager.ShoeType.AdvancedShoes;
        } else if ( shoeTypeStr == "Pro" ) {
            gm.currentShoeType = GameManager.ShoeType.ProShoes;
        } else if ( shoeTypeStr == "Super" ) {
            gm.currentShoeType = GameManager.ShoeType.SuperShoes;
        } else {
            Debug.LogError( "SaveLoad::LoadV5 - loading shoe type " + shoeTypeStr + " not supported" );
        }

        string throwerTypeStr = PlayerPrefs.GetString( "TT", string.Empty );
        gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
        if ( throwerTypeStr == "Basic" ) {
        } else if ( throwerTypeStr == "Strong" ) {
            gm.currentThrowerType = GameManager.ThrowerType.StrongThrower;
        } else if ( throwerTypeStr == "Fast" ) {
            gm.currentThrowerType = GameManager.ThrowerType.FastThrower;
        } else {
            Debug.LogError( "SaveLoad::LoadV5 - loading thrower type " + throwerTypeStr + " not supported" );
        }
        gm.isGrandStandGoodieEnabled = PlayerPrefs.GetInt( "GSE", 0 ) == 1;
        gm.recordingSetting = (GameManager.RecordingSetting) PlayerPrefs.GetInt( "RO", 2 );
        gm.superSkillLearned = PlayerPrefs.GetInt( "SSL", 0 ) == 1;
        gm.csm = PlayerPrefs.GetFloat( "CSM", 0 );
        gm.vitaminsReceived = PlayerPrefs.GetString( "VR" );
        gm.vrut = Time.realtimeSinceStartup;
        gm.vcs = PlayerControl.Calc( gm.vitaminsReceived, gm.vrut );
        gm.googlePlayVitaminsPurchaseCode = PlayerPrefs.GetString( "GPVPC", string.Empty );


        // These are the same pieces as version 6 without the tcc and tccd suffix.
        string preSecStr = "kipsakka" + (int)gm.AlltimeBestResult + "skiils" + superSkillStr + ",sbs:" + superSkillBonusStr +
            "." + gm.isRageGoodieEnabled + gm.isZenGoodieEnabled + javelinTypeStr + ",zoes=" + shoeTypeStr + ",thr:" + throwerTypeStr +
            ",csmis:" + (int)gm.csm + ",jeij,v,vr:" + gm.vitaminsReceived;
        string checkSum = STools.sha1( preSecStr );
        string pChecksum = PlayerPrefs.GetString( "CS" );
        if ( checkSum != pChecksum ) {
            Debug.LogError( "SaveLoad::LoadV5 - wrong checksum in saved game, resetting scores" );
            gm.AlltimeBestResult = 0;
            gm.superSkillDistances.Clear();
            gm.superSkillBonuses.Clear();
            gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
            gm.currentShoeType = GameManager.ShoeType.None;
            gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
            gm.isRageGoodieEnabled = false;
            gm.csm = 0;
            return false;
        }

        // The competition count is set only after a matching checksum; on mismatch the method
        // returns before todaysCompetitionCount and its check pair are assigned.
        gm.todaysCompetitionCount = 0;
        gm.tccut = Time.realtimeSinceStartup;
        gm.tcccs = PlayerControl.Calc( (float) gm.todaysCompetitionCount, gm.tccut );

        return true;
    }


    /// <summary>
    /// Version 4 stores no ZGE, CSM, VR, DC or DFC keys and knows no Super equipment, so those
    /// GameManager fields are left as they were. After a matching checksum, vitamins and the
    /// competition count are set to fresh empty values.
    /// </summary>
    private static bool LoadV4() {
        GameManager gm = Singleton<GameManager>.Instance;

        gm.askRating = PlayerPrefs.GetInt( "AR", 1 ) == 1;
        gm.gameStartCount = PlayerPrefs.GetInt( "GSC", 0 ) + 1;

        string usedSocial = PlayerPrefs.GetString( "SOCIAL", "Facebook" );
        if ( usedSocial == "Facebook" ) {
            gm.socialProvider = GameManager.SocialProvider.Facebook;
        } else if ( usedSocial == "GooglePlayGames" ) {
            gm.socialProvider = GameManager.SocialProvider.GooglePlayGames;
        } else if ( usedSocial == "GameCenter" ) {
            gm.socialProvider = GameManager.SocialProvider.GameCenter;
        }
        gm.languageCode = PlayerPrefs.GetString( "LANG", string.Empty );
        gm.PlayerId = PlayerPrefs.GetString( "PID", "Me" );
        gm.PlayerName = PlayerPrefs.GetString( "PNAME", "Me" );
        gm.AlltimeBestResult = PlayerPrefs.GetFloat( "ATBEST", 0f );
        gm.abrut = Time.time;
        gm.abrs = PlayerControl.Calc( gm.AlltimeBestResult, gm.abrut );
        gm.isDefaultCountryCode = PlayerPrefs.GetInt( "PCCD", 0 ) == 1;
        string loadedPlayerCountryCode = PlayerPrefs.GetString( "PCC", string.Empty );
        if ( !string.IsNullOrEmpty( loadedPlayerCountryCode ) ) {
            gm.SetLoadedPlayerCountryCode( loadedPlayerCountryCode );
        }

        Dictionary<string, bool> usableDateStrs = new Dictionary<string, bool>();
        DateTime dt = DateTime.Now;
        for ( int i = 0; i < 50; i++ ) {
            usableDateStrs[gm.FormatAsDate( dt )] = true;
            dt = dt.AddDays( -1 );
        }


        string superSkillStr = PlayerPrefs.GetString( "ST", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillStr ) ) {
            string[] distances = superSkillStr.Split( ',' );
            foreach ( string dStr in distances ) {
                string[] strParts = dStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV4 - could not parse entry '" + dStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedDistance = 0;
                    bool parsed = float.TryParse( value, out parsedDistance );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV4 - could not parse float from " + value );
                    } else {
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillDistances[date] = parsedDistance;
                            gm.ssduts[date] = Time.time;
                            gm.ssds[date] = PlayerControl.Calc( parsedDistance, gm.ssduts[date] );

                            if ( date == gm.FormatAsDate( DateTime.Now ) ) {
                                gm.todayString = date;
                                gm.todaysBestResult = parsedDistance;
                                gm.tbrut = Time.time;
                                gm.tbrs = PlayerControl.Calc( gm.todaysBestResult, gm.tbrut );
                            }
                        } else {
                            if ( !gm.superSkillDistances.ContainsKey( "old" ) ) {
                                gm.superSkillDistances["old"] = 0;
                            }
                            gm.superSkillDistances["old"] += parsedDistance;
                            gm.ssduts["old"] = Time.time;
                            gm.ssds["old"] = PlayerControl.Calc( gm.superSkillDistances["old"], gm.ssduts["old"] );
                        }
                    }
                }
            }
        }

        string superSkillBonusStr = PlayerPrefs.GetString( "SB", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillBonusStr ) ) {
            string[] bonuses = superSkillBonusStr.Split( ',' );
            foreach ( string bStr in bonuses ) {
                string[] strParts = bStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV4 - could not parse super skill bonus entry '" + bStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedBonus = 0;
                    bool parsed = float.TryParse( value, out parsedBonus );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV4 - could not parse float from bonus " + value );
                    } else {
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillBonuses[date] = parsedBonus;
                            gm.ssbuts[date] = Time.time;
                            gm.ssbs[date] = PlayerControl.Calc( parsedBonus, gm.ssbuts[date] );
                        } else {
                            if ( !gm.superSkillBonuses.ContainsKey( "old" ) ) {
                                gm.superSkillBonuses["old"] = 0;
                            }
                            gm.superSkillBonuses["old"] += parsedBonus;
                            gm.ssbuts["old"] = Time.time;
                            gm.ssbs["old"] = PlayerControl.Calc( gm.superSkillBonuses["old"], gm.ssbuts["old"] );
                        }
                    }
                }
            }
        }

        if ( PlayerPrefs.HasKey( "TB.x" ) ) {
            gm.throwButtonPos.x = PlayerPrefs.GetFloat( "TB.x", 0 );
            gm.throwButtonPos.y = PlayerPrefs.GetFloat( "TB.y", 0 );
            gm.leftStepButtonPos.x = PlayerPrefs.GetFloat( "LB.x", 0 );
            gm.leftStepButtonPos.y = PlayerPrefs.GetFloat( "LB.y", 0 );
            gm.rightStepButtonPos.x = PlayerPrefs.GetFloat( "RB.x", 0 );
            gm.rightStepButtonPos.y = PlayerPrefs.GetFloat( "RB.y", 0 );
        }
        if ( PlayerPrefs.HasKey( "BS" ) ) {
            gm.buttonScale = PlayerPrefs.GetFloat( "BS", 1.0f );
        }
        gm.previouslyInformedRankingLeague = PlayerPrefs.GetInt( "PRL", 0 );
        gm.previouslyInformedRankingListName = PlayerPrefs.GetString( "PRLN", string.Empty );
        gm.isRageGoodieEnabled = PlayerPrefs.GetInt( "RGE", 0 ) == 1;


        string javelinTypeStr = PlayerPrefs.GetString( "JT", string.Empty );
        gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
        // Super is not among the accepted words here, so such a value logs an error and loads as
        // Basic.
        if ( javelinTypeStr == "Basic" ) {
        } else if ( javelinTypeStr == "Advanced" ) {
            gm.currentJavelinType = GameManager.JavelinType.AdvancedJavelin;
        } else if ( javelinTypeStr == "Pro" ) {
            gm.currentJavelinType = GameManager.JavelinType.ProJavelin;
        } else {
            Debug.LogError( "SaveLoad::LoadV4 - loading javelin type " + javelinTypeStr + " not supported" );
        }

        string shoeTypeStr = PlayerPrefs.GetString( "SHT", string.Empty );
        gm.currentShoeType = GameManager.ShoeType.None;
        if ( shoeTypeStr == "None" ) {
        } else if ( shoeTypeStr == "Basic" ) {
            gm.currentShoeType = GameManager.ShoeType.BasicShoes;
        } else if ( shoeTypeStr == "Advanced" ) {
            gm.currentShoeType = GameManager.ShoeType.AdvancedShoes;
        } else if ( shoeTypeStr == "Pro" ) {
            gm.currentShoeType = GameManager.ShoeType.ProShoes;
        } else {
            Debug.LogError( "SaveLoad::LoadV4 - loading shoe type " + shoeTypeStr + " not supported" );
        }

        string throwerTypeStr = PlayerPrefs.GetString( "TT", string.Empty );
        gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
        if ( throwerTypeStr == "Basic" ) {
        } else if ( throwerTypeStr == "Strong" ) {
            gm.currentThrowerType = GameManager.ThrowerType.StrongThrower;
        } else if ( throwerTypeStr == "Fast" ) {
            gm.currentThrowerType = GameManager.ThrowerType.FastThrower;
        } else {
            Debug.LogError( "SaveLoad::LoadV4 - loading thrower type " + throwerTypeStr + " not supported" );
        }
        gm.isGrandStandGoodieEnabled = PlayerPrefs.GetInt( "GSE", 0 ) == 1;
        gm.recordingSetting = (GameManager.RecordingSetting) PlayerPrefs.GetInt( "RO", 2 );
        gm.superSkillLearned = PlayerPrefs.GetInt( "SSL", 0 ) == 1;


        // The digest covers best result, distances, bonuses, the Rage goodie and the three
        // equipment words, and it is computed with this class's sha1.
        string preSecStr = "kipsakka" + (int)gm.AlltimeBestResult + "skiils" + superSkillStr + ",sbs:" + superSkillBonusStr +
            "." + gm.isRageGoodieEnabled + javelinTypeStr + ",zoes=" + shoeTypeStr + ",thr:" + throwerTypeStr;
        string checkSum = sha1( preSecStr );
        string pChecksum = PlayerPrefs.GetString( "CS" );
        if ( checkSum != pChecksum ) {
            Debug.LogError( "SaveLoad::LoadV4 - wrong checksum in saved game, resetting scores" );
            gm.AlltimeBestResult = 0;
            gm.superSkillDistances.Clear();
            gm.superSkillBonuses.Clear();
            gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
            gm.currentShoeType = GameManager.ShoeType.None;
            gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
            gm.isRageGoodieEnabled = false;
            return false;
        }

        // Vitamins start empty with a fresh timestamp and check value, matching what the newer
        // loaders set from VR.
        gm.vitaminsReceived = string.Empty;
        gm.vrut = Time.realtimeSinceStartup;
        gm.vcs = PlayerControl.Calc( gm.vitaminsReceived, gm.vrut );
        gm.todaysCompetitionCount = 0;
        gm.tccut = Time.realtimeSinceStartup;
        gm.tcccs = PlayerControl.Calc( (float) gm.todaysCompetitionCount, gm.tccut );

        return true;
    }


    /// <summary>
    /// Version 3 has no bonus list, so SB is neither read nor part of the digest, and only Basic
    /// and Strong are accepted for the thrower.
    /// </summary>
    private static bool LoadV3() {
        GameManager gm = Singleton<GameManager>.Instance;

        gm.askRating = PlayerPrefs.GetInt( "AR", 1 ) == 1;
        gm.gameStartCount = PlayerPrefs.GetInt( "GSC", 0 ) + 1;

        // GV is read only to decide below whether LANG is loaded.
        string version = PlayerPrefs.GetString( "GV", string.Empty );

        string usedSocial = PlayerPrefs.GetString( "SOCIAL", "Facebook" );
        if ( usedSocial == "Facebook" ) {
            gm.socialProvider = GameManager.SocialProvider.Facebook;
        } else if ( usedSocial == "GooglePlayGames" ) {
            gm.socialProvider = GameManager.SocialProvider.GooglePlayGames;
        } else if ( usedSocial == "GameCenter" ) {
            gm.socialProvider = GameManager.SocialProvider.GameCenter;
        }
        // When the stored game version is exactly 1.0.0, LANG is not read and languageCode keeps
        // its current value.
        if ( version != "1.0.0" ) {
            string langStr = PlayerPrefs.GetString( "LANG", string.Empty );
            gm.languageCode = langStr;
        }
        gm.PlayerId = PlayerPrefs.GetString( "PID", "Me" );
        gm.PlayerName = PlayerPrefs.GetString( "PNAME", "Me" );
        gm.AlltimeBestResult = PlayerPrefs.GetFloat( "ATBEST", 0f );
        gm.abrut = Time.time;
        gm.abrs = PlayerControl.Calc( gm.AlltimeBestResult, gm.abrut );
        gm.isDefaultCountryCode = PlayerPrefs.GetInt( "PCCD", 0 ) == 1;
        string loadedPlayerCountryCode = PlayerPrefs.GetString( "PCC", string.Empty );
        if ( !string.IsNullOrEmpty( loadedPlayerCountryCode ) ) {
            gm.SetLoadedPlayerCountryCode( loadedPlayerCountryCode );
        }

        Dictionary<string, bool> usableDateStrs = new Dictionary<string, bool>();
        DateTime dt = DateTime.Now;
        for ( int i = 0; i < 50; i++ ) {
            usableDateStrs[gm.FormatAsDate( dt )] = true;
            dt = dt.AddDays( -1 );
        }


        string superSkillStr = PlayerPrefs.GetString( "ST", string.Empty );
        if ( !string.IsNullOrEmpty( superSkillStr ) ) {
            string[] distances = superSkillStr.Split( ',' );
            foreach ( string dStr in distances ) {
                string[] strParts = dStr.Split( ':' );
                if ( strParts.Length != 2 ) {
                    Debug.LogError( "SaveLoad:LoadV3 - could not parse entry '" + dStr + "', didn't get 2 values" );
                } else {
                    string date = strParts[ 0 ];
                    string value = strParts[ 1 ];
                    float parsedDistance = 0;
                    bool parsed = float.TryParse( value, out parsedDistance );
                    if ( !parsed ) {
                        Debug.LogError( "SaveLoad::LoadV3 - could not parse float from " + value );
                    } else {
                        if ( usableDateStrs.ContainsKey( date ) ) {
                            gm.superSkillDistances[date] = parsedDistance;
                            gm.ssduts[date] = Time.time;
                            gm.ssds[date] = PlayerControl.Calc( parsedDistance, gm.ssduts[date] );

                            if ( date == gm.FormatAsDate( DateTime.Now ) ) {
                                gm.todayString = date;
                                gm.todaysBestResult = parsedDistance;
                                gm.tbrut = Time.time;
                                gm.tbrs = PlayerControl.Calc( gm.todaysBestResult, gm.tbrut );
                            }
                        } else {
                            if ( !gm.superSkillDistances.ContainsKey( "old" ) ) {
                                gm.superSkillDistances["old"] = 0;
                            }
                            gm.superSkillDistances["old"] += parsedDistance;
                            gm.ssduts["old"] = Time.time;
                            gm.ssds["old"] = PlayerControl.Calc( gm.superSkillDistances["old"], gm.ssduts["old"] );
                        }
                    }
                }
            }
        }

        if ( PlayerPrefs.HasKey( "TB.x" ) ) {
            gm.throwButtonPos.x = PlayerPrefs.GetFloat( "TB.x", 0 );
            gm.throwButtonPos.y = PlayerPrefs.GetFloat( "TB.y", 0 );
            gm.leftStepButtonPos.x = PlayerPrefs.GetFloat( "LB.x", 0 );
            gm.leftStepButtonPos.y = PlayerPrefs.GetFloat( "LB.y", 0 );
            gm.rightStepButtonPos.x = PlayerPrefs.GetFloat( "RB.x", 0 );
            gm.rightStepButtonPos.y = PlayerPrefs.GetFloat( "RB.y", 0 );
        }
        if ( PlayerPrefs.HasKey( "BS" ) ) {
            gm.buttonScale = PlayerPrefs.GetFloat( "BS", 1.0f );
        }
        gm.previouslyInformedRankingLeague = PlayerPrefs.GetInt( "PRL", 0 );
        gm.previouslyInformedRankingListName = PlayerPrefs.GetString( "PRLN", string.Empty );
        gm.isRageGoodieEnabled = PlayerPrefs.GetInt( "RGE", 0 ) == 1;


        string javelinTypeStr = PlayerPrefs.GetString( "JT", string.Empty );
        gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
        if ( javelinTypeStr == "Basic" ) {
        } else if ( javelinTypeStr == "Advanced" ) {
            gm.currentJavelinType = GameManager.JavelinType.AdvancedJavelin;
        } else if ( javelinTypeStr == "Pro" ) {
            gm.currentJavelinType = GameManager.JavelinType.ProJavelin;
        } else {
            Debug.LogError( "SaveLoad::LoadV3 - loading javelin type " + javelinTypeStr + " not supported" );
        }

        string shoeTypeStr = PlayerPrefs.GetString( "SHT", string.Empty );
        gm.currentShoeType = GameManager.ShoeType.None;
        if ( shoeTypeStr == "None" ) {
        } else if ( shoeTypeStr == "Basic" ) {
            gm.currentShoeType = GameManager.ShoeType.BasicShoes;
        } else if ( shoeTypeStr == "Advanced" ) {
            gm.currentShoeType = GameManager.ShoeType.AdvancedShoes;
        } else if ( shoeTypeStr == "Pro" ) {
            gm.currentShoeType = GameManager.ShoeType.ProShoes;
        } else {
            Debug.LogError( "SaveLoad::LoadV3 - loading shoe type " + shoeTypeStr + " not supported" );
        }

        string throwerTypeStr = PlayerPrefs.GetString( "TT", string.Empty );
        gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
        if ( throwerTypeStr == "Basic" ) {
        } else if ( throwerTypeStr == "Strong" ) {
            gm.currentThrowerType = GameManager.ThrowerType.StrongThrower;
        } else {
            Debug.LogError( "SaveLoad::LoadV3 - loading thrower type " + throwerTypeStr + " not supported" );
        }
        gm.isGrandStandGoodieEnabled = PlayerPrefs.GetInt( "GSE", 0 ) == 1;
        gm.recordingSetting = (GameManager.RecordingSetting) PlayerPrefs.GetInt( "RO", 2 );
        gm.superSkillLearned = PlayerPrefs.GetInt( "SSL", 0 ) == 1;


        // Built in two statements but concatenated into one string: the dot ends the distance
        // list, and no ,sbs: piece appears.
        string preSecStr = "kipsakka" + (int)gm.AlltimeBestResult + "skiils" + superSkillStr + ".";
        preSecStr += gm.isRageGoodieEnabled + javelinTypeStr + ",zoes=" + shoeTypeStr + ",thr:" + throwerTypeStr;
        string checkSum = sha1( preSecStr );
        string pChecksum = PlayerPrefs.GetString( "CS" );
        if ( checkSum != pChecksum ) {
            Debug.LogError( "SaveLoad::LoadV3 - wrong checksum in saved game, resetting scores" );
            gm.AlltimeBestResult = 0;
            gm.superSkillDistances.Clear();
            // superSkillBonuses is cleared on mismatch even though this loader never fills it, so
            // a bonus map held from earlier is emptied too.
            gm.superSkillBonuses.Clear();
            gm.currentJavelinType = GameManager.JavelinType.BasicJavelin;
            gm.currentShoeType = GameManager.ShoeType.None;
            gm.currentThrowerType = GameManager.ThrowerType.BasicThrower;
            gm.isRageGoodieEnabled = false;
            return false;
        }

        // After a matching checksum, vitamins and the competition count get fresh values with
        // their timestamp and check pairs, as in LoadV4.
        gm.vitaminsReceived = string.Empty;
        gm.vrut = Time.realtimeSinceStartup;
        gm.vcs = PlayerControl.Calc( gm.vitaminsReceived, gm.vrut );
        gm.todaysCompetitionCount = 0;
        gm.tccut = Time.realtimeSinceStartup;
        gm.tcccs = PlayerControl.Calc( (float) gm.todaysCompetitionCount, gm.tccut );

        return true;
    }



    /// <summary>
    /// Encodes the text as ASCII, where each non-ASCII character becomes a question mark, then
    /// hashes it with SHA-1. Each of the 20 result bytes is printed as two lowercase hex digits, so
    /// a byte of 10 prints as 0a and the whole result is 40 characters. Stored CS values keep
    /// matching only while this output format stays fixed.
    /// </summary>
    public static string sha1( string source ) {
        ASCIIEncoding enc = new ASCIIEncoding();
        SHA1 sha1 = new SHA1CryptoServiceProvider();
        byte[] hash = sha1.ComputeHash( enc.GetBytes( source ) );
        StringBuilder sb = new StringBuilder();
        foreach ( byte b in hash ) {
            sb.AppendFormat( "{0:x2}", b );
        }
        return sb.ToString();
    }



    /// <summary>
    /// Forwards the library's save-in-progress query, so callers outside this class can check it
    /// without referring to the aliased PlayerPrefs type.
    /// </summary>
    public static bool IsSaveInProgress() {
        return PlayerPrefs.IsSaveInProgress();
    }

    /// <summary>
    /// Forwards to the library's wait call, letting callers wait for a save started through Save
    /// before continuing.
    /// </summary>
    public static void WaitForSaveToFinish() {
        PlayerPrefs.WaitForSaveToFinish();
    }
}
