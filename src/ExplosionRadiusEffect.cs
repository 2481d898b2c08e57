using UnityEngine;

/// <summary>
/// The ring that shows an exploder's blast: sized to the radius, it moves with its target.
/// </summary>
public class ExplosionRadiusEffect : MonoBehaviour
{
    GameObject target;
    Vector3 lastTargetPosition;

    public void SetData(float radius, GameObject target)
    {
        this.target = target;
        lastTargetPosition = target.transform.position;
        transform.position = lastTargetPosition;
        transform.localScale = Vector3.one * radius;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        transform.position += target.transform.position - lastTargetPosition;
        lastTargetPosition = target.transform.position;
    }
}
