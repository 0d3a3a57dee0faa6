/*
 * Wraps the underlying factory object and exposes its user, its ping, its message list and the
 * creation of typed wrapper objects.
 */
using Worm;

namespace Forte.Api
{
    public sealed class CFactory : CObject
    {
        public CFactory(object instance) : base(instance)
        {
        }

        /// <summary>
        /// Each access builds a new Messages wrapper around komunikaty.
        /// </summary>
        public Messages Messages => new Messages(_instance.komunikaty);

        public string GetUserName()
        {
            return _instance.user;
        }

        public void Ping()
        {
            _instance.Ping();
        }

        public void AddInfo(string text) => Messages.Add(text, MessageType.Info);
        public void AddError(string text) => Messages.Add(text, MessageType.Error);
        public void AddWarning(string text) => Messages.Add(text, MessageType.Warning);
        public void ClearMessages() => Messages.Clear();

        public T Create<T>() where T : CHmObject, new()
        {
            var obj = new T();
            // Gets the type name from T's HmType attribute, for example "BTowar" for CArticle,
            // then asks the factory for a new object of that type and binds it to this factory.
            var objType = TypeHelper.GetAttribute<HmTypeAttribute>(typeof(T)).Name;
            obj.Init(_instance.NewObject(objType), this);
            return obj;
        }
    }
}
