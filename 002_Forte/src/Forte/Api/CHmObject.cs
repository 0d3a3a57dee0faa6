/*
 * Wraps an underlying dynamic object, loads it by id or by shortcut code, and turns the numeric
 * status into a Result. The type name and base id come from the HmType attribute on the concrete
 * subclass. Init must run before Id or any load, because it is the only place that sets _instance
 * and _factory.
 */
using Worm;

namespace Forte.Api
{

    public class CHmObject : CObject 
    {
        private const int ErrorInSystemMessage = 771;

        protected CFactory _factory;

        protected CHmObject()
        {
        }

        private string HmObjectName => TypeAttribute.Name;
        protected HmBase BaseId => TypeAttribute.BaseId;

        private HmTypeAttribute TypeAttribute => TypeHelper.GetAttribute<HmTypeAttribute>(GetType());

        public int Id => _instance.Id;

        public void Init(object instance, CFactory factory)
        {
            _factory = factory;
            _instance = instance;
        }
        /// <summary>
        /// Quotes are doubled so the value stays one literal, so O'Neil becomes kod='O''Neil', and
        /// a null shortcut gives kod=''.
        /// </summary>
        public Result LoadByShortcut(string shortcut) => Load("kod='" + shortcut?.Replace("'", "''") + "'");

        public Result LoadById(int id) => Load($"id={id}");

        private Result Load(string loadParams)
        {
            int res = _instance.Load(loadParams);
            return GetResult("ładowaniu obiektu", loadParams,res);
        }

        protected Result GetResult(string operation, string @params, int hmRes)
        {
            switch (hmRes)
            {
                case 0:
                    return new Result();
                // Status 771 returns the factory's collected messages and then clears them.
                case ErrorInSystemMessage: 
                    return _factory.Messages.ToResultAndClear();
            }
            // Any other nonzero status gives one error naming the operation, type name, parameters
            // and code.
            return new Result().AddError($"Błąd przy {operation} '{HmObjectName}' parmetry:'{@params}' Błąd:{hmRes}");
        }
    }
}
