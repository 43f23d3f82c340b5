/// <summary>
/// Tutorial step ids that other scripts report to GameManager.TutorialCountIncrement.
/// </summary>
public static class Tutorials {
	// Chapter 1 level 2's "Tap on the Camera" step.
	public const int tutCameraButton = 1007;
}
