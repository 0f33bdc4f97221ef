using UnityEngine;
using RootMotion.FinalIK;

[RequireComponent(typeof(AudioSource))]
public class FootTrigger : MonoBehaviour {

	public ParticleSystem dust;
	public Transform ParticleDustParent;
	public float Stifness;

	AudioSource audioSource;
	float oldZ;
	float Zspeed;
	Vector3 RelativePos;
	public LimbIK limb;
	public bool FootDown;
	Vector3 TargetPosition;
	float targetstifness;
	float pitch;
	float volume;
	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource>();
		pitch = audioSource.pitch;
		volume = audioSource.volume;
		// Unparents the dust holder so the dust stays where the foot landed instead of moving with
		// the leg.
		if (ParticleDustParent != null)
			ParticleDustParent.parent = null;

	}
	
	/// <summary>
	/// Each footstep plays the sound first, then the dust.
	/// </summary>
	public void Trigger(){

		PlaySound ();
		PlayParticle ();
		

	}
	
	// Update is called once per frame
	void Update () {


	
	}

	void LateUpdate(){

	}

	void PlayParticle(){


		if (ParticleDustParent == null) {
			return;
			
		}
		ParticleDustParent.position = transform.position;
		dust.Play ();
	


	}
	void PlaySound(){


		// Pitch and volume get a random offset of up to 0.6 either way for this one step, from
		// the values at Start, so the offsets never build up across steps.
		audioSource.pitch = pitch + Random.Range(-.6f,.6f);
		audioSource.volume = volume + Random.Range(-.6f,.6f);
		audioSource.Play();
	}
}
