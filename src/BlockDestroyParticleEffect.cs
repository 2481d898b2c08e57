using UnityEngine;

/// <summary>
/// The particles of a destroyed block, tinted by its value: one colour per power of two, zombie
/// towers (negative values) as their towers.
/// </summary>
public class BlockDestroyParticleEffect : MonoBehaviour
{
    static readonly Color[] colors =
    {
        new Color(0.93f, 0.89f, 0.85f),
        new Color(0.93f, 0.88f, 0.78f),
        new Color(0.95f, 0.69f, 0.47f),
        new Color(0.96f, 0.58f, 0.39f),
        new Color(0.96f, 0.49f, 0.37f),
        new Color(0.96f, 0.37f, 0.23f),
        new Color(0.93f, 0.81f, 0.45f),
        new Color(0.93f, 0.8f, 0.38f),
    };

    public void SetColor(int value)
    {
        int power = 0;
        for (int v = System.Math.Abs(value); v > 2; v /= 2)
        {
            power++;
        }
        ParticleSystem.MainModule main = GetComponent<ParticleSystem>().main;
        main.startColor = colors[power % colors.Length];
    }
}
