/*
 * Base wrapper holding a dynamic object whose members are resolved at runtime.
 */
namespace Forte.Api
{
    public class CObject
    {
        protected internal dynamic _instance;

        protected CObject()
        { }

        public CObject(dynamic instance) => _instance = instance;
    }
}
