// The host's builder of the scene "Game": the ride.
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void Game()
		{
			MainCamera(Vector3.zero);
		}
	}
}
