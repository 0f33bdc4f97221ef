/*
 * Starts the assigned particle system, skipping when none is assigned.
 */
using UnityEngine;

public class FXParticle : MonoBehaviour {
	
	public ParticleSystem FXparticlesystem;

	void FXParticleInit () {
		if(FXparticlesystem == null){
			return;
		}
		FXparticlesystem.Play ();
	}
	
}
