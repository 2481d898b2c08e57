/// <summary>
/// Receives the clip events that TowerAnimationEvent relays from a tower's model.
/// </summary>
public interface ITowerAnimationEvent
{
    void FireAnimationEffect();
}
