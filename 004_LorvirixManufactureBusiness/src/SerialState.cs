using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Serial state. Its flags decide how a serial in this state may be used.
    /// </summary>
    public class SerialState : DbObject<SerialState>
    {

        /// <summary>
        /// Nazwa statusu
        /// </summary>
        [DbField]
        public string Label { get; set; }

        /// <summary>
        /// Informuje, czy oznacza to że jest w jakimś obiegu
        /// </summary>
        [DbField]
        public bool IsSerialActive { get; set; }

        /// <summary>
        /// Informuje, czy oznacza jakąś konkretną pozycję
        /// </summary>
        [DbField]
        public bool IsStateActive { get; set; }

        /// <summary>
        /// Informuje czy można nadpisać NrSeryjny w trakcie używania
        /// </summary>
        [DbField]
        public bool IsSerialNumberChangable { get; set; }

        /// <summary>
        /// Informuje, czy można edytować dane dotyczące NrSeryjnego
        /// </summary>
        [DbField]
        public bool IsEditable { get; set; }

        /// <summary>
        /// Informuje, czy istnieje literalnie na magazynie
        /// </summary>
        [DbField] 
        public bool IsSerialEnabled { get; set; }

        /// <summary>
        /// Typ statusu
        /// </summary>
        [DbField(FieldFlags.Immutable)]
        public SerialStateType Type { get; set; }

        /// <summary>
        /// The cache is checked first, then the database. If several states share a type, the first
        /// match is returned.
        /// </summary>
        public static SerialState Get(SerialStateType stateType)
        {
            return
                GetCached(ss => ss.Type == stateType) ??
                Get(ss => ss.Type == stateType);
        }
    }
}
