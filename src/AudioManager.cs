/*
 * Plays the game's sound effects through this object's audio source, with static methods reaching
 * it via the singleton Instance.
 */
using UnityEngine;
public class AudioManager : Gamelogic.Singleton<AudioManager>
{
	public AudioClip spaceshipNoise;
	public AudioClip turnNoise;
	public AudioClip teleportNoise;
	public AudioClip finishedNoise;
	public AudioClip clickSound;


	public Gamelogic.Grids.PointyHexPoint? p;
	
	public static void PlaySpaceshipNoise()
	{
		// PlayOneShot lets this clip overlap any sound already playing on the same source.
		Instance.audio.PlayOneShot(Instance.spaceshipNoise);
	}
	
	public static void PlayTurnNoise()
	{
		Instance.audio.PlayOneShot(Instance.turnNoise);
	}
	
	public static void PlayTeleportNoise() 
	{
		Instance.audio.PlayOneShot(Instance.teleportNoise);
	}
	
	public static void PlayFinishedNoise()
	{
		Instance.audio.PlayOneShot(Instance.finishedNoise);
	}

	/// <summary>
	/// Not static, so it is called through a reference to this object rather than the class.
	/// </summary>
	public void PlayClickSound()
	{
		audio.PlayOneShot(clickSound);
	}
}
