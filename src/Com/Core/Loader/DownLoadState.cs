/*
 * Seven download states numbered 0 to 6, with Init as the default value.
 */
namespace Com.Core.Loader
{
	public enum DownLoadState
	{
		Init,
		Loading,
		Loaded,
		Stored,
		LoadFailure,
		StoreFailure,
		Cached
	}
}
