/*
 * Plays one of three clips through a pool of sixteen AudioSources that the component adds to its
 * own GameObject. Awake stores the instance in a static field so that the static Play can reach
 * it, and then builds the pool. A call maps the enum to a clip, falling back to the boost clip,
 * then takes the first idle source, restarts it from the beginning and returns it.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public enum Sounds
	{
		BoostCollected,
		CoinCollected,
		Scare
	}
	
	[SerializeField]
	private AudioClip boostCollected;
	[SerializeField]
	private AudioClip coinCollected;
	[SerializeField]
	private AudioClip scream;
	private AudioSource[] sources;
	private static AudioManager instance;
	
	private void Awake()
	{
		instance = this;
		PopulateSources();
	}
	
	private void PopulateSources()
	{
		sources = new AudioSource[16];
		for(int i = 0; i < sources.Length; i++)
		{
			sources[i] = gameObject.AddComponent<AudioSource>();
		}
	}
	
	public static AudioSource Play(Sounds sound)
	{
		return instance.PlaySound(sound);
	}
	
	private AudioSource PlaySound(Sounds sound)
	{
		AudioSource s = GetFreeSource();
		s.clip = GetSound(sound);
		s.time = 0f;
		s.Play();
		
		return s;
	}
	
	private AudioClip GetSound(Sounds sound)
	{
		switch(sound)
		{
			case Sounds.BoostCollected: default:
				return boostCollected;
			case Sounds.CoinCollected:
				return coinCollected;
			case Sounds.Scare:
				return scream;
		}
	}
	
	private AudioSource GetFreeSource()
	{
		for(int i = 0; i < sources.Length; i++)
		{
			if(!sources[i].isPlaying)
			{
				return sources[i];
			}
		}
		
		// When all sixteen sources are busy, the first one is cut off and reused.
		return sources[0];
	}
}
