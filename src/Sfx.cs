/// <summary>
/// Names the sound effects; each value's number indexes AppSoundManager.sfxClips.
/// </summary>
public class Sfx {
	public enum Type {
		sfx_btn_click,
		sfx_crash,
		sfx_move,
		sfx_pickUpBooster
	}
}
