/*
 * Plays collision sounds from child AudioSources. These are a death sound, a coin sound driven by
 * CollisionDetector.OnCoinPicked, and a pool of "ObstacleSound" flyby sources that grows on
 * demand. PlayFlybySound reuses the first idle source; if all are busy, it clones the first one,
 * parents it here, plays it and keeps it in the pool. At least one ObstacleSound child is required
 * for cloning.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionSoundManager : MonoBehaviour
{
	AudioSource deathSound;
	AudioSource coinSound;
	List<AudioSource> collisionSounds = new List<AudioSource>();

	void Awake()
	{
        deathSound = transform.Find("DeathSound").audio;
		foreach (Transform child in transform)
		{
			if (child.name.Contains("ObstacleSound"))
			{
				collisionSounds.Add(child.audio);
			}
		}

        coinSound = transform.Find("CoinSound").audio;

        CollisionDetector.OnCoinPicked += PlayCoinSound;
	}

	void OnDestroy()
	{
		// Unsubscribing matters because the static event would otherwise keep calling into this
		// destroyed instance.
		CollisionDetector.OnCoinPicked -= PlayCoinSound;
	}

	public void PlayFlybySound()
	{
		foreach (AudioSource sound in collisionSounds)
		{
			if (!sound.isPlaying)
			{
				sound.Play();
				return;
			}
		}
		collisionSounds.Add(AddObstacleSoundObject());
	}

	AudioSource AddObstacleSoundObject()
	{
		AudioSource createdSound = Instantiate(collisionSounds[0], transform.position, Quaternion.identity) as AudioSource;
		createdSound.transform.parent = this.transform;
		createdSound.Play();
		return createdSound;
	}

	public void StopAllFlybySounds()
	{
		foreach (AudioSource sound in collisionSounds)
		{
			if (sound.isPlaying)
			{
				sound.Stop();
			}
		}
	}

	public void PlayDeathSound()
	{
		deathSound.Play();
	}

	void PlayCoinSound()
	{
		coinSound.Play();
	}
}
