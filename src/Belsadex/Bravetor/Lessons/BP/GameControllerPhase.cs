namespace Belsadex.Bravetor.Lessons.BP
{
	/// <summary>
	/// Phases of the piñata lesson.
	/// </summary>
	public enum GameControllerPhase
	{
		BreakPinataState,
		EatFoodState,
		ExitState
	}
}
