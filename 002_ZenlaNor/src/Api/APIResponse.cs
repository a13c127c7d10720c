namespace ZenlaNor.Api
{
    /// <summary>
    /// The server's reply envelope: Success says whether the call was carried out, Data holds its
    /// result. Message and ErrorMessage carry the server's text, when it sends any.
    /// </summary>
    public class APIResponse<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }
    }
}
