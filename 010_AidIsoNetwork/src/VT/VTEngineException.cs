/*
 * Thrown by LanguageCodeList, MacroReferenceList and ObjectLinkList when an entry fails to decode.
 */
using System;

namespace Aid.IsoNetwork.VT
{
    public class VTEngineException : Exception
    {
        public VTEngineException()
        {
        }
    }
}
