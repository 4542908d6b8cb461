/// <summary>
/// The ad networks AdController can use; Scene picks one from GAME_ADS.
/// </summary>
public enum TypeAds
{
    Applovin,
    Admob,
    Chartboost
}
