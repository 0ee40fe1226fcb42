/*
 * A Target whose count is its population; only the hit that brings it to 0 swaps in the wrecked
 * mesh and makes an explosion.
 */
using UnityEngine;

public class City : Target
{
	public void setPopulation(int population)
	{
		count = population;
	}

	public int getPopulation()
	{
		return count;
	}

	public void hit()
	{
		if (hitFor(GameBrain.instance.getPopulationHitLoss(), "CityMesh"))
		{
			GameBrain.instance.attachChildGameObject(gameObject, GameBrain.instance.newCityMeshDestroyed());
			GameBrain.instance.newCityExplosion(transform.position);
		}
	}
}
