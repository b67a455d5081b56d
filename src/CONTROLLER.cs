/// <summary>
/// Saved controller setting: SWIPE hides the on-screen pad and DIRECTIONAL shows it.
/// </summary>
public enum CONTROLLER
{
    SWIPE = 1,
    DIRECTIONAL = 2
}
