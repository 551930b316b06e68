// Stand-in for the script runtimes that ship with the Unity 4 engine: Boo.Lang's callable and
// UnityScript's Array, the members the game's scripts use.
using System.Collections;

namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

namespace UnityScript.Lang
{
	/// <summary>UnityScript's growable array, an ArrayList with a length.</summary>
	public class Array : ArrayList
	{
		public int length => Count;
	}
}
