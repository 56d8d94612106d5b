/// <summary>
/// Tags a view as one of two kinds: NormalView or MainView.
/// </summary>
public enum ViewType
{
	NormalView,
	MainView
}
