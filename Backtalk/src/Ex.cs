namespace Backtalk
{
	/// <summary>
	/// The states of the main screen, stored in Backtalkator.curState.
	/// </summary>
	public static class Ex
	{
		public const int STATE_BUTTON = 0;
		public const int STATE_RECORD = 1;
		public const int STATE_RECORD_QUIT = 2;
		public const int STATE_PLAY = 3;
		public const int STATE_PLAY_QUIT = 4;
		public const int STATE_BORROW = 5;
		public const int STATE_HIDING = 6;
	}
}
