/// <summary>
/// Lasts across scene loads. CurrentLevel is the 1-based level being played, set by the level
/// menu; GameStatus is null while playing and "Loose" after a failure.
/// </summary>
public class GameManager
{
    public static readonly GameManager Instance = new GameManager();

    public int CurrentLevel = 1;
    public string GameStatus;
}
