/*
 * A zombie that charges up while it walks its road and then either turns nearby towers into zombie
 * towers or is killed first. Its road move runs the base movement with a walk sound, and alongside
 * it ExploderChargeStart posts an InfectedTruck_Crush notification, waits, then swells the body
 * and shows a radius effect. When the charge ends it plays Death, sets status to Killed and stops
 * the movement coroutines. CheckTowerInRadius does the conversion and explosion, then pools this
 * object. OnKill is the other ending: it stops the charge, shrinks the body and sets isDeath until
 * Die pools it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ExploderZombie : Zombie
{
	/// <summary>
	/// Created when the swelling phase begins and sent back to the pool in OnDisable, so a reused
	/// instance starts without an old effect.
	/// </summary>
	GameObject radiusEffect;
	bool isDeath;

	public bool IS_DEATH { get { return isDeath; } }

	public override void Update ()
	{
		base.Update ();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();	
		// Charging doubles the scale and the death routine shrinks it, so a pooled instance is
		// reset to normal size when it is enabled again.
		transform.localScale = Vector3.one;
	}


	protected override void OnDisable ()
	{
		base.OnDisable ();
		if (radiusEffect != null)
			GameObjectPool.Destroy (radiusEffect);
		radiusEffect = null;
	}


	protected override IEnumerator ZombieRoadMoveCoroutine ()
	{

		// Started by method name so that OnKill can stop it with the string form of StopCoroutine.
		StartCoroutine (new Func<IEnumerator> (ExploderChargeStart).Method.Name);
		GameSceneSound.Instance.PlaySound (EGameSceneSound.ExploderWalk, true);
		yield return StartCoroutine (base.ZombieRoadMoveCoroutine ());
		GameSceneSound.Instance.StopSound (EGameSceneSound.ExploderWalk);

	}

	/// <summary>
	/// Left empty, so nothing happens here when the road move finishes.
	/// </summary>
	protected override void OnMoveCoroutineFinish ()
	{
		
	}

	IEnumerator ExploderChargeStart ()
	{
		// Notification InfectedTruck에 좀비추가
		Dictionary<string,Zombie> dataInfo = new Dictionary<string,Zombie>();
		dataInfo.Add("Zombie",GetComponent<Zombie>());
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.InfectedTruck_Crush,dataInfo);

		float timeStack = 0f;
		// The charge waits 60% of LifeTime and swells for the remaining 40%; a LifeTime of 10
		// gives 6 seconds of waiting and 4 of growth.
		float chargeStartTime = zombieData.LifeTime * 0.6f;
		float routineTime = zombieData.LifeTime - chargeStartTime;

		while (timeStack < chargeStartTime) {
			timeStack += Time.deltaTime;
			yield return null;
		}

		Vector3 startScale = transform.localScale;
		Vector3 goalScale = startScale * 2f;
		timeStack = 0f;

		GameSceneSound.Instance.PlaySound (EGameSceneSound.ExploderCharging, true);
		radiusEffect = SceneSingleton<EffectManager>.Instance.ExplosionRadiusEffect (gameObject, zombieData.Value);

		while (timeStack < routineTime) {
			timeStack += Time.deltaTime;
			// The last frame can push the ratio past 1, but Vector3.Lerp clamps it, so the scale
			// ends at exactly twice the start.
			transform.localScale = Vector3.Lerp (startScale, goalScale, timeStack / routineTime);
			yield return null;
		}

		GameSceneSound.Instance.StopSound (EGameSceneSound.ExploderCharging);
		animator.Play ("Death");
		status = EZombieStatus.Killed;
		StopCoroutine (new Func<IEnumerator> (ZombieRoadMoveCoroutine).Method.Name);
		StopCoroutine (moveWorldFunc.Method.Name);
		GameSceneSound.Instance.StopSound (EGameSceneSound.ExploderWalk);
	}

	public void CheckTowerInRadius()
	{
		List<Tile> tiles = SceneSingleton<TileManager>.Instance.GetAllTiles ();
		List<Tile> targetTileList = new List<Tile>();
		float radius = zombieData.Value;
		foreach (var tile in tiles)
		{
			float distance = Vector3.Distance (tile.transform.position, transform.position);

			// Value is used as a diameter: with Value 4, only tiles whose centres lie within 2
			// units are hit.
			if (radius / 2f >= distance) {
				if (!tile.IsEmpty ()) {
					targetTileList.Add (tile);
				}
			}
		}

		TowerChangeToZombieTower (targetTileList);
	}

	void TowerChangeToZombieTower (List<Tile> targetTileList)
	{
		foreach (Tile tile in targetTileList) {
			if(tile.CurrentBlock.Value < 0)
				continue;
			// Non-negative values are negated into their zombie form, so 3 becomes -3; tiles
			// already negative were skipped above.
			int zombieTowerValue = - tile.CurrentBlock.Value;
			Block block = SceneSingleton<BlockManager>.Instance.CreateBlock (zombieTowerValue);
			if(tile.CurrentBlock != null)
				GameObjectPool.Destroy (tile.CurrentBlock.gameObject);
			block.transform.localPosition = tile.gameObject.transform.localPosition;
			tile.SetBlock (block);
		}
		//폭발 이펙트
		SceneSingleton<EffectManager>.Instance.ExploderExplosionEffect (transform.position + Vector3.up * 0.5f);
		SceneSingleton<EffectManager>.Instance.ExploderGroundBloodEffect (transform.position + Vector3.up * 0.03f, zombieData.Value, false);
		GameSceneSound.Instance.PlaySound (EGameSceneSound.ExploderExplosion);
		GameObjectPool.Destroy (gameObject);
		SceneSingleton<CameraEffectController>.Instance.Shake (70f);
		SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus ();
	}

	public override void OnKill ()
	{
		GameSceneSound.Instance.PlaySound (EGameSceneSound.ZombieDead);
		StopCoroutine (new Func<IEnumerator> (ExploderChargeStart).Method.Name);
		StopCoroutine (moveWorldFunc.Method.Name);
		GameSceneSound.Instance.StopSound (EGameSceneSound.ExploderWalk);
		GameSceneSound.Instance.StopSound (EGameSceneSound.ExploderCharging);
		StartCoroutine (new Func<IEnumerator> (ExploderDeathRoutine).Method.Name);
		animator.Play ("Death");
		// Stays true until Die clears it just before pooling, so a reused instance starts false.
		isDeath = true;

		Singleton<MissionManager>.Instance.Check("kill_zombie", "Exploder_Zombie", string.Empty);
	}

	public void Die()
	{
		isDeath = false;
		SceneSingleton<EffectManager>.Instance.ExploderGroundBloodEffect (transform.position + Vector3.up * 0.03f, zombieData.Value, true);
		GameObjectPool.Destroy (gameObject);
	}

	IEnumerator ExploderDeathRoutine ()
	{
		// Reports the kill first, then eases the scale toward 0.8 over 0.7 seconds.
		SceneSingleton<ZombieManager>.Instance.KillZombie(this);
		float timeStack = 0f;
		float routineTime = 0.7f;

		Vector3 startScale = transform.localScale;
		Vector3 goalScale = Vector3.one * 0.8f;
		AnimationCurve easeOut = TransformData.easeOutCurve;

		while (timeStack < routineTime) {
			timeStack += Time.deltaTime;
			transform.localScale = Vector3.Lerp (startScale, goalScale, easeOut.Evaluate (timeStack / routineTime));
			yield return null;
		}
	}
}
