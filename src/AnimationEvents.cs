using UnityEngine;

/// <summary>
/// Receives animation event calls by method name, so renaming these public methods breaks the clips
/// that call them.
/// </summary>
public class AnimationEvents : MonoBehaviour {

	bool init { get; set; }

	// for attack animations only
	public Procedure meleeAttack { get; set; }
	public Procedure meleeSfx { get; set; }
	public Procedure rangedAttack { get; set; }
	public Procedure specialRangedAttack { get; set; }

	// gameobject where effects play on
	Transform effectsObject { get; set; }

	// all particle effects that ought to be played with the animation start
	public ParticleSystem[] particleEffects = new ParticleSystem[]{};


	public void Start () {
		init = true;
	}

	void PlayParticles () {

		if (particleEffects == null) {
			return;
		}

		// play all particle effects
		foreach (ParticleSystem particle in particleEffects) {
			// Skips systems already running so a repeated event does not restart them.
			if (!particle.isPlaying) {
				particle.Play ();
			}
		}
	}

	void StopParticles () {

		if (particleEffects == null) {
			return;
		}

		// stop all particle effects
		foreach (ParticleSystem particle in particleEffects) {
			particle.Stop ();
		}
	}


	#region attack animations

	/// <summary>
	/// Null callbacks are skipped, so events on clips whose owner set no callback do nothing.
	/// </summary>
	public void MeleeAttack () {
		PlayParticles ();
		if (meleeAttack != null) {
				meleeAttack.Invoke ();
		}
	}

	public void MeleeSfx () {
		if (meleeSfx != null) {	
			meleeSfx.Invoke ();
		}
	}

	public void RangedAttack () {
		PlayParticles ();
		if (rangedAttack != null) {	
			rangedAttack.Invoke ();
		}
	}

	public void SpecialRangedAttack () {
		if (specialRangedAttack != null) {	
			specialRangedAttack.Invoke ();
		}
	}


	#endregion



}
