/*
 * Each frame, nudges the x velocity of a particle system's particles toward the player's x
 * position. The component stays disabled until the player can be found.
 */
using UnityEngine;
using System.Collections;

public class SuperSkillParticleController : MonoBehaviour
{
		GameObject player;
		ParticleSystem.Particle[] particles;

		void OnEnable ()
		{
				StartCoroutine (InitSelf ());
				particles = new ParticleSystem.Particle[100];
		}

		IEnumerator InitSelf ()
		{
				// Polls once per frame. Coroutines keep running while the component is disabled,
				// which lets this one re-enable it.
				while (GameObject.Find ("GameManager") == null || GameManager.Instance.player == null)
						yield return true;

				player = GameManager.Instance.player.gameObject;
				// Update turns the component off while the player is missing; it steers again now.
				enabled = true;
		}

		void Update ()
		{
				if (player == null) {
						enabled = false;
						return;
				}

				// The buffer starts at 100 particles and grows to hold every live one.
				if (particles.Length < particleSystem.particleCount)
						particles = new ParticleSystem.Particle[particleSystem.particleCount];
				particleSystem.GetParticles (particles);

				for (int i = 0; i < particleSystem.particleCount; i++) {

						ParticleSystem.Particle p = particles [i];

						// Particles more than 0.5 units left of the player gain 1 unit of x
						// velocity per frame, up to 25; the right side is the mirror image.
						if (p.position.x < player.transform.position.x - 0.5f) {
								Vector3 vel = p.velocity;
								if(vel.x < 25f){
									vel.x += 1f;
									p.velocity = vel;
								}
						} else if (p.position.x > player.transform.position.x + 0.5f) {
								Vector3 vel = p.velocity;
								if(vel.x > -25f){
									vel.x -= 1f;
									p.velocity = vel;
								}
	
						} else {
								// Inside the band, x velocity is divided by 1.1 each frame (10
								// becomes about 9.09) and z velocity is set to zero.
								p.velocity = new Vector3 (p.velocity.x / 1.1f, p.velocity.y, 0);
						}

						particles [i] = p;
				}
				// Only the live particle count is written back, not the whole buffer.
				particleSystem.SetParticles (particles, particleSystem.particleCount);
		}
}
