// Stand-in for NGUI's NGUITools, the one call that the game makes of that UI library.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}
