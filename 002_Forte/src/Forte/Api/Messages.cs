/*
 * Wraps a dynamic message collection so callers can add entries with a text and status, copy them
 * into a Result, and clear them. CHmObject calls ToResultAndClear when a load returns status 771.
 */
using Worm;

namespace Forte.Api
{
    /// <summary>
    /// Klasa obsługuje messages płaśną struktura drzewiasta do kodu
    /// </summary>
    public class Messages : CObject
    {

        public Messages(object instance) : base(instance)
        {
        }

        /// <summary>
        /// Liczba elementów
        /// </summary>
        public int Count => _instance.Count;

        /// <summary>
        /// Dodaje message.
        /// </summary>
        public void Add(string text, MessageType type)
        {
            var message = _instance.AddNew();
            message.tresc = text;
            message.status = type;
        }

        /// <summary>
        /// Czyści messages
        /// </summary>
        public void Clear()
        {
            _instance.Clear();
            _instance.Empty();
        }

        /// <summary>
        /// Konwertuje do obiektu Result
        /// </summary>
        public Result ToResult()
        {
            var result = new Result();
            // The items are read from index 1 to Count(), so the collection is one-based.
            for (var i = 1; i <= _instance.Count(); i++)
            {
                var msg = _instance.item[i];
                // A status other than Info, Warning or Error adds nothing to the Result.
                switch ((MessageType)msg.status)
                {
                    case MessageType.Info:
                        result.AddInfo(msg.tresc);
                        break;
                    case MessageType.Warning:
                        result.AddWarning(msg.tresc);
                        break;
                    case MessageType.Error:
                        result.AddError(msg.tresc);
                        break;
                }
            }

            return result;
        }


        public Result ToResultAndClear()
        {
            // The result is read before clearing, because clearing first would return an empty
            // Result.
            var result  = ToResult();
            Clear();
            return result;
        }

    }
}
