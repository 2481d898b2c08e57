/// <summary>
/// Receives the clip events that ZombieAnimationEvent relays from a zombie's model.
/// </summary>
public interface IZombieAnimationEvent
{
    void AddAnimationEffect();
    void DeadAnimationEnded();
    void Attack();
}
