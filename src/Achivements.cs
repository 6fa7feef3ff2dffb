using System.Collections.Generic;
using System.Linq;

public class Achivements {
	/// <summary>A circle achievement carries its target in its name.</summary>
	public enum Type {
		circles_50,
		circles_200,
		circles_500,
		circles_1000
	}

	public static Type[] circles = { Type.circles_50, Type.circles_200, Type.circles_500, Type.circles_1000 };

	// Placeholder Play Games ids.
	public static Dictionary<Type, string> achivementsId = circles.ToDictionary(t => t, t => "achivement_" + t);
}
