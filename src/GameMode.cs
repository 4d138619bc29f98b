/// <summary>In the order that PlayerPrefs "lastMode" keeps.</summary>
public enum GameMode
{
    normal,
    shoot,
    happy,
}
