using System.Collections.Generic;
using UnityEngine;

public class Rocket : MonoBehaviour
{
	private float speed = 0.0f;
	private Vector3 target = Vector3.zero;
	private bool willExplode = false;

	public void setSpeed(float newSpeed)
	{
		speed = newSpeed;
	}

	public void setTarget(Vector3 newTarget)
	{
		target = newTarget;
	}

	public void setWillExplode(bool explode)
	{
		willExplode = explode;
	}

	public void stopSmoke()
	{
		gameObject.particleSystem.Stop();
	}

	/// <summary>
	/// Flies straight to the target. One that will explode blows up there, or as soon as a missile
	/// is within the explosion size, and takes every such missile with it; one that won't is only
	/// removed at the target. A missile taken is untagged at once, so it is counted only once even
	/// though its destroy waits for the end of the frame.
	/// </summary>
	private void Update()
	{
		GameBrain game = GameBrain.instance;
		transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		bool arrived = (Vector3.Distance(transform.position, target) == 0.0f);

		if (!willExplode)
		{
			if (arrived)
			{
				Object.Destroy(gameObject);
			}
			return;
		}

		List<GameObject> missilesInRange = new List<GameObject>();
		foreach (GameObject missile in GameObject.FindGameObjectsWithTag("Missile"))
		{
			if (Vector3.Distance(missile.transform.position, transform.position) <= game.getRocketExplosionSize())
			{
				missilesInRange.Add(missile);
			}
		}
		if (!arrived && (missilesInRange.Count == 0))
		{
			return;
		}

		game.newRocketExplosion(transform.position);
		game.PlayClipAtLocation(game.getAirExplosionSound(), transform.position);
		foreach (GameObject missile in missilesInRange)
		{
			game.newMissileExplosion(missile.transform.position);
			game.addScoreForMissileHit();
			game.decrementMissilesRemaining();
			missile.tag = "Untagged";
			Object.Destroy(missile);
		}
		Object.Destroy(gameObject);
	}
}
