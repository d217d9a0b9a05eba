/*
 * Holds the store public key as a constant string for the Evrerel namespace.
 */
namespace Evrerel
{
    public class StoreParameters
    {
        public const string StoreKey = "YOUR_STORE_PUBLIC_KEY";
    }
}
