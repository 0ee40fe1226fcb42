using UnityEngine;

/// <summary>
/// What cities and launchers share: a count (people or ammo) that hits wear down, the wreck that
/// takes the place of the mesh at 0, and the HUD that shows the count.
/// </summary>
public abstract class Target : MonoBehaviour
{
	protected int count = 0;
	private bool destroyed = false;
	private bool showHUD = true;

	public bool isDestroyed()
	{
		return destroyed;
	}

	public void setHUD(bool show)
	{
		showHUD = show;
	}

	/// <summary>
	/// Takes loss off the count, down to 0. True only for the hit that brings it to 0, which
	/// destroys the object: meshName's child gives way to the wreck, and the explosion is made.
	/// </summary>
	protected bool hitFor(int loss, string meshName)
	{
		count = Mathf.Max(count - loss, 0);
		if (destroyed || (count > 0))
		{
			return false;
		}
		destroyed = true;
		Object.Destroy(GameBrain.instance.findChildGameObject(gameObject, meshName));
		return true;
	}
}
