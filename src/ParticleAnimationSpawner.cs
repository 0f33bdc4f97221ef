/*
 * Places a particle object under a reference point at a set height and plays its particle system
 * each time Effect is called.
 */
using UnityEngine;

public class ParticleAnimationSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject ParticleSample;

    private ParticleSystem PS;
    [SerializeField]
    private GameObject SplashReference;
    [SerializeField]
    private float Height;

    private void  Start()
    {
        if(ParticleSample != null)
            PS = ParticleSample.GetComponent<ParticleSystem>();
    }

    void Effect()
    {
        Transform t = SplashReference.transform;
        // Only x and z follow SplashReference, while y always comes from Height.
        ParticleSample.transform.position = new Vector3(t.position.x, Height, t.position.z);
        PS.Play();
    }
}
