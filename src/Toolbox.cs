/// <summary>
/// Holds the managers; each one registers itself here in its own Awake.
/// </summary>
public class Toolbox : Singleton<Toolbox>
{
    public StatePersister statePersister;
    public SoundManager soundManager;
    public GameCenterManager gameCenterManager;
    public InAppManager inAppManager;
}
