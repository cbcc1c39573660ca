/*
 * A screen that StateHolder enters and leaves.
 */
public interface IScreenState
{
    void OnInit();
    void OnExit();
}
