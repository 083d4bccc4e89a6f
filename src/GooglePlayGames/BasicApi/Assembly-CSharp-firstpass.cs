/*
 * Declares callback signatures for multiplayer invitations, turn-based matches and byte-buffer
 * transforms, plus the direction and enable/disable condition enums used when playing an animation
 * or tween.
 */
namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);
	public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public delegate void MatchDelegate(GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch match, bool shouldAutoLaunch);
}
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
