/*
 * Runs a shooting loop for as long as the component is enabled. Every 0.1 real seconds it scans
 * ZombieManager's outer zombie list and kills each live zombie closer than 2.5. If anything died,
 * it plays one rifle sound plus shot and smoke effects from bulletPosObject. OnEnable sets the
 * flag and starts the loop, and OnDisable clears the flag and stops every coroutine on this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackTruck : MonoBehaviour
{
    public GameObject bulletPosObject;
    private bool enableAnimation;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnEnable()
    {
        enableAnimation = true;
        StartCoroutine(ShotBulletCoroutine());
    }

    void OnDisable()
    {
        enableAnimation = false;
        StopAllCoroutines();
    }

    public IEnumerator ShotBulletCoroutine()
    {
        // The flag is read once per tick, so clearing it ends the loop on its next pass.
        while (enableAnimation)
        {
            List<Zombie> outerZombieList = SceneSingleton<ZombieManager>.Instance.ZombiesOnOuter;
            bool killZombie = false;

            foreach (Zombie zombie in outerZombieList)
            {
                // This compares localPosition values, so each distance is measured against the
                // zombie's own parent space, not world space.
                float distance = Vector3.Distance(zombie.transform.localPosition, gameObject.transform.localPosition);
                Debug.Log("[DISTANCE] = " + distance);

                if (distance < 2.5 && zombie.status == Zombie.EZombieStatus.Live)
                {
                    
                    zombie.HP = 0;
                    zombie.killbySkill = true;
                    zombie.Kill();

                    killZombie = true;
                }
            }

            // Sound and effects play once per tick, however many zombies died in it.
            if (killZombie)
            {
                GameSceneSound.Instance.PlaySound(EGameSceneSound.ShotRiffle);
                SceneSingleton<EffectManager>.Instance.RiffleShotEffect(bulletPosObject.transform.position, gameObject.transform.forward);
                SceneSingleton<EffectManager>.Instance.GunSmokeEffect(bulletPosObject.transform.position);
            }
            // This wait uses real time, so the firing rate ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }
}
