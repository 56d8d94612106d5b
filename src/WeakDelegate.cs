/// <summary>
/// Like DataUpdateHandler, but with an extra object parameter for caller-supplied data.
/// </summary>
public delegate void DataUpdateHandlerWithParam(object sender, int code, object param);
