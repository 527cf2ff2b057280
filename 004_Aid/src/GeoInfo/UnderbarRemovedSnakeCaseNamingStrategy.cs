/*
 * Snake-cases JSON property names through Newtonsoft, then drops one leading underscore if there
 * is one, so a snake-cased "__x" becomes "_x".
 */
using Newtonsoft.Json.Serialization;

namespace Aid.GeoInfo
{
    public class UnderbarRemovedSnakeCaseNamingStrategy : SnakeCaseNamingStrategy
    {
        protected override string ResolvePropertyName(string name)
        {
            string str = base.ResolvePropertyName(name);
            return str.StartsWith("_", System.StringComparison.CurrentCulture) ? str.Remove(0, 1) : str;
        }
    }
}
