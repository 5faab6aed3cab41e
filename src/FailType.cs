public enum FailType
{
    Hit,
    Fall
}
