/*
 * Holds the product's display name as a compile-time constant.
 */
namespace Capture.BuildInfo
{
    public static class Product
    {
        public const string Name = "Capture";
    }
}
