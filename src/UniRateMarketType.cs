// UniRateMarketType indicates where the app will be hosted
public enum UniRateMarketType
{
    /// <summary>
    /// Implicit values are 0 and 1. Inserting a member renumbers the later ones, which changes any
    /// serialized int.
    /// </summary>
    GooglePlay,
    AmazonAppstore
}
