/// <summary>
/// Login模块事件
/// </summary>
public class LoginEvent
{

}
