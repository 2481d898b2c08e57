/*
 * Drives a pooled zombie. OnEnable resets its state on each reactivation, SetData loads its hit
 * points and announces it so ZombieManager registers it, and MoveIn starts the route coroutine.
 * Each route leg launches a world-move tween and waits out its duration, and at the end the Attack
 * state plays so clip events can damage the wall. Kill stops movement, plays Death and reports to
 * ZombieManager, and DeadAnimationEnded deactivates the object for reuse. SetData must come before
 * MoveIn, since leg times divide by zombieData.Speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A zombie on its wave's route: it walks the route leg by leg, then attacks the wall. The clip events
/// of its model come back through ZombieAnimationEvent.
/// </summary>
public class Zombie : TransformBehaviour, IZombieAnimationEvent
{
    public enum EZombieStatus
    {
        Unknown,
        Live,
        Killed,
    }

    public EZombieStatus status;
    public int HP;
    public int InitHP;
    public bool getReward;
    public bool killbySkill;
    public bool isTruck;
    public ZombieData zombieData;
    public Animator animator;
    public Vector3 deltaPosition;
    public float velocity;
    public Vector3 lastPosition;
    public float lastVelocity;
    public float speedMultiplier = 1f;

    /// <summary>
    /// Reads zombieData, so it is only valid after SetData.
    /// </summary>
    public int Value { get { return zombieData.Value; } }

    protected void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        // Without a relay on the model, clip events never reach Attack, AddAnimationEffect or
        // DeadAnimationEnded, and the object is never handed back to the pool.
        ZombieAnimationEvent animationEvent = GetComponentInChildren<ZombieAnimationEvent>();
        if (animationEvent != null)
        {
            animationEvent.AddAnimationEventListener(this);
        }
    }

    public virtual void Update()
    {
        if (status == EZombieStatus.Killed)
        {
            return;
        }

        // Speed is measured per frame and divided by the model's x scale. For example, a move of
        // 0.2 at scale 2 with a last speed of 0.1 gives 0.1·0.9 + 0.01 = 0.1.
        deltaPosition = transform.position - lastPosition;
        lastPosition = transform.position;
        // Smoothed as InfectedZombie does: 90% of this frame's speed, 10% of the last.
        velocity = deltaPosition.magnitude * speedMultiplier / transform.localScale.x * 0.9f + lastVelocity * 0.1f;
        // A zombie with no hit points reports zero speed to the animator.
        if (HP <= 0)
        {
            velocity = 0f;
        }
        lastVelocity = velocity;
        // Normalizing a zero move leaves zero, so the check below keeps the facing when the zombie
        // stands still.
        deltaPosition.Normalize();
        if (HP > 0 && deltaPosition.magnitude > 0)
        {
            transform.forward = deltaPosition;
        }
        animator.SetFloat("velocity", velocity);
    }

    /// <summary>
    /// Runs on every pool reactivation and clears the previous life's flags; HP 1 stands until
    /// SetData sets the real value.
    /// </summary>
    protected virtual void OnEnable()
    {
        status = EZombieStatus.Live;
        lastPosition = transform.position;
        getReward = false;
        killbySkill = false;
        InitHP = HP = 1;
    }

    /// <summary>
    /// Any status other than Live keeps a disabled zombie out of ZombieManager.ZombiesOnOuter.
    /// </summary>
    protected virtual void OnDisable()
    {
        status = EZombieStatus.Unknown;
        HP = 0;
    }

    public void SetData(ZombieData data)
    {
        zombieData = data;
        HP = zombieData.Hp;
        InitHP = HP;

        // ZombieManager casts the "zombie" entry to Zombie and ignores repeat registrations.
        var parameter = new Dictionary<string, object>();
        parameter.Add("zombie", this);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Zombie_Initialized, parameter);
    }

    public void MoveIn()
    {
        // Started by name so that OnKill can stop it with StopCoroutine under the same name.
        Func<IEnumerator> moveCoroutine = ZombieRoadMoveCoroutine;
        StartCoroutine(moveCoroutine.Method.Name);
    }

    /// <summary>
    /// Walks the current wave's route leg by leg at Speed, slowed by TimeScale; a killed zombie goes on to
    /// no further waypoint.
    /// </summary>
    protected virtual IEnumerator ZombieRoadMoveCoroutine()
    {
        ZombieWaveData waveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
        MoveWay moveWay = waveData == null ? null : MoveWay.Get(waveData.ZombieWay);
        if (moveWay == null)
        {
            Debug.LogError("zombie moveWay is Null!!");
            yield break;
        }

        Transform way = moveWay.transform;
        // A route with n children has n − 1 legs, so fewer than two children means no walking and
        // an immediate attack. A kill ends the loop before the next leg starts.
        for (int i = 0; i < way.childCount - 1 && status != EZombieStatus.Killed; ++i)
        {
            Vector3 from = way.GetChild(i).position;
            Vector3 to = way.GetChild(i + 1).position;
            // For example, a 6-unit leg at Speed 2 takes 3 seconds.
            float moveTime = Vector3.Distance(from, to) / zombieData.Speed;
            PlayAnimation(moveWorldFunc, TransformData<Vector3>.Init(from, to, moveTime, TransformMethod.Linear));
            // Waits on the same TimeScale-scaled clock as the tween, so the next leg starts about
            // when this one reaches its end.
            for (float accumTime = 0f; accumTime < moveTime; )
            {
                accumTime += Time.deltaTime * TimeScale;
                yield return null;
            }
        }

        // A zombie killed during its last leg never attacks.
        if (status != EZombieStatus.Killed)
        {
            OnMoveCoroutineFinish();
        }
    }

    /// <summary>
    /// At the wall: the attack clip's events hit it.
    /// </summary>
    protected virtual void OnMoveCoroutineFinish()
    {
        animator.Play("Attack");
    }

    public void Kill()
    {
        status = EZombieStatus.Killed;
        OnKill();
    }

    public virtual void OnKill()
    {
        Func<IEnumerator> moveCoroutine = ZombieRoadMoveCoroutine;
        // Stops both the route coroutine and the running leg tween, which was started under
        // MoveWorldCoroutine's name, so the body halts where it was hit.
        StopCoroutine(moveCoroutine.Method.Name);
        StopCoroutine(moveWorldFunc.Method.Name);
        animator.Play("Death");
        // Removes the zombie from ZombieManager's list and counts the kill as a skill kill or a
        // normal one, depending on killbySkill.
        SceneSingleton<ZombieManager>.Instance.KillZombie(this);
    }

    public void Attack()
    {
        // Damage equals zombieData.Value, applied once per Attack clip event.
        SceneSingleton<GameManager>.Instance.UpdateWallHp(-Value);
        SceneSingleton<EffectManager>.Instance.WallDamageEffect(transform.position);
    }

    public void AddAnimationEffect()
    {
        SceneSingleton<EffectManager>.Instance.ZombieFootDustEffect(transform.position);
    }

    public void DeadAnimationEnded()
    {
        // Only deactivates the object; GameObjectPool.Instantiate later reuses it, and that
        // triggers OnEnable again.
        GameObjectPool.Destroy(gameObject);
    }
}
