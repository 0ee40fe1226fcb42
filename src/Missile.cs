using UnityEngine;

public class Missile : MonoBehaviour
{
	private float speed = 0.0f;
	private GameObject target = null;

	public GameObject getTarget()
	{
		return target;
	}

	public void setSpeed(float newSpeed)
	{
		speed = newSpeed;
	}

	public void setTarget(GameObject newTarget)
	{
		target = newTarget;
	}

	public void stopSmoke()
	{
		gameObject.particleSystem.Stop();
	}

	/// <summary>
	/// Flies straight at the target; on arrival hits it, blows up and is gone. One that is no
	/// longer tagged Missile has been dealt with this frame and only waits for its destroy.
	/// </summary>
	private void Update()
	{
		if (gameObject.tag != "Missile")
		{
			return;
		}
		Vector3 goal = target.transform.position;
		transform.position = Vector3.MoveTowards(transform.position, goal, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, goal) > 0.0f)
		{
			return;
		}
		GameBrain.instance.hitTarget(target);
		GameBrain.instance.newMissileExplosion(goal);
		GameBrain.instance.PlayClipAtLocation(GameBrain.instance.getGroundExplosionSound(), goal);
		GameBrain.instance.decrementMissilesRemaining();
		gameObject.tag = "Untagged";
		Object.Destroy(gameObject);
	}
}
