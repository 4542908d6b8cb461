/// <summary>
/// Kind of a store product; Scene gives every coin pack Normal.
/// </summary>
public enum ModificationType
{
    Normal,
    RemoveAds,
    Special
}
