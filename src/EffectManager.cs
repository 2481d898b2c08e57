/*
 * Spawns pooled visual effects (coins, gun fire, blood, explosions, dust, truck smoke, slow
 * trails) at positions or objects that callers pass in, and parents most of them under
 * effectParent. Nearly every effect method follows the same steps: skip if the prefab is
 * unassigned, take an instance from GameObjectPool, parent it, reset its scale and place it in
 * world space. Some effects chain a second one (fire light or big blood), and a few return the
 * instance so the caller can move or remove it later. Start builds a value-keyed table of
 * destroy-building prefabs from Resources. Coroutines handle repeated coin bursts and the
 * per-zombie slow trail, which shares a set of zombies across calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : SceneSingleton<EffectManager>
{
	/// <summary>
	/// Common parent for spawned effects; every method except InfectedTruckSmokeEffect reparents
	/// under it, so it must be assigned before any effect is requested.
	/// </summary>
	public GameObject effectParent;

	public GameObject coinEffectPrefab;
	public GameObject damageUpgradeEffectPrefab;
	public GameObject attackSpeedEffectPrefab;
	public GameObject gunShotEffectPrefab;
	public GameObject gunSmokeEffectPrefab;
	public GameObject shotgunExplosionEffectPrefab;
	public GameObject missileExplosionEffectPrefab;
	public GameObject cannonExplosionEffectPrefab;
	public GameObject towerSleepEffectPrefab;
	public GameObject laserSmokeParticleEffectPrefab;
	public GameObject bulletDamageEffectPrefab;
	public GameObject criticalDamageEffectPrefab;
	public GameObject headShopEffectPrefab;
	public GameObject zombieSlowEffectPrefab;
	public GameObject footDustEffectPrefab;

	//destory building object
	private Dictionary<int, GameObject> destroyBuildingObjectEffectPrefabDict;

	//beat effect
	public GameObject fireLightShortEffectPrefab;
	public GameObject fireLightEffectPrefab;
	public GameObject zombieBloodEffectPrefab;
	public GameObject zombieBigBloodEffectPrefab;
	public GameObject groundBloodEffectPrefab;
	public GameObject groundBloodBigEffectPrefab;
	public GameObject zombieBlockDustEffectPrefab;
	public GameObject blockDestroyEffectPrefab;
	public GameObject wallDamageEffectPrefab;

	//truck
	public GameObject infectedTruckExplosionEffectPrefab;
	public GameObject infectedTruckExplosionEffect2Prefab;
	public GameObject infectedTruckSmokeEffectPrefab;
	public GameObject infectedDumpTruckSmokeEffectPrefab;

	public GameObject exploderExplosionEffectPrefab;
	public GameObject exploderGroundBloodEffectPrefab;

	public GameObject explosionRadiusEffectPrefab;

	/// <summary>
	/// Zombies that currently have a slow trail following them; it keeps a zombie to one active
	/// trail and is emptied as each trail's follow loop ends.
	/// </summary>
	private HashSet<Zombie> slowZombieHashSet = new HashSet<Zombie>();

	/// <summary>
	/// Subscribes to bullet damage notifications only when a NotificationCenter exists in the
	/// scene; OnDestroy removes the same handler so the center holds no callback to a destroyed
	/// manager.
	/// </summary>
	void Awake()
	{
		if(SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter nc = SceneSingleton<NotificationCenter>.Instance;

			nc.AddObserver(On_Bullet_MakeDamage, Message.Bullet_MakeDamage, null);
		}
	}

	void OnDestroy()
	{
		if(SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter nc = SceneSingleton<NotificationCenter>.Instance;
			
			nc.RemoveObserver(On_Bullet_MakeDamage);
		}
	}

	// Use this for initialization
	void Start ()
	{
		// The destroy-building table is filled here, so GetDestoryBuildingObjectEffectPrefab
		// reaches a null dictionary if called before this manager's Start has run.
		LoadDestoryBuildingObjectEffectPrefabs();
	}
	
	// Update is called once per frame
	void Update ()
	{}

	/// <summary>
	/// Builds the destroy-building effect table from every GameObject under
	/// Resources/Prefabs/Effect/DestoryTowerEffect, keyed by the number after the first underscore
	/// in the prefab name.
	/// </summary>
	void LoadDestoryBuildingObjectEffectPrefabs()
	{
		if(destroyBuildingObjectEffectPrefabDict == null)
		{
			destroyBuildingObjectEffectPrefabDict = new Dictionary<int, GameObject>();
		}
		// Clearing lets a second call rebuild the table instead of failing on duplicate keys.
		destroyBuildingObjectEffectPrefabDict.Clear();

		GameObject[] prefabs = Resources.LoadAll<GameObject>("Prefabs/Effect/DestoryTowerEffect");
		for(int i=0; i<prefabs.Length; i++)
		{
			// For a prefab named "Effect_3", names is ["Effect", "3"] and the key becomes 3; a
			// name without an underscore is skipped.
			string[] names = prefabs[i].name.Split('_');
			if(names.Length < 2)
				continue;
			// int.Parse throws if that part is not an integer, and two prefabs with the same
			// number make Add throw.
			int val = int.Parse(names[1]);

			DestoryBuildingObjectEffect destoryBuilding = prefabs[i].GetComponent<DestoryBuildingObjectEffect>();
			// The value is written onto the loaded prefab's component, so every instance spawned
			// from it carries the same number.
			destoryBuilding.value = val;

			destroyBuildingObjectEffectPrefabDict.Add(val, prefabs[i]);
		}
	}

	/// <summary>
	/// Returns null for a value that has no prefab, so callers must handle the missing case.
	/// </summary>
	public GameObject GetDestoryBuildingObjectEffectPrefab(int towerValue)
	{
		if(destroyBuildingObjectEffectPrefabDict.ContainsKey(towerValue))
		{
			return destroyBuildingObjectEffectPrefabDict[towerValue];
		}
		return null;
	}

	public void CoinEffect(Vector3 position)
	{
		if(coinEffectPrefab == null)
			return;

		// Parent is set before localScale, so the scale of 1 is relative to effectParent; position
		// is then set in world space, overriding any position the pooled object kept.
		GameObject go = GameObjectPool.Instantiate(coinEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;

		// Only prefabs that carry a CoinEffect component are told to play; others just appear at
		// the position.
		CoinEffect coinEffect = go.GetComponent<CoinEffect>();
		if(coinEffect != null)
		{
			coinEffect.PlayEffect();
		}
	}

	/// <summary>
	/// Plays count coin effects 0.1 seconds apart, e.g. count 3 spawns at 0, 0.1 and 0.2 seconds;
	/// count 0 or less spawns nothing.
	/// </summary>
	public void CoinEffect(Vector3 position, int count)
	{
		// The string overload of StartCoroutine passes only one argument, so position and count
		// are packed into a dictionary that CoinEffectCoroutine unpacks by the same keys.
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("position", position);
		dict.Add("count", count);

		// Taking the name from a method group keeps the coroutine name checked by the compiler
		// instead of a hand-written string.
		System.Func<object, IEnumerator> coroutine = CoinEffectCoroutine;
		StartCoroutine(coroutine.Method.Name, dict);
	}

	public void DamageUpgradeEffect(Vector3 position)
	{
		if(damageUpgradeEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(damageUpgradeEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
		// Points the effect's forward axis straight up regardless of the prefab's rotation.
		go.transform.forward = Vector3.up;
	}

	public void RiffleShotEffect(Vector3 position, Vector3 forward)
	{
		if(gunShotEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(gunShotEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
		go.transform.forward = forward;

		// The short fire light is spawned only when the gun shot prefab is assigned, since the
		// early return comes first.
		FireLightShortEffect(position);
	}

	public void GunSmokeEffect(Vector3 position)
	{
		if(gunSmokeEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(gunSmokeEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void ShotgunExplosionEffect(Vector3 position)
	{
		if(shotgunExplosionEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(shotgunExplosionEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void BulletDamageEffect(Vector3 position)
	{
		if(bulletDamageEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(bulletDamageEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void CriticalDamageEffect(Vector3 position)
	{
		if(criticalDamageEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(criticalDamageEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;

		// A critical hit also spawns the big blood effect at the same point, unless the critical
		// prefab is unassigned.
		ZombieBigBloodEffect(position);
	}

	public void HeadShotEffect(Vector3 position)
	{
		if(headShopEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(headShopEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void ZombieBloodEffect(Vector3 position)
	{
		if(zombieBloodEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(zombieBloodEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
		go.transform.forward = Vector3.up;
	}

	public void ZombieBigBloodEffect(Vector3 position)
	{
		if(zombieBigBloodEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(zombieBigBloodEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
		go.transform.forward = Vector3.up;
	}

	public void GroundBloodEffect(Vector3 position)
	{
		if(groundBloodEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(groundBloodEffectPrefab);
		go.transform.parent = effectParent.transform;
		// Random size between 1.0 and 1.5 times, then a horizontal jitter of up to 0.1 on x and z
		// so repeated hits at one point do not stack exactly; y stays at the given height.
		go.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.0f, 1.5f);
		go.transform.localRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(90f, 90f), 0f);
		go.transform.position = position;
		go.transform.position += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), 0f, UnityEngine.Random.Range(-0.1f, 0.1f));
	}

	public void GroundBloodBigEffect(Vector3 position)
	{
		if(groundBloodBigEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(groundBloodBigEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.0f, 1.5f);
		go.transform.localRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(90f, 90f), 0f);
		go.transform.position = position;
		go.transform.position += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), 0f, UnityEngine.Random.Range(-0.1f, 0.1f));
	}

	public void FireLightShortEffect(Vector3 position)
	{
		if(fireLightShortEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(fireLightShortEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void FireLightEffect(Vector3 position)
	{
		if(fireLightEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(fireLightEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void MissileExplosionEffect(Vector3 position)
	{
		if(missileExplosionEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(missileExplosionEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;

		// Missile and cannon explosions both add the long fire light at the impact point.
		FireLightEffect(position);
	}

	public void CannonExplosionEffect(Vector3 position)
	{
		if(cannonExplosionEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(cannonExplosionEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;

		FireLightEffect(position);
	}

	public void LaserSmokeParticleEffect(Vector3 position)
	{
		if(laserSmokeParticleEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(laserSmokeParticleEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	/// <summary>
	/// Returns the instance, or null when the prefab is unassigned, so the caller can remove the
	/// sleep effect later.
	/// </summary>
	public GameObject TowerSleepEffect(Vector3 position)
	{
		if(towerSleepEffectPrefab == null)
			return null;

		GameObject go = GameObjectPool.Instantiate(towerSleepEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Starts the trail coroutine by name with the zombie as its single argument; duplicates for a
	/// zombie already trailing end at once inside the coroutine.
	/// </summary>
	public void ZombieSlowEffect(Zombie zombie)
	{
		System.Func<object, IEnumerator> coroutine = ZombieSlowEffectCoroutine;
		StartCoroutine(coroutine.Method.Name, zombie);
	}

	public void ZombieBlockDustEffect(Vector3 position)
	{
		if(zombieBlockDustEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(zombieBlockDustEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void ZombieFootDustEffect(Vector3 position)
	{
		if(footDustEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(footDustEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	/// <summary>
	/// The default value of 0 spawns nothing; any other value is passed to the particle effect to
	/// pick its color.
	/// </summary>
	public void BlockDestroyEffect(Vector3 position, int value=0)
	{
		if(blockDestroyEffectPrefab == null)
			return;

		if(value == 0)
			return;

		GameObject go = GameObjectPool.Instantiate(blockDestroyEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;

		BlockDestroyParticleEffect particleEffect = go.GetComponent<BlockDestroyParticleEffect>();
		if(particleEffect != null)
		{
			particleEffect.SetColor(value);
		}
	}

	public void WallDamageEffect(Vector3 position)
	{
		if(wallDamageEffectPrefab == null)
			return;

		GameObject go = GameObjectPool.Instantiate(wallDamageEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void InfectedTruckExplosionFirstEffect(Vector3 position)
	{
		if(infectedTruckExplosionEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(infectedTruckExplosionEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	public void InfectedTruckExplosionLastEffect(Vector3 position)
	{
		if(infectedTruckExplosionEffect2Prefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(infectedTruckExplosionEffect2Prefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = position;
	}

	/// <summary>
	/// Attaches the smoke to the given transform instead of effectParent, so it moves with that
	/// object; it returns the instance, or null without a prefab.
	/// </summary>
	public GameObject InfectedTruckSmokeEffect(Transform _trans)
	{
		if (infectedTruckSmokeEffectPrefab == null)
			return null;
		
		GameObject go = GameObjectPool.Instantiate(infectedTruckSmokeEffectPrefab);
		go.transform.parent = _trans;
		go.transform.localScale = Vector3.one;
		go.transform.position = _trans.position;
		go.transform.rotation = Quaternion.identity;
		// localPosition is set after position, so the final place is 0.5 units along the parent's
		// local z, not the parent's origin.
		go.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		// Rotates -90 degrees about the effect's own x axis, starting from world identity
		// rotation.
		go.transform.Rotate(new Vector3(-90f, 0f, 0f));
		return go;
	}

	public GameObject InfectedDumpTruckSmokeEffect(Vector3 pos)
	{
		if (infectedDumpTruckSmokeEffectPrefab == null)
			return null;
		
		GameObject go = GameObjectPool.Instantiate(infectedDumpTruckSmokeEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.position = pos;
		go.transform.rotation = Quaternion.identity;
		go.transform.Rotate(new Vector3(-90f, 0f, 0f));

		// MainModule is a struct, but assigning loop through it writes to the particle system; the
		// effect keeps emitting until the returned object is removed.
		ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
		main.loop = true;

		return go;
	}

	public void ExploderExplosionEffect(Vector3 pos)
	{
		if (exploderExplosionEffectPrefab == null)
			return;
		
		GameObject go = GameObjectPool.Instantiate(exploderExplosionEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		go.transform.position = pos;
		go.transform.forward = Vector3.up;
	}

	/// <summary>
	/// Death splatters use a fixed 0.4 scale, others a random 1.0 to 1.5; the prefab must carry
	/// GroundBloodExploder, which receives the radius and death flag after placement.
	/// </summary>
	public GameObject ExploderGroundBloodEffect(Vector3 pos, float radius, bool isDeath = false)
	{
		if (exploderGroundBloodEffectPrefab == null)
			return null;
		
		GameObject go = GameObjectPool.Instantiate(exploderGroundBloodEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localRotation = Quaternion.Euler(0f, UnityEngine.Random.Range(90f, 90f), 0f);
		go.transform.position = pos;
		go.transform.position += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), 0f, UnityEngine.Random.Range(-0.1f, 0.1f));
		if (isDeath)
		{
			go.transform.localScale = Vector3.one * 0.4f;
		}
		else
		{
			go.transform.localScale = Vector3.one * UnityEngine.Random.Range(1.0f, 1.5f);
		}
		go.GetComponent<GroundBloodExploder>().SetDataNStart(radius, isDeath);
		return go;
	}

	/// <summary>
	/// SetData gets the radius and target object first; the 0.031 upward lift is then added to
	/// whatever position that leaves, keeping the effect just above the ground.
	/// </summary>
	public GameObject ExplosionRadiusEffect(GameObject _go, float radius)
	{
		if (explosionRadiusEffectPrefab == null)
			return null;

		GameObject go = GameObjectPool.Instantiate(explosionRadiusEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.GetComponent<ExplosionRadiusEffect>().SetData(radius, _go);
		go.transform.position += Vector3.up * 0.031f;
		return go;
	}

	/// <summary>
	/// Follows a slowed zombie with a trail until the slow ends, then lets the trail fade and
	/// returns the trail object to the pool.
	/// </summary>
	IEnumerator ZombieSlowEffectCoroutine(object obj)
	{
		Zombie zombie = (Zombie)obj;
		if(zombie == null)
			yield break;

		if(zombieSlowEffectPrefab == null)
			yield break;

		// A zombie already in the set has a trail following it, so a second request exits without
		// spawning.
		if(slowZombieHashSet.Contains(zombie))
			yield break;

		slowZombieHashSet.Add(zombie);

		GameObject go = GameObjectPool.Instantiate(zombieSlowEffectPrefab);
		go.transform.parent = effectParent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

		TrailRenderer trail = go.GetComponent<TrailRenderer>();
		// Pooled trails can keep points from their last use; clearing stops a streak from the old
		// position.
		trail.Clear();

		// Follows while the zombie lives, stays slowed (TimeScale below 1) and stays active; any
		// one failing ends the follow.
		while(zombie.HP > 0 && zombie.TimeScale < 1f && zombie.gameObject.activeSelf)
		{
			Vector3 zPos = zombie.transform.position;
			// A zombie marked Killed gets one more frame before the loop stops, without the trail
			// being moved again.
			if(zombie.status == Zombie.EZombieStatus.Killed)
			{
				yield return null;
				break;
			}

			go.transform.position = zPos;
			// The trail sits 0.05 above the zombie's position.
			go.transform.position += Vector3.up * 0.05f;

			yield return null;
		}

		// Removed before the fade, so a new slow on the same zombie can start a fresh trail while
		// this one is still fading.
		slowZombieHashSet.Remove(zombie);

		// The 0.95 second wait leaves the trail visible while it fades before it is cleared and
		// pooled.
		yield return new WaitForSeconds(0.95f);

		trail.Clear();
		GameObjectPool.Destroy(go);
	}

	/// <summary>
	/// Unpacks the dictionary built by CoinEffect(position, count); the casts throw if the keys or
	/// value types differ.
	/// </summary>
	IEnumerator CoinEffectCoroutine(object obj)
	{
		Dictionary<string, object> dict = (Dictionary<string, object>)obj;

		Vector3 position = (Vector3)dict["position"];
		int count = (int)dict["count"];

		for(int i=0; i<count; i++)
		{
			CoinEffect(position);

			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Handler registered in Awake for Bullet_MakeDamage; it reads the bullet from userInfo under
	/// the key "bullet", and the cast throws if another type is stored there.
	/// </summary>
	void On_Bullet_MakeDamage(Notification notification)
	{
		Bullet bullet = (Bullet)notification.userInfo["bullet"];
	}
}
