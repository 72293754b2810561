/*
 * Restarts an effect each time its object is enabled: child particles are cleared and replayed,
 * child audio stopped and replayed, a random clip may play, and the object can switch itself off
 * after a set time.
 */
using UnityEngine;

public class EffectEnabler : MonoBehaviour {

    public float effectObjectDeactivateTime;
    public AudioClip[] randomPlayClips;

	// Use this for initialization
	void OnEnable () {

        ParticleSystem[] ps = this.gameObject.GetComponentsInChildren<ParticleSystem>();
        AudioSource[] asrc = this.gameObject.GetComponentsInChildren<AudioSource>();
        if (ps != null)
        {
            foreach (ParticleSystem p in ps)
            {
                p.Clear();
                p.Play();
            }
        }

        if (asrc != null)
        {
            foreach (AudioSource a in asrc)
            {
                a.Stop();
                a.Play();
            }
        }

        if (effectObjectDeactivateTime > 0)
        {
            // Invoked by method name, so renaming DisableGameObject silently stops the timed
            // deactivation; zero or less keeps the object on.
            Invoke("DisableGameObject", effectObjectDeactivateTime);
        }

        if (audio && randomPlayClips != null && randomPlayClips.Length > 0)
        {
            audio.PlayOneShot(randomPlayClips[UnityEngine.Random.Range(0, randomPlayClips.Length)]);
        }
	}

    /// <summary>
    /// Turns emission off on every child system without clearing them, so live particles finish;
    /// EnableParticleEmission undoes it.
    /// </summary>
    public void DisableParticleEmission()
    {
        ParticleSystem[] particleSys = this.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particleSys)
        {
            ps.enableEmission = false;
        }
    }

    public void EnableParticleEmission()
    {
        ParticleSystem[] particleSys = this.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particleSys)
        {
            ps.enableEmission = true;
        }
    }

    private void DisableGameObject()
    {
        this.gameObject.SetActive(false);
    }
}
