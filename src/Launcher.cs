using UnityEngine;

public class Launcher : Target
{
	public void setAmmo(int ammo)
	{
		count = ammo;
	}

	public int getAmmo()
	{
		return count;
	}

	public void hit()
	{
		if (hitFor(GameBrain.instance.getAmmoHitLoss(), "LauncherMesh"))
		{
			GameBrain.instance.attachChildGameObject(gameObject, GameBrain.instance.newLauncherMeshDestroyed());
			GameBrain.instance.newLauncherExplosion(transform.position);
		}
	}

	/// <summary>
	/// A standing launcher with ammo sends a rocket towards the point at maximum range along the
	/// view's line of sight.
	/// </summary>
	public void fire()
	{
		if (isDestroyed() || (count == 0))
		{
			return;
		}
		count--;
		Transform view = Camera.main.transform;
		GameBrain.instance.newRocket(transform.position, view.position + view.forward * GameBrain.instance.getMaximumRange(), true);
		GameBrain.instance.PlayClipAtLocation(GameBrain.instance.getRocketLaunchSound(), transform.position);
	}
}
