public enum ElementType
{
    Earth,
    Coin,
    Crystal
}
