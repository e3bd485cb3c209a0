/*
 * Pickup with an empty Action that only stores a Wave reference.
 */
using UnityEngine;

public class BossHealthBarPoint : Pickup {

	public Wave wave;

	protected override void Action(Player player){

	}
}
