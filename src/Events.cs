/// <summary>
/// A handler taking a sender and an integer code, the same shape as IView.DataUpdate.
/// </summary>
public delegate void DataUpdateHandler(object sender, int code);
