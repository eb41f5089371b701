/*
 * Keeps a pressed flag for each of 256 key codes; ResetKey clears them all.
 */
namespace n_Keyboard
{
	//按键模块的按键状态
	public class KeyNote
	{
		public bool[] isDown = new bool[256];

		//松开所有的按键
		public void ResetKey()
		{
			for (int i = 0; i < isDown.Length; i++) {
				isDown[i] = false;
			}
		}
	}
}
