/// <summary>
/// Planning while the player places tiles, Active while the turn loop runs.
/// </summary>
public enum GameState
{
    Planning,
    Active
}
