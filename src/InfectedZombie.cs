/*
 * Drives a Zombie along a MoveWay path as either a truck or a walking exploder. SetData loads
 * ZombieData and marks the zombie as a truck from its Option string. StartCharge activates the
 * object and starts MoveCoroutine, which resolves the current wave's path and runs
 * MoveWayCoroutine one segment at a time. A truck reaching the end runs ThrowDamageToWall, which
 * hits the wall twice. An exploder runs ExploderChargeStart alongside its walk, swelling and then
 * halting. Update turns per-frame movement into Animator parameters and heading. Coroutines are
 * started and stopped by method name, so renaming one breaks the stop calls in Dead and
 * ExploderChargeStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfectedZombie : Zombie
{
    /// <summary>
    /// Selects which smoke effect ChoiceSmokeEffectNStart creates and how ThrowDamageToWall removes
    /// it.
    /// </summary>
    public eTruck truck;
    public List<ParticleSystem> particles;
    public List<TrailRenderer> trails;
    public GameObject fireEffect;
    /// <summary>
    /// Holds the last normalized heading a turn animation was started for, so a straight run does
    /// not restart the turn every frame.
    /// </summary>
    public Vector3 lastDeltaPosition;
    public bool canRotate = true;
    private TransformBehaviour tb;
    public TransformMethod tm;
    /// <summary>
    /// Passed in the third TransformData slot, the same slot where MoveWayCoroutine passes segment
    /// time.
    /// </summary>
    public float tRotationScale = 0.1f;
    /// <summary>
    /// Sets how long a killed zombie's dump smoke keeps looping before it starts to fade.
    /// </summary>
    public float deadWaitSecond = 4f;

    void Awake()
    {
        base.Awake();
        tb = TransformBehaviour.GetTransformBehaviour(gameObject);
        animator = GetComponentInChildren<Animator>();
        if (animator == null)
        {
            Debug.LogError("Animator is Null");
        }
    }

    void Update()
    {
        // A killed zombie keeps its last animator values and heading.
        if (status == EZombieStatus.Killed)
        {
            return;
        }

        // Velocity comes from how far the object moved since the last frame, not from
        // zombieData.Speed.
        deltaPosition = transform.position - lastPosition;
        velocity = deltaPosition.magnitude;
        lastPosition = transform.position;

        if (!isTruck)
        {
            velocity *= speedMultiplier;
            // Dividing by scale cancels growth, so the doubled size from ExploderChargeStart
            // halves the reported velocity.
            velocity /= transform.localScale.x;

            // This blends 90% new with 10% previous; for example, new 1.0 and last 0.5 give 0.95.
            velocity = velocity * 0.9f + (lastVelocity * 0.1f);

            if (HP <= 0)
            {
                velocity = 0f;
            }
        }

        // Trucks store the raw, unsmoothed per-frame distance.
        lastVelocity = velocity;

        // A zero vector stays zero after normalizing, so the magnitude checks below detect frames
        // with no movement.
        deltaPosition.Normalize();

        if (isTruck)
        {
            if (deltaPosition.magnitude > 0 &&
                canRotate &&
                lastDeltaPosition != deltaPosition)
            {
                // The running turn is stopped first so that two look-forward animations never run
                // at once.
                StopCoroutine(lookForwardFunc.Method.Name);
                PlayAnimation(lookForwardFunc, new TransformData<Vector3>(transform.forward, deltaPosition, tRotationScale, tm));
                lastDeltaPosition = deltaPosition;
            }
        }
        else
        {
            // Exploders snap to their heading at once, and only while alive.
            if (HP > 0 &&
            deltaPosition.magnitude > 0)
            {
                transform.forward = deltaPosition;
            }
        }

        animator.SetFloat("velocity", velocity);
        animator.SetInteger("hp", HP);
    }

    void OnEnable()
    {
        // Resets state for a pooled object being reused; HP stays 1 until SetData overwrites it.
        status = EZombieStatus.Live;
        lastPosition = transform.position;

        getReward = false;
        killbySkill = false;
        InitHP = HP = 1;
    }

    void OnDisable()
    {
        // Marks an inactive object as Unknown with zero HP, so checks for Live status such as
        // AttackTruck's skip it.
        status = EZombieStatus.Unknown;
        HP = 0;
    }

    public void DestroyDumpSmoke()
    {
        if (fireEffect != null)
        {
            GameObjectPool.Destroy(fireEffect);
        }
        fireEffect = null;
    }

    public void WaitNDestroyDumpSmoke()
    {
        if (fireEffect == null)
        {
            return;
        }

        Func<IEnumerator> destroyCoroutine = WaitNDestroyDumpSmokeCoroutine;
        StartCoroutine(destroyCoroutine.Method.Name);
    }

    IEnumerator WaitNDestroyDumpSmokeCoroutine()
    {
        float second = 0f;
        // Only a killed zombie waits deadWaitSecond first; otherwise the fade begins in the same
        // frame.
        if (status == EZombieStatus.Killed)
        {
            second = deadWaitSecond;
            yield return new WaitForSeconds(second);
        }

        ParticleSystem particle = fireEffect.GetComponent<ParticleSystem>();
        var psm = particle.main;
        // Turning off looping lets the particles already emitted finish, and DestroyDumpSmoke then
        // returns the effect to the pool 2 seconds later.
        psm.loop = false;

        Action destroyFunc = DestroyDumpSmoke;
        Invoke(destroyFunc.Method.Name, 2f);
    }

    public void SetData(ZombieData data)
    {
        zombieData = data;
        HP = zombieData.Hp;
        InitHP = HP;

        var parameter = new Dictionary<string, object>();
        // Listeners receive this zombie under the key "zombie".
        parameter.Add("zombie", GetComponent<Zombie>());
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Zombie_Initialized, parameter);
        // Any Option containing the substring "truck" marks a truck; this class only ever sets
        // isTruck and never clears it.
        if (!string.IsNullOrEmpty(zombieData.Option) && zombieData.Option.Contains("truck"))
        {
            isTruck = true;
        }
    }

    public void StartCharge()
    {
        if (isTruck)
        {
            for (int i = 0; i < trails.Count; ++i)
            {
                // Clears old trail points before activation so no trail is drawn from the previous
                // position.
                trails[i].Clear();
            }
        }

        gameObject.SetActive(true);

        // Resetting lastPosition keeps the first Update from counting the jump to the spawn point
        // as movement.
        lastPosition = transform.position;
        MoveIn();
    }

    public void MoveIn()
    {
        Func<IEnumerator> moveCoroutine = MoveCoroutine;
        StartCoroutine(moveCoroutine.Method.Name);
    }

    void SetParticleEmission(bool enable)
    {
        foreach (var particle in particles)
        {
            var em = particle.emission;
            em.enabled = enable;
        }
    }

    IEnumerator MoveCoroutine()
    {
        canRotate = true;

        // The path name comes from the current wave; if either lookup fails, the zombie does not
        // move.
        ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
        if (zombieWaveData == null)
        {
            Debug.LogError("zombieWaveData is Null!!");
            yield break;
        }

        string moveWayString = zombieWaveData.ZombieWay;
        MoveWay moveWay = MoveWay.Get(moveWayString);
        if (moveWay == null)
        {
            Debug.LogError("truck moveWay is Null!!");
            yield break;
        }

        Func<object, IEnumerator> moveWayCoroutine = MoveWayCoroutine;
        // Waits until the whole path, including the wall hit for trucks, has finished.
        yield return StartCoroutine(moveWayCoroutine.Method.Name, moveWay);
    }


    IEnumerator MoveWayCoroutine(object obj)
    {
        // The exploder's charge runs alongside the walk and can stop it partway.
        if (!isTruck)
        {
            Func<IEnumerator> chargeRoutine = ExploderChargeStart;
            StartCoroutine(chargeRoutine.Method.Name);
        }

        // A local copy, so doubling it on the last segment leaves zombieData unchanged.
        float moveSpeed = zombieData.Speed;
        MoveWay truckWay = (MoveWay)obj;
        TransformBehaviour tb = TransformBehaviour.GetTransformBehaviour(gameObject);

        if (truckWay == null)
        {
            Debug.LogError("truckWay == null  ");
            yield break;
        }

        var way = truckWay.gameObject;

        if (isTruck)
        {
            SetParticleEmission(true);
        }
        if (isTruck)
        {
            GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckRush, true);
        }
        else
        {
            GameSceneSound.Instance.PlaySound(EGameSceneSound.ExploderWalk, true);
        }
        // Children of the path object are waypoints: N children make N-1 segments. With fewer than
        // two, a truck goes straight to the wall hit.
        for (int i = 0; i < way.transform.childCount - 1; ++i)
        {
            Transform currentTransform = way.transform.GetChild(i);
            Transform nextTransform = way.transform.GetChild(i + 1);
            Vector3 distanceVector = nextTransform.position - currentTransform.position;

            TransformMethod _tm;

            // On a truck's last segment the move eases in at double speed. For example, a 10-unit
            // segment at speed 2 normally takes 5 s, but here takes 2.5 s, and the rush loop gives
            // way to the charge sound.
            if (i == (way.transform.childCount - 2) && isTruck)
            {
                _tm = TransformMethod.EaseIn;

                moveSpeed *= 2;

                GameSceneSound.Instance.StopSound(EGameSceneSound.TruckRush);
                GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckCharge);
            }
            else
            {
                _tm = TransformMethod.Linear;
            }

            float moveTime = distanceVector.magnitude / moveSpeed;

            var transformData = TransformData<Vector3>.Init(currentTransform.position, nextTransform.position, moveTime, _tm);
            // tb plays the tween; the loop below only paces the coroutine to match it.
            tb.PlayAnimation<Vector3>(tb.moveWorldFunc, transformData);

            float accumTime = 0f;
            while (accumTime < moveTime)
            {
                // Advances by deltaTime scaled by the inherited TimeScale, so a TimeScale below 1
                // lengthens the wait.
                accumTime += Time.deltaTime * TimeScale;
                yield return null;
            }
        }

        if (isTruck)
        {
            SetParticleEmission(false);
            Func<IEnumerator> throwDamageFunc = ThrowDamageToWall;
            yield return StartCoroutine(throwDamageFunc.Method.Name);
        }
        else
        {
            GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderWalk);
        }
    }

    IEnumerator ThrowDamageToWall()
    {

        // Splits the damage 30% and 70%, with rounding down going to the second hit. For example,
        // Value 7 gives (int)2.1 = 2, then 5.
        int fullDamage = Value;
        const float firstPercentage = 0.3f;
        int firstDamage = (int)(fullDamage * firstPercentage);
        int lastDamage = fullDamage - firstDamage;

        Vector3 effectPos = transform.position + Vector3.up;

        ChoiceSmokeEffectNStart();

        GameSceneSound.Instance.PlaySound(EGameSceneSound.DestroyTower);
        SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionFirstEffect(effectPos);

        Dictionary<string, Zombie> dataInfo = new Dictionary<string, Zombie>();
        dataInfo.Add("exploder", GetComponent<Zombie>());
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, dataInfo);

        SceneSingleton<GameManager>.Instance.UpdateWallHp(-firstDamage);
        SceneSingleton<CameraEffectController>.Instance.Shake(30f);

        // The two hits are LifeTime seconds apart.
        yield return new WaitForSeconds(zombieData.LifeTime);

        SceneSingleton<EffectManager>.Instance.InfectedTruckExplosionLastEffect(effectPos);

        // Dump-truck smoke fades out slowly; ice-cream-truck smoke is removed at once.
        if (truck == eTruck.DumpTruck)
        {
            WaitNDestroyDumpSmoke();
        }
        else if (truck == eTruck.iceCreamTruck)
        {
            if (fireEffect != null)
            {
                GameObjectPool.Destroy(fireEffect);
            }
            fireEffect = null;
        }
        GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckExplosion);
        // No yield follows, so the remaining lines still run in this step after the object is
        // returned to the pool.
        GameObjectPool.Destroy(gameObject);
        gameObject.transform.localPosition = Vector3.zero;

        SceneSingleton<GameManager>.Instance.UpdateWallHp(-lastDamage);
        SceneSingleton<CameraEffectController>.Instance.Shake(70f);
    }

    private void ChoiceSmokeEffectNStart()
    {
        // Truck kinds other than these two leave fireEffect unchanged.
        switch (truck)
        {
            case eTruck.iceCreamTruck:
                {
                    // The ice cream smoke is given the Transform, while the dump truck smoke gets
                    // only a position.
                    fireEffect = SceneSingleton<EffectManager>.Instance.InfectedTruckSmokeEffect(transform);
                }
                break;
            case eTruck.DumpTruck:
                {
                    fireEffect = SceneSingleton<EffectManager>.Instance.InfectedDumpTruckSmokeEffect(transform.position);
                }
                break;
        }
    }

    IEnumerator ExploderChargeStart()
    {
        Dictionary<string, Zombie> dataInfo = new Dictionary<string, Zombie>();
        dataInfo.Add("exploder", GetComponent<Zombie>());
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush, dataInfo);
        float timeStack = 0f;
        // For example, LifeTime 5 gives 3 s of plain walking and then 2 s of growing to double
        // scale; unlike the path loop, this timing ignores TimeScale.
        float chargeStartTime = zombieData.LifeTime * 0.6f;
        float routineTime = zombieData.LifeTime - chargeStartTime;


        while (timeStack < chargeStartTime)
        {
            timeStack += Time.deltaTime;
            yield return null;
        }

        Vector3 startScale = transform.localScale;
        Vector3 goalScale = startScale * 2f;

        timeStack = 0f;

        while (timeStack < routineTime)
        {
            timeStack += Time.deltaTime;
            transform.localScale = Vector3.Lerp(startScale, goalScale, timeStack / routineTime);
            yield return null;
        }
        // Once fully swollen, the exploder plays Death and becomes Killed, which freezes Update,
        // then stops its movement coroutines and walking sound by name.
        animator.Play("Death");
        status = EZombieStatus.Killed;

        Func<IEnumerator> moveFunc = MoveCoroutine;
        Func<object, IEnumerator> moveWayFunc = MoveWayCoroutine;
        StopCoroutine(moveFunc.Method.Name);
        StopCoroutine(moveWayFunc.Method.Name);
        StopCoroutine(moveWorldFunc.Method.Name);
        GameSceneSound.Instance.StopSound(EGameSceneSound.ExploderWalk);
    }

    public void CheckTowerInRadius()
    {
        List<Tile> tiles = SceneSingleton<TileManager>.Instance.GetAllTiles();
        List<Tile> targets = new List<Tile>();

        // Value acts as a diameter: Value 4 catches non-empty tiles within 2 units.
        float explosionRadius = zombieData.Value;
        foreach (Tile tile in tiles)
        {
            float distance = Vector3.Distance(tile.transform.position, transform.position);
            if (explosionRadius / 2f >= distance && !tile.IsEmpty())
            {
                targets.Add(tile);
            }
        }

        TowerChangeToZombieTower(targets);
    }

    private void TowerChangeToZombieTower(List<Tile> targetTileList)
    {
        foreach (Tile tile in targetTileList)
        {
            // Blocks with a negative value are skipped. A block with value 3 is replaced by a
            // newly created block -3, so a converted block is never converted again.
            if (tile.CurrentBlock.Value < 0)
                continue;

            int blockNum = -tile.CurrentBlock.Value;
            Block block = SceneSingleton<BlockManager>.Instance.CreateBlock(blockNum);
            if (tile.CurrentBlock != null)
            {
                GameObjectPool.Destroy(tile.CurrentBlock.gameObject);
            }
            block.transform.localPosition = tile.gameObject.transform.localPosition;
            tile.SetBlock(block);
        }

        SceneSingleton<EffectManager>.Instance.ExploderExplosionEffect(transform.position + Vector3.up * 0.5f);
        GameSceneSound.Instance.PlaySound(EGameSceneSound.TruckExplosion);
        // The exploder removes itself and shakes the camera even when no tile was converted.
        GameObjectPool.Destroy(gameObject);

        SceneSingleton<CameraEffectController>.Instance.Shake(70f);
    }

    public override void OnKill()
    {
        // The base kill runs first, then movement stops, then any dump smoke fades out.
        base.OnKill();
        Dead();
        WaitNDestroyDumpSmoke();
    }

    /// <summary>
    /// Stops movement, its looped sound and exhaust, and a pending wall hit so a killed truck deals
    /// no further damage.
    /// </summary>
    public void Dead()
    {
        Func<IEnumerator> moveFunc = MoveCoroutine;
        Func<object, IEnumerator> moveWayFunc = MoveWayCoroutine;
        Func<IEnumerator> throwDamageCoroutine = ThrowDamageToWall;
        StopCoroutine(moveFunc.Method.Name);
        StopCoroutine(moveWayFunc.Method.Name);
        StopCoroutine(moveWorldFunc.Method.Name);
        StopCoroutine(throwDamageCoroutine.Method.Name);
        if (isTruck)
        {
            SetParticleEmission(false);
        }
        GameSceneSound.Instance.StopSound(isTruck ? EGameSceneSound.TruckRush : EGameSceneSound.ExploderWalk);
    }
}
