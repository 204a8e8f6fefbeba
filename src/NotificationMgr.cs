/// <summary>
/// Callback that receives a typed data value plus a context string.
/// </summary>
public delegate void NotificationListener<T>(T data, string context);
