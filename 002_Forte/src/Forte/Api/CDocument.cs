/*
 * Links this document to another record by a mutual relation of type INNE.
 */
using Worm;

namespace Forte.Api
{
    public class CDocument : CHmObject
    {
        public Result CreateOtherRelation(HmBase relatedBase, int relatedId)
        {
            var result = new Result();
            var relString = $"id1={Id} baza1={(int) BaseId} id2={relatedId} baza2={(int) relatedBase} wzajemny=1";
            // Any nonzero return counts as a failure, and the relation string is put in the error.
            if (_instance.zwiazkiInne.UtworzZwiazek(relString) != 0)
                result.AddError("Błąd przy tworzeniu związku typu INNE:" + relString);
            return result;
        }
    }
}
