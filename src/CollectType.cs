public enum CollectType
{
    Coin
}
