/// <summary>
/// Names the music tracks; each value's number indexes AppSoundManager.musicClips.
/// </summary>
public class Music {
	public enum Type {
		game
	}
}
