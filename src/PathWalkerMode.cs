/// <summary>
/// What a PathWalker does at its path's end: stop, wrap, or reverse.
/// </summary>
public enum PathWalkerMode
{
    Once,
    Loop,
    PingPong
}
