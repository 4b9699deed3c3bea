// The start's scene table: the Main and Tutorial scenes, the cube round's objects.
using UnityEngine;

public static class MainScene
{
	public static void Build()
	{
	}

	public static void BuildTutorial()
	{
	}
}
