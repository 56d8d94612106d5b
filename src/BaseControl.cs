/// <summary>
/// Singleton base whose constructor runs the NetListener hook that subclasses override.
/// </summary>
public class BaseControl<T>:Singleton<T> where T:new()
{
    protected BaseControl()
    {
		this.NetListener();
    }

    protected virtual void NetListener()
    {
    }
}
