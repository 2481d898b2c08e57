/*
 * Drives a truck-type zombie that drives along a named waypoint path and then damages the wall in
 * two stages. The base class's per-frame Update is replaced with one that derives a smoothed speed
 * and facing from actual movement. ZombieRoadMoveCoroutine walks the path segment by segment and
 * then runs ThrowDamageToWall. Both coroutines are started by method name so that OnKill can stop
 * them by name before starting the death sequence. The smoke effect created at impact is kept in
 * fireEffect, and OnDisable releases it differently for each truck kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfectedTruck : Zombie

{
    public List<ParticleSystem> particles;
    public List<TrailRenderer> trails;
    public GameObject fireEffect;
    public Vector3 lastDeltaPosition;
    public bool canRotate = true;
    public float tRotationScale = 0.1f;
    public eTruck truck;
    public float deadWaitSecond = 4.0f;

    public enum eTruck
    {
        iceCreamTruck,
        DumpTruck,
    }


    private void Start()
    {
    }

    public override void Update()
    {
        if (status == EZombieStatus.Killed) return;
        deltaPosition = transform.position - lastPosition;
        velocity = deltaPosition.magnitude;
        lastPosition = transform.position;
        velocity = velocity * speedMultiplier / transform.localScale.x;
        // Blends 90% of this frame's speed with 10% of the previous one; for example, a raw 1.0
        // after 0.0 gives 0.9, which damps single-frame spikes.
        velocity = velocity * 0.9f + lastVelocity * 0.1f;
        if (HP <= 0) velocity = 0;
        lastVelocity = velocity;
        // Once normalized, the vector is either zero (no movement) or a unit direction, so the
        // comparison below reacts only to a change of heading.
        deltaPosition.Normalize();
        if (deltaPosition.magnitude > 0 && canRotate && lastDeltaPosition != deltaPosition)
        {
            // The running turn is stopped by name first so that two turns never fight over the
            // rotation.
            StopCoroutine(lookForwardFunc.Method.Name);
            this.PlayAnimation(lookForwardFunc, new TransformData<Vector3>(transform.forward, deltaPosition, tRotationScale, TransformMethod.Linear));
            lastDeltaPosition = deltaPosition;
        }

        animator.SetFloat("velocity", velocity);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (fireEffect != null)
        {
            // Dump truck smoke stops looping and is released two seconds later, so its existing
            // particles can fade out; ice cream truck smoke is released at once.
            if (truck == eTruck.DumpTruck)
            {
                var module = fireEffect.GetComponent<ParticleSystem>().main;
                module.loop = false;
                System.Action action = DestroyDumpSmoke;
                Invoke(action.Method.Name , 2f);
            }
            else if (truck == eTruck.iceCreamTruck)
            {
                GameObjectPool.Destroy(fireEffect);
            }
        }
    }

    public void DestroyDumpSmoke()
    {
        if (fireEffect != null)
        {
            GameObjectPool.Destroy(fireEffect);
        }
    }

    private void SetParticleEmission(bool enable)
    {
        foreach (var particle in particles)
        {
            var emit = particle.emission;
            emit.enabled = enable;
        }
    }

    protected override IEnumerator ZombieRoadMoveCoroutine()
    {
        var waveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
        var moveSpeed = zombieData.Speed;
        MoveWay truckWay = MoveWay.Get(waveData.ZombieWay);
        if (truckWay == null)
        {
            Debug.LogError("truckWay == null  ");
            yield break;
        }

        var way = truckWay.gameObject;
        // Particles emit only while the truck drives and are switched off again after the last
        // segment or in OnKill.
        SetParticleEmission(true);
        GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckRush, true);

        // Each pass moves between child i and child i+1, so a path with N children gives N-1
        // segments; fewer than two children means no movement.
        for (var i = 0; i < way.transform.childCount - 1; i++)
        {
            var currentTransform = way.transform.GetChild(i);
            var nextTransform = way.transform.GetChild(i + 1);
            var distanceVector = nextTransform.position - currentTransform.position;
            TransformMethod _tm;
            // Only the final segment is eased, and it also switches the rush sound to the charge
            // sound.
            if (i == way.transform.childCount - 2)
            {
                if (!string.IsNullOrEmpty(zombieData.Option) && zombieData.Option.Contains("easeout"))
                {
                    _tm = TransformMethod.EaseOut;
                }
                else
                {
                    _tm = TransformMethod.EaseIn;
                    // Without the "easeout" option the last segment runs at double speed, so a
                    // 10-unit segment at speed 2 takes 2.5 s instead of 5 s.
                    moveSpeed *= 2;
                }
                
                GameSceneSound.Instance.StopSound(EGameSceneSound.TruckRush);
                GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckCharge);
            }
            else
            {
                _tm = TransformMethod.Linear;
            }

            var moveTime = distanceVector.magnitude / moveSpeed;
            var transformData = TransformData<Vector3>.Init(currentTransform.position, nextTransform.position, moveTime, _tm);
            this.PlayAnimation(moveWorldFunc, transformData);
            var accumTime = 0f;
            // The wait uses deltaTime scaled by TimeScale, so slowing this zombie stretches the
            // wait to match the scaled movement.
            while (accumTime < moveTime)
            {
                accumTime += Time.deltaTime * TimeScale;
                yield return null;
            }
        }

        SetParticleEmission(false);

        var dataInfo = new Dictionary<string, Zombie>();
        dataInfo.Add("Zombie", GetComponent<Zombie>());
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, dataInfo);
        System.Func<IEnumerator> throwDamageFunc = ThrowDamageToWall;
        // Started by name because OnKill can only stop a coroutine by name if it was started by
        // that name.
        yield return StartCoroutine(throwDamageFunc.Method.Name);
    }

    protected override void OnMoveCoroutineFinish()
    {
    }

    private IEnumerator ThrowDamageToWall()
    {
        int fullDamage = Value;
        // Splits the damage 30/70 with truncation, so the two parts always add up to Value; for
        // example, 15 gives 4 then 11.
        int firstDamage = (int) (fullDamage * 0.3f);
        int lastDamage = fullDamage - firstDamage;
        Vector3 effectPos = transform.position + Vector3.up;
        
        ChoiceSmokeEffectNStart();
        GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);
        SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionFirstEffect(effectPos);
        SceneSingleton<GameManager>.Instance.UpdateWallHp(-firstDamage);
        SceneSingleton<CameraEffectController>.Instance.Shake(30);
        

        // The second hit lands after zombieData.LifeTime seconds, unless OnKill stops this
        // coroutine first.
        yield return new WaitForSeconds(zombieData.LifeTime);
        SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionLastEffect(effectPos);
        GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckExplosion);

        GameObjectPool.Destroy(gameObject);
        gameObject.transform.localPosition = Vector3.zero;
        SceneSingleton<GameManager>.Instance.UpdateWallHp(-lastDamage);
        SceneSingleton<CameraEffectController>.Instance.Shake(70);
    }

    private void ChoiceSmokeEffectNStart()
    {
        switch (truck)
        {
            case eTruck.iceCreamTruck:
                fireEffect = SceneSingleton<EffectManager>.Instance.InfectedTruckSmokeEffect(transform);
                break;
            case eTruck.DumpTruck:
                fireEffect = SceneSingleton<EffectManager>.Instance.InfectedDumpTruckSmokeEffect(transform.position);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stopping the damage, path and movement coroutines here means a truck killed before impact
    /// deals none of its remaining damage.
    /// </summary>
    public override void OnKill()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieDead);
        System.Func<IEnumerator> firstThrowDamageFunc = ThrowDamageToWall;
        StopCoroutine(firstThrowDamageFunc.Method.Name);
        System.Func<IEnumerator> zombieRoadMoveFunc = ZombieRoadMoveCoroutine;
        StopCoroutine(zombieRoadMoveFunc.Method.Name);
        StopCoroutine(moveWorldFunc.Method.Name);
        SetParticleEmission(false);
        GameSceneSound.Instance.StopSound(EGameSceneSound.TruckRush);
        System.Func<IEnumerator> checkTruckKillFunc = CheckTruckKillCoroutine;
        StartCoroutine(checkTruckKillFunc.Method.Name);
    }

    private IEnumerator CheckTruckKillCoroutine()
    {
        SceneSingleton<ZombieManager>.Instance.KillZombie(this);
        animator.Play("Death");
        yield return new WaitForSeconds(deadWaitSecond);
        GameObjectPool.Destroy(gameObject);
    }


    public void CheckTowerInRadius()
    {
        var tiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
        var foundTiles = new List<Tile>();
        // zombieData.Value is used as a diameter: a tile is counted when it lies within half of
        // it, e.g. within 3 units for a Value of 6, and only if it is not empty.
        float radius = zombieData.Value;
        foreach (var tile in tiles)
        {
            var distance = Vector3.Distance(tile.transform.position, transform.position);

            if (!(radius / 2 >= distance))
            {
                continue;
            }

            if (!tile.IsEmpty())
            {
                foundTiles.Add(tile);
            }
        }
    }
}
