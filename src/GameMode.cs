/// <summary>
/// The room property "gamemode" holds the int index of one of these.
/// </summary>
public enum GameMode
{
    Deathmatch,
    OneShot,
    FireTag
}
