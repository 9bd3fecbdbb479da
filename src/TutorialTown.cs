/// <summary>One step of the town tutorial: its tip text, whether the rest of the town stays tappable, the event that ends it.</summary>
public class TutorialTown
{
	/// <summary>The localization key of the step's tip; empty for a step without one.</summary>
	public string _tipIds;
	/// <summary>False while the step masks the town, so that only the button its arrow points at can be tapped.</summary>
	public bool _isOpen;
	/// <summary>The game event that ends the step; null for a step that its screen's action ends.</summary>
	public TutorialEventType? _finishEvent;
}
