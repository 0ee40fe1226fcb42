using UnityEngine;

/// <summary>
/// What cities and launchers share: a count (people or ammo) that hits wear down, the wreck that
/// takes the place of the mesh at 0, and the HUD that shows the count and marks the object with red
/// ticks while a missile heads for it.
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

	private bool isUnderAttack()
	{
		foreach (GameObject missile in GameObject.FindGameObjectsWithTag("Missile"))
		{
			if (missile.GetComponentInChildren<Missile>().getTarget() == gameObject)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// In view: the count at the object's screen point, with ticks on both sides while it is under
	/// attack. Out of view: only the tick, at the screen's edge on the side towards the object.
	/// Ticks show while the half-second flag is on.
	/// </summary>
	private void OnGUI()
	{
		GameBrain game = GameBrain.instance;
		if (!showHUD || game.isPaused())
		{
			return;
		}

		Vector2 screen = game.getScreenSize();
		Vector3 point = Camera.main.WorldToScreenPoint(transform.position);
		bool inView = (point.z > 0.0f) && (point.x >= 0.0f) && (point.x <= screen.x) && (point.y >= 0.0f) && (point.y <= screen.y);
		bool showTicks = game.getHalfSecondTimerOn() && isUnderAttack();
		string text = count.ToString();
		Vector2 size = game.getHUDStyle().CalcSize(new GUIContent(text));
		Vector2 tickSize = game.getHUDAlertStyle().CalcSize(new GUIContent(">"));

		if (inView)
		{
			// GUI y grows downward and screen y upward.
			Rect label = new Rect(point.x - size.x / 2, screen.y - point.y - size.y / 2, size.x, size.y);
			GUI.Label(label, text, game.getHUDStyle());
			if (showTicks)
			{
				GUI.Label(new Rect(label.x - tickSize.x, label.y, tickSize.x, tickSize.y), ">", game.getHUDAlertStyle());
				GUI.Label(new Rect(label.x + size.x, label.y, tickSize.x, tickSize.y), "<", game.getHUDAlertStyle());
			}
		}
		else if (showTicks)
		{
			// From the centre towards the object; a point behind the view projects mirrored.
			float dx = (point.z < 0.0f) ? screen.x / 2 - point.x : point.x - screen.x / 2;
			float dy = (point.z < 0.0f) ? screen.y / 2 - point.y : point.y - screen.y / 2;
			float reach = Mathf.Min((screen.x / 2) / Mathf.Abs(dx), (screen.y / 2) / Mathf.Abs(dy));
			float x = Mathf.Clamp(screen.x / 2 + dx * reach - tickSize.x / 2, 0.0f, screen.x - tickSize.x);
			float y = Mathf.Clamp(screen.y / 2 - dy * reach - tickSize.y / 2, 0.0f, screen.y - tickSize.y);
			string tick = (Mathf.Abs(dx) * screen.y > Mathf.Abs(dy) * screen.x) ? ((dx > 0.0f) ? ">" : "<") : ((dy > 0.0f) ? "^" : "v");
			GUI.Label(new Rect(x, y, tickSize.x, tickSize.y), tick, game.getHUDAlertStyle());
		}
	}
}
