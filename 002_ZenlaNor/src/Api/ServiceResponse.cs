namespace ZenlaNor.Api
{
    /// <summary>
    /// What one HTTP call gave. IsRemoteSuccess is true for a 2xx status; Content is the raw body;
    /// Value is the body bound to T, or default(T) when it could not be bound.
    /// </summary>
    public class ServiceResponse<T>
    {
        public bool IsRemoteSuccess { get; set; }
        public string Content { get; set; }
        public T Value { get; set; }
    }
}
