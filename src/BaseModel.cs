/// <summary>
/// Base of the data models; each model is one Singleton, reached as XxxModel.Instance.
/// </summary>
public class BaseModel<T> : Singleton<T> where T : new()
{
}
