// Stand-in for the Unity engine's UI part, which can't run here: 2-D only, and only the members that
// the project and its example call.
namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text;
	}

	public class Image : Behaviour {
		public Sprite sprite;
		public float fillAmount = 1;
	}

	/// <summary>MyScroll only turns it off and on; the example moves its content.</summary>
	public class ScrollRect : Behaviour { }
}
