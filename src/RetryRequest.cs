/// <summary>
///   Values for calling a request again at a later point.
/// </summary>
public class RetryRequest
{
    public RequestType type;
    public string address;
    public string request;
    /// <summary>
    /// Receives the request's response after it is sent again.
    /// </summary>
    public System.Action<HTTP.Request> response;
    public float retryTime;
    /// <summary>
    /// Shown on the loading screen during the retry.
    /// </summary>
    public string loadingScreenText;
}
