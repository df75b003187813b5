// Stand-in for the AndroidStatusBar plug-in: keeps the requested status bar state.
public class AndroidStatusBar
{
    public enum States { Unknown, Visible, VisibleOverContent, TranslucentOverContent, Hidden }

    public static States statusBarState { get; set; }
}
