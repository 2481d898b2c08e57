using UnityEngine;

/// <summary>
/// A tower's bullet, carried in the Bullet_MakeDamage notification.
/// </summary>
public class Bullet : MonoBehaviour
{
}
