using UnityEngine;

/// <summary>
/// A registered sound: its clip and how it is played.
/// </summary>
public class SoundElement
{
	public AudioClip snd;
	public string filename;		// name under Sounds/ (Resources) or Load/Sounds/ (external .ogg)
	public float ratio;			// volume ratio, multiplied by the sound volume setting
	public float maxDistance;
	public int size;			// size of the loaded file in bytes

	/// <summary>
	/// Element for a sound file, loaded later.
	/// </summary>
	public static SoundElement Create(string filename, float ratio, float maxDistance)
	{
		SoundElement se = new SoundElement();
		se.filename = filename;
		se.ratio = ratio;
		se.maxDistance = maxDistance;
		return se;
	}

	/// <summary>
	/// Element for a clip already loaded; its filename is the clip name.
	/// </summary>
	public static SoundElement Create(AudioClip clip, float ratio)
	{
		SoundElement se = new SoundElement();
		se.snd = clip;
		se.filename = clip.name;
		se.ratio = ratio;
		return se;
	}
}
