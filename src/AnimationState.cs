public enum AnimationState
{
    LeftDodge,
    RightDodge,
    Jump
}
