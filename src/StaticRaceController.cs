/*
 * Race state that outlives a scene reload: whether the race was restarted, and the rival's look.
 */
public static class StaticRaceController
{
	public static bool AfterRestart;
	public static AfterRestartRivalData AR_RivalData;
}
