// Working replacement for the input framework's singleton holder.
namespace InputFramework.MultiUserControls.Utilities
{
    public class Singleton<T> where T : class, new()
    {
        public static T Instance { get; } = new T();
    }
}
