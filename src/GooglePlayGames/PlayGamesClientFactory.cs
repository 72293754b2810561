namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.OurUtils;
    using System;
    using UnityEngine;
    using GooglePlayGames;
    using GooglePlayGames.Android;

    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
            if (Application.isEditor)
            {
                return new DummyClient();
            }

#if UNITY_ANDROID
            return new AndroidClient();
#else
            throw new InvalidOperationException(
                "This Unity export platform is not recognized");
#endif
        }
    }
}
