public enum ElementAnimation
{
    Idle,
    PickUp
}
