/*
 * Wraps a dynamic document and passes PostMessageInt through CommandDoc; the second parameter
 * defaults to null.
 */
namespace Forte.Api
{
    public class SbcDocumnent
    {
        private readonly dynamic _document;

        public SbcDocumnent(dynamic document)
        {
            _document = document;
        }

        public void PostMessageInt(object par1, object par2 = null)
        {
            _document.CommandDoc("PostMessageInt", par1, par2);
        }
    }
}
