/*
 * Plays brick impact sounds and ends the game when tower bricks hit the ground. Start caches
 * components found on ApplicationController and GameControlObj and picks hardwood or tile sounds.
 * OnCollisionEnter maps the collider to its brick, ignores anything that is not a brick, and
 * responds by the brick's row and the game phase.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GroundPlane : MonoBehaviour
{
	public GameFlow gameFlow;

	public TowerSetUp towerSetUp;

	public Approx approx;

	public TowerTopple topple;

	public BrickSelect brickSelect;

	public TaskManagerScript taskMgr;

	public AudioManager audioMgr;

	public SoundEffectsIDs collapseSFX;

	public SoundEffectsIDs dropSFX;

	public virtual void Start()
	{
		GameObject appController = null;
		appController = GameObject.Find("ApplicationController");
		if ((bool)appController)
		{
			taskMgr = (TaskManagerScript)appController.GetComponent(typeof(TaskManagerScript));
			audioMgr = (AudioManager)appController.GetComponent(typeof(AudioManager));
		}
		gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
		approx = (Approx)GameObject.Find("GameControlObj").GetComponent(typeof(Approx));
		topple = (TowerTopple)GameObject.Find("GameControlObj").GetComponent(typeof(TowerTopple));
		brickSelect = (BrickSelect)GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
		// Hardwood sounds are used when there is no task manager or the environment index is 0;
		// any other index selects tile sounds.
		if (!(bool)taskMgr || taskMgr.GetEnvironmentIndex() == 0)
		{
			collapseSFX = SoundEffectsIDs.TOWER_COLLAPSE_ON_HARDWOOD;
			dropSFX = SoundEffectsIDs.DROP_ON_HARDWOOD_TABLE;
		}
		else
		{
			collapseSFX = SoundEffectsIDs.TOWER_COLLAPSE_ON_TILE;
			dropSFX = SoundEffectsIDs.DROP_ON_TILE_TABLE;
		}
		towerSetUp = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		BrickData brickData = null;
		brickData = towerSetUp.BrickGetFromObj(collision.gameObject);
		if (brickData == null)
		{
			return;
		}
		// Bricks above row 0, or the selected brick during the replace phase, count as falls;
		// unselected row 0 bricks make no sound here.
		if (brickData.row > 0 || (RuntimeServices.EqualityOperator(brickSelect.brickSelected, brickData) && GameFlow.gamePhase == GamePhases.iREPLACE))
		{
			float pitch = UnityEngine.Random.Range(0.8f, 1.2f);
			// Impact is (0.4 × speed) squared. Speed 0.5 gives 0.04, which is over the 0.03
			// cutoff, and the sound plays at volume 0.5 × 0.125 = 0.0625.
			float impact = brickData.obj.rigidbody.velocity.magnitude * 0.4f;
			impact *= impact;
			// A falling brick switches any phase whose numeric value is below 10 to game over.
			if ((int)gameFlow.GetGamePhase() < 10)
			{
				gameFlow.SetGamePhase_GameOver();
			}
			if (brickData.row == -1)
			{
				if (!(impact <= 0.03f))
				{
					AudioManager.PlayAlways(AudioTag.SOUNDFX, (int)dropSFX, pitch, brickData.obj.rigidbody.velocity.magnitude * 0.125f);
				}
			}
			else if (towerSetUp.layers[brickData.row].superApprox)
			{
				// A superApprox layer is reverted, and the collapse sound plays at fixed pitch and
				// volume whatever the impact.
				approx.SuperApprox_Revert(towerSetUp.layers[brickData.row]);
				AudioManager.PlayAlways(AudioTag.SOUNDFX, (int)collapseSFX, 1f, 1f);
			}
			else if (towerSetUp.layers[brickData.row].usingApprox)
			{
				// A usingApprox layer is passed to DeApproximateLayer before the impact-gated
				// collapse sound.
				towerSetUp.DeApproximateLayer(brickData.row);
				if (!(impact <= 0.03f))
				{
					AudioManager.PlayAlways(AudioTag.SOUNDFX, (int)collapseSFX, pitch, brickData.obj.rigidbody.velocity.magnitude * 0.125f);
				}
			}
			else if (!(impact <= 0.03f))
			{
				AudioManager.PlayAlways(AudioTag.SOUNDFX, (int)dropSFX, pitch, brickData.obj.rigidbody.velocity.magnitude * 0.125f);
			}
		}
		else if (brickData.row < 0)
		{
			// Remaining bricks below row 0 play the drop sound, then its volume is reset to half
			// the brick's speed.
			AudioManager.Play(AudioTag.SOUNDFX, (int)dropSFX, 1f, 1f, false);
			AudioManager.Volume(AudioTag.SOUNDFX, (int)dropSFX, brickData.obj.rigidbody.velocity.magnitude * 0.5f);
		}
	}
}
